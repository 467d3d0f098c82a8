/*
 * These tests drive PeldeNex against a throwaway install folder and read its Trace output through
 * a Recorder listener, so each check can look at both the files written and the messages traced.
 * They cover creating the page file, refusing duplicate registrations, moving controls, saving and
 * reloading positions by name, restoring stored positions, and the display format. Place and
 * Anchor write and read the six snap-anchor values in one fixed order, so assertions can compare
 * whole arrays.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ScriptManagerWrappers;
using Xunit;
namespace ObleZa.SilentHunter5.Tests {
	// Trace is shared, so every test stays in this one class, which xunit runs one test at a time.
	public class PeldeNexTests : IDisposable
	{
		private class Recorder : TraceListener
		{
			/// <summary>
			/// Public so tests can search the captured text and clear it between steps.
			/// </summary>
			public StringBuilder Text = new StringBuilder();
			public override void Write(string message) { Text.Append(message); }
			public override void WriteLine(string message) { Text.AppendLine(message); }
		}
		private Recorder log = new Recorder();
		/// <summary>
		/// A fresh GUID folder per test instance keeps tests from seeing each other's page files,
		/// since xunit builds a new instance for every test.
		/// </summary>
		private string parent = Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString());
		private string folder;
		public PeldeNexTests() {
			// On Linux the page file lands beside the install folder, inside parent.
			folder = Path.Combine(parent,"install");
			Directory.CreateDirectory(folder);
			Trace.Listeners.Add(log);
		}
		public void Dispose() {
			// The recorder must come off the shared listener list, or later tests would keep
			// writing into this instance's buffer.
			Trace.Listeners.Remove(log);
			// Recursive delete removes the page file wherever it lands inside parent.
			Directory.Delete(parent,true);
		}
		private string PageFile() {
			// Plain concatenation with a backslash, not Path.Combine, is what makes this path
			// match the file PeldeNex creates, as the first test's read proves.
			return folder+@"\Map_Draggables.RALSADEX";
		}
		// Sets the six anchor values to first, first+1, ... first+5.
		private static void Place(MenuItemWrapper mi, float first) {
			SnapAnchorWrapper a = mi.SnapFromAnchor;
			a.AnchorRelativeX=first; a.AnchorRelativeY=first+1; a.DependentRelativeX=first+2;
			a.DependentRelativeY=first+3; a.OffsetX=first+4; a.OffsetY=first+5;
		}
		private static float[] Anchor(MenuItemWrapper mi) {
			SnapAnchorWrapper a = mi.SnapFromAnchor;
			return new float[] {a.AnchorRelativeX,a.AnchorRelativeY,a.DependentRelativeX,a.DependentRelativeY,a.OffsetX,a.OffsetY};
		}
		[Fact]
		public void OpeningAPageCreatesItsEmptyFileAndKeepsAnExistingOne() {
			new PeldeNex(folder,"Map");
			// A newly opened page starts with a zero-byte file.
			Assert.Empty(File.ReadAllBytes(PageFile()));
			File.WriteAllBytes(PageFile(),new byte[] {1,2,3});
			new PeldeNex(folder,"Map");
			Assert.Equal(new byte[] {1,2,3},File.ReadAllBytes(PageFile()));
		}
		[Fact]
		public void RegisteringRefusesTheSameControlAgainAndAPlainMenuItem() {
			PeldeNex pn = new PeldeNex(folder,"Map");
			ControlGroupWrapper compass = new ControlGroupWrapper("Compass");
			pn.AddDraggable(compass,"Compass",true);
			// The same control under a new name is refused, and the trace names the rejected name.
			pn.AddDraggable(compass,"Again",true);
			Assert.Contains("Again has already been added!",log.Text.ToString());
			pn.AddDraggableItem(new UserDraggableItem(compass,"Item",true));
			Assert.Contains("name=Item has already been added!",log.Text.ToString());
			// Uniqueness is by control, so another control under the same name is taken.
			pn.AddDraggable(new ControlGroupWrapper("Compass"),"Compass",true);
			// A plain MenuItemWrapper fails the check that ControlGroupWrapper passes.
			Assert.False(pn.VerifyMI(new MenuItemWrapper("Label")));
			log.Text.Clear();
			pn.DisplayAllDraggables();
			// Two entries remain: both Compass controls. Again and Item were never registered.
			Assert.Equal(2,Regex.Matches(log.Text.ToString(),"ARX=").Count);
			Assert.Equal(2,Regex.Matches(log.Text.ToString(),"Compass:").Count);
		}
		[Fact]
		public void MovingSetsTheAnchorOfADraggableControlOnly() {
			PeldeNex pn = new PeldeNex(folder,"Map");
			ControlGroupWrapper compass = new ControlGroupWrapper("Compass");
			ControlGroupWrapper legend = new ControlGroupWrapper("Legend");
			pn.AddDraggable(compass,"Compass",true);
			pn.AddDraggable(legend,"Legend",false);
			pn.SetDraggablePosition(compass,1,2,3,4,5,6);
			pn.SetDraggablePosition(legend,1,2,3,4,5,6);
			Assert.Equal(new float[] {1,2,3,4,5,6},Anchor(compass));
			// The fixed legend keeps its default zeros, so new float[6] is the expected value.
			Assert.Equal(new float[6],Anchor(legend));
		}
		[Fact]
		public void SavedPositionsLoadByNameInAnyOrder() {
			PeldeNex pn = new PeldeNex(folder,"Map");
			ControlGroupWrapper compass = new ControlGroupWrapper("Compass");
			ControlGroupWrapper clock = new ControlGroupWrapper("Clock");
			ControlGroupWrapper legend = new ControlGroupWrapper("Legend");
			pn.AddDraggable(compass,"Compass",true);
			pn.AddDraggable(clock,"Clock",true);
			pn.AddDraggable(legend,"Legend",false);
			pn.SetDraggablePosition(compass,1,2,3,4,5,6);
			// Dragged in the game: the save takes the control's live position.
			Place(clock,11);
			// A fixed control saves the values it was last given.
			pn.SetDraggablePosition(legend,31,32,33,34,35,36);
			pn.SaveDraggableItems();
			PeldeNex again = new PeldeNex(folder,"Map");
			// Loading in reverse order, plus Ruler, which isn't in the file, shows that lookup is
			// by name, not by position.
			MenuItemWrapper[] fresh = {new ControlGroupWrapper("Legend"),new ControlGroupWrapper("Clock"),new ControlGroupWrapper("Compass"),new ControlGroupWrapper("Ruler")};
			Place(fresh[3],21);
			foreach (MenuItemWrapper mi in fresh)
				again.GetAndSetDraggableItem(mi,mi.Name,true);
			// Legend gets 31..36 back even though it was now registered as draggable.
			Assert.Equal(new float[] {31,32,33,34,35,36},Anchor(fresh[0]));
			Assert.Equal(new float[] {11,12,13,14,15,16},Anchor(fresh[1]));
			Assert.Equal(new float[] {1,2,3,4,5,6},Anchor(fresh[2]));
			// A name not in the file keeps the control's own values.
			Assert.Equal(new float[] {21,22,23,24,25,26},Anchor(fresh[3]));
		}
		[Fact]
		public void SavingNothingOrLoadingWhatCannotBeReadRegistersNothing() {
			PeldeNex pn = new PeldeNex(folder,"Map");
			// A plain menu item cannot be registered, so this only traces an error.
			pn.GetAndSetDraggableItem(new MenuItemWrapper("Label"),"Label",true);
			Assert.Contains("Error reading draggable item",log.Text.ToString());
			File.WriteAllBytes(PageFile(),new byte[] {1,2,3});
			pn.SaveDraggableItems();
			// With nothing registered, saving leaves the existing bytes alone.
			Assert.Equal(new byte[] {1,2,3},File.ReadAllBytes(PageFile()));
			// A page file gone missing drops the items already registered.
			pn.AddDraggable(new ControlGroupWrapper("Compass"),"Compass",true);
			File.Delete(PageFile());
			pn.GetAndSetDraggableItem(new ControlGroupWrapper("Clock"),"Clock",true);
			log.Text.Clear();
			pn.DisplayAllDraggables();
			// Only "None" is shown: Compass was dropped and Clock was never added.
			Assert.Contains("None",log.Text.ToString());
		}
		[Fact]
		public void RestoringPutsBackWhatWasStored() {
			PeldeNex pn = new PeldeNex(folder,"Map");
			// With nothing stored, restoring returns zero.
			Assert.Equal(0,pn.RestoreAllDraggables());
			ControlGroupWrapper compass = new ControlGroupWrapper("Compass");
			pn.AddDraggable(compass,"Compass",true);
			Place(compass,1);
			pn.StoreAllDraggables();
			Place(compass,11);
			// The count of restored items is 1, and the anchor goes back from 11..16 to the stored
			// 1..6.
			Assert.Equal(1,pn.RestoreAllDraggables());
			Assert.Equal(new float[] {1,2,3,4,5,6},Anchor(compass));
		}
		[Fact]
		public void ShowingTracesEachItemsLiveValues() {
			PeldeNex pn = new PeldeNex(folder,"Map");
			ControlGroupWrapper compass = new ControlGroupWrapper("Compass");
			pn.DisplayDraggable(compass);
			pn.DisplayAllDraggables();
			// Before any registration, the message names the page and the control it cannot show.
			Assert.Contains("Map has no draggable items thus it cannot display Compass",log.Text.ToString());
			Assert.Contains("Current draggable items:\nNone",log.Text.ToString());
			pn.AddDraggable(compass,"Compass",true);
			pn.AddDraggable(new ControlGroupWrapper("Clock"),"Clock",true);
			Place(compass,1);
			pn.DisplayDraggable(compass);
			Assert.Contains("Compass:\nARX=1\tARY=2\nDRX=3\tDRY=4\nOffX=5\toffY=6",log.Text.ToString());
			log.Text.Clear();
			pn.DisplayAllDraggables();
			// Items are listed in registration order, and Clock shows its untouched zero values.
			Assert.Contains("OffX=5\toffY=6\nClock:\nARX=0\tARY=0\nDRX=0\tDRY=0\nOffX=0\toffY=0",log.Text.ToString());
		}
	}
}
