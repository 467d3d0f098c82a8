// Stand-in for the game's ScriptManagerWrappers assembly, which can't be had here: only what
// ObleZa.SilentHunter5 calls, plus the constructor that lets a caller make a control. The game's
// menu system and renderer are not rebuilt.
using System;
namespace ScriptManagerWrappers {
	public class MenuItemWrapper
	{
		public string Name { get; }
		public SnapAnchorWrapper SnapFromAnchor { get; } = new SnapAnchorWrapper();
		public MenuItemWrapper(string namepassed) {
			Name=namepassed;
		}
		public bool IsKindOf(Type type) {
			return type.IsInstanceOfType(this);
		}
		// In the game this re-snaps the child zones on screen; nothing is drawn here.
		public void SnapChildZones() {
		}
	}
	public class ControlGroupWrapper : MenuItemWrapper
	{
		public ControlGroupWrapper(string namepassed) : base(namepassed) {
		}
	}
	public class SnapAnchorWrapper
	{
		public float AnchorRelativeX { get; set; }
		public float AnchorRelativeY { get; set; }
		public float DependentRelativeX { get; set; }
		public float DependentRelativeY { get; set; }
		public float OffsetX { get; set; }
		public float OffsetY { get; set; }
		// In the game this moves the control to the set values on screen; nothing is drawn here.
		public void SetDependentPosition() {
		}
	}
}
