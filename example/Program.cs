// Plays the game's part: a menu script that creates PeldeNex for one page and hands it the
// page's control groups.
using System;
using System.Diagnostics;
using ObleZa.SilentHunter5;
using ScriptManagerWrappers;
namespace ObleZa.SilentHunter5.Example {
	public class Program
	{
		public static int Main(string[] args) {
			if (args.Length<1) {
				Console.WriteLine("Usage: dotnet run --project example -- <install folder> [page]");
				return 1;
			}
			Trace.Listeners.Add(new ConsoleTraceListener());
			string page = args.Length>1 ? args[1] : "Map";
			PeldeNex pn = new PeldeNex(args[0],page);
			ControlGroupWrapper compass = new ControlGroupWrapper("Compass");
			ControlGroupWrapper clock = new ControlGroupWrapper("Clock");
			ControlGroupWrapper legend = new ControlGroupWrapper("Legend");
			pn.GetAndSetDraggableItem(compass,compass.Name,true);
			pn.GetAndSetDraggableItem(clock,clock.Name,true);
			pn.GetAndSetDraggableItem(legend,legend.Name,false);
			pn.DisplayAllDraggables();
			// The user drags the compass 10 right and 5 down from where it stands.
			SnapAnchorWrapper a = compass.SnapFromAnchor;
			pn.SetDraggablePosition(compass,a.AnchorRelativeX,a.AnchorRelativeY,a.DependentRelativeX,a.DependentRelativeY,a.OffsetX+10,a.OffsetY+5);
			pn.DisplayDraggable(compass);
			pn.SaveDraggableItems();
			pn.Destroy();
			return 0;
		}
	}
}
