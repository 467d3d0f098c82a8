/*
 * Keeps, for one page, a list of movable control groups and saves their snap-anchor positions to a
 * binary file in the install folder. PeldeNex builds the file path from the install path and page
 * name, creates an empty file if none exists, and keeps UserDraggableItem entries matched by the
 * identity of the wrapped control. GetAndSetDraggableItem reads records from the file until a name
 * matches and applies that position. SaveDraggableItems rewrites the whole file from the list.
 * Each UserDraggableItem caches six floats and copies them to or from the control's SnapFromAnchor
 * only while isdraggable is set. Most failures are only traced; the UserDraggableItem constructor
 * throws instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using ScriptManagerWrappers;
namespace ObleZa.SilentHunter5 {
	/// <summary>
	/// The list exists only in memory until SaveDraggableItems runs; after Destroy sets items to
	/// null, any later call that touches the list throws.
	/// </summary>
	public class PeldeNex 
	{		
		private string page;
		/// <summary>
		/// Entries are matched by reference to the wrapped control, never by name.
		/// </summary>
		private List<UserDraggableItem> items;
		private string draggablespath;
		private string installpath;
		private string draggablesfilebase="_Draggables.RALSADEX";
		public PeldeNex(string installpathpassed,string pagepassed) {
			installpath=installpathpassed;
			items = new List<UserDraggableItem>();
			page = pagepassed;
			// One file per page, named from the page plus the shared suffix, for example "Map"
			// gives "<install>\Map_Draggables.RALSADEX".
			draggablespath=installpath+@"\"+page+draggablesfilebase;
			// GetAndSetDraggableItem and SaveDraggableItems both give up when the file is absent,
			// so creating an empty file here lets a first run save; a failed create is only
			// traced.
			if (!System.IO.File.Exists(draggablespath))
			{
				FileStream fs = null;
				try
				{
					fs = new FileStream(draggablespath, FileMode.CreateNew);
					Trace.WriteLine(draggablespath+" created!");					
				}
				catch
				{
					Trace.WriteLine("Unable to create file "+draggablespath);
				}
				if(fs != null)
				{
					// Closing the stream releases the handle that CreateNew opened, so later opens
					// of the same file are not blocked by it.
					fs.Close();
				}
			}
		}
		/// <summary>
		/// Draggable specific Methods
		/// </summary>
		public void AddDraggable(ControlGroupWrapper mi, string name, bool isdraggable) {
			// A control that is already listed is skipped, so the first name registered for it is
			// kept.
			if (VerifyMI(mi)) {
				foreach (UserDraggableItem ud in items) {
					if (object.ReferenceEquals(ud.MenuItem,mi)) {
						Trace.WriteLine(name+" has already been added!");
						return;	
					}					
				}
				items.Add(new UserDraggableItem(mi,name,isdraggable));		
			}
		}
		/// <summary>
		/// This does not call VerifyMI; the UserDraggableItem constructor has already rejected
		/// anything that is not a control group.
		/// </summary>
		public void AddDraggableItem(UserDraggableItem newdi)
		{
			// verify uniqueness of new UserDraggableItem
			foreach (UserDraggableItem ud in items) {
				if (object.ReferenceEquals(ud.MenuItem,newdi.MenuItem)) {
					Trace.WriteLine("UserDraggableItem: "+newdi.MenuItem.ToString()+" name="+newdi.name+" has already been added!");
					return;	
				}					
			}
			items.Add(newdi);
		}
		public void DisplayDraggable(MenuItemWrapper mi) {
			// Only the first matching entry is printed; a control with no match prints nothing
			// while the list is non-empty.
			if (VerifyMI(mi)) {
				if (items.Count>0) {
					foreach (UserDraggableItem ud in items) {
						if (object.ReferenceEquals(ud.MenuItem,mi)) {
							Trace.WriteLine(ud.Display());
							break;
						}					
					}		
				}
				else
					Trace.WriteLine(page+" has no draggable items thus it cannot display "+mi.Name);
			}
		}
		public void DisplayAllDraggables() {
			string msg="Current draggable items:\n";
			if (items.Count>0) { 
				foreach(UserDraggableItem ud in items) 
					msg+=ud.Display()+"\n";
				}
			else msg+="None";
			Trace.WriteLine(msg);
		}
		public void SetDraggablePosition(MenuItemWrapper mi, float arx, float ary, float drx, float dry, float offsetx, float offsety) {
			// Updates the cached values and, for draggable entries, moves the control; a control
			// with no match is ignored without a trace.
			if (VerifyMI(mi)) {
				foreach (UserDraggableItem ud in items) {
					if (object.ReferenceEquals(ud.MenuItem,mi)) {
						ud.SetPosition(arx,ary,drx,dry,offsetx,offsety);
						break;
					}
				}
			}
		}
		public void StoreAllDraggables() {
			// Copies each draggable control's live position into its cache; non-draggable entries
			// keep their cached values.
			if (items.Count>0) {
				foreach (UserDraggableItem ud in items) { 
					ud.StorePosition();					}
			}	
			else
				Trace.WriteLine(page+" has no draggable items to store!");			
		}
		/// <summary>
		/// Returns 1 whenever the list is non-empty, even if no entry is draggable and nothing
		/// moves.
		/// </summary>
		public int RestoreAllDraggables() {
			// Return codes: 0=No restore/no items, 1=Restore Successful
			if (items.Count>0) {
				foreach (UserDraggableItem ud in items) { 
					ud.RestorePosition();					}
				Trace.WriteLine(page+"'s draggables restored!");
				return 1;
			}
			else {
				Trace.WriteLine(page+" has no draggable items to restore!");
				return 0;
			}
		}
		/// <summary>
		/// A missing file clears the whole list, not just this control's entry.
		/// </summary>
		public void GetAndSetDraggableItem(MenuItemWrapper mi,string namepassed, bool isdraggablepassed) {			
			FileStream fs=null;			
			if (System.IO.File.Exists(draggablespath))
			{
				try
				{
					fs = new FileStream(draggablespath,FileMode.Open,FileAccess.Read);
				}
				catch
				{
					Trace.WriteLine("Unable to open and read "+draggablespath);
					return;
				}
			}
			else 
			{
				Trace.WriteLine("GetDraggableItem: "+draggablespath+" doesn't exist!");
				items.Clear();
				return;        
			}
			// Each record is a length-prefixed string followed by six 4-byte floats in the order
			// arx, ary, drx, dry, offx, offy; for a name such as "Map" that is 1 + 3 + 24 = 28
			// bytes.
			BinaryReader br = new BinaryReader(fs);
			string draggableitemname=null;
			try {
				// check if draggable item exists in our file
				bool found=false;
				// PeekChar returns -1 at end of stream, and the scan also stops at the first
				// record whose name matches.
				while (br.PeekChar() > 0 && !found)
				{				
					draggableitemname=br.ReadString(); 
					float arx=br.ReadSingle();
					float ary=br.ReadSingle();
					float drx=br.ReadSingle();
					float dry=br.ReadSingle();
					float offx=br.ReadSingle();
					float offy=br.ReadSingle();
					// SetPosition moves a draggable control to the saved values before it is
					// registered.
					if (namepassed==draggableitemname) {						
							UserDraggableItem ud = new UserDraggableItem(mi,namepassed,isdraggablepassed);
							ud.SetPosition(arx,ary,drx,dry,offx,offy);
							AddDraggableItem(ud);			
							found=true;
							break;										
					}
				}
				// With no saved record, the constructor's StorePosition takes the control's
				// current layout as its starting values, and the next save writes them.
				if (!found) {
					// initialize positions when it first been added					
					AddDraggableItem(new UserDraggableItem(mi,namepassed,isdraggablepassed));
				}
			}
			catch
			{
				// This catch covers a short record that ends the stream early, as well as the
				// constructor rejecting the control.
				br.Close();
				Trace.WriteLine("Error reading draggable item "+mi.ToString()+" Name="+draggableitemname + " from " + draggablespath);
				// A damaged file still registers the control, keeping its own values.
				if (VerifyMI(mi))
					AddDraggableItem(new UserDraggableItem(mi,namepassed,isdraggablepassed));
				return;
			}
			br.Close();  
		}
		/// <summary>
		/// FileMode.Create truncates the file, so afterwards it holds exactly the current list, and
		/// records for names not loaded this session are dropped.
		/// </summary>
		public void SaveDraggableItems()
		{		
			if (items.Count==0) 
			{
				Trace.WriteLine(page+" has no draggable items!");
				return;
			}
			FileStream fs=null;
			if (System.IO.File.Exists(draggablespath))
			{
				try
				{
					fs = System.IO.File.Open(draggablespath,FileMode.Create,FileAccess.Write);
				}
				catch
				{
					Trace.WriteLine("Unable to save "+page+"'s draggable items to "+ draggablespath);
					return;
				}
			}
			else 
			{
				Trace.WriteLine("SaveDraggableItems: "+draggablespath+" doesn't exist!");
				return;        
			}
			BinaryWriter bw =new BinaryWriter(fs);
			try {
				foreach (UserDraggableItem ud in items) {
					// Draggable entries are refreshed from the live control before writing;
					// non-draggable ones write whatever SetPosition last cached.
					if (ud.isdraggable)
						ud.StorePosition();
					bw.Write(ud.name);
					bw.Write(ud.arx);
					bw.Write(ud.ary);
					bw.Write(ud.drx);
					bw.Write(ud.dry);
					bw.Write(ud.offsetx);
					bw.Write(ud.offsety);
				}//foreach draggable item
			}
			catch
			{
				// Records already written stay in the file, so a later read can end on a short
				// record and go to GetAndSetDraggableItem's catch.
				bw.Close();
				Trace.WriteLine("Unable to save draggable items for page "+page);
				return;
			}
			bw.Flush();
			bw.Close();
			Trace.WriteLine(page+"'s draggables saved successfully to "+draggablespath);
		}
		/// <summary>
		/// Utility Methods
		/// </summary>
		public bool VerifyMI(MenuItemWrapper mi) {
			// Any exception from the type check is treated as "not a control group".
			try	{
				if (mi.IsKindOf(typeof(ControlGroupWrapper)))  
					return true;
				else {
					Trace.WriteLine("VerifyMI: "+mi.ToString()+" is not a ControlGroupWrapper");
					return false;
				}									
			}
			catch {
					Trace.WriteLine("VerifyMI exception: "+mi.ToString()+" is not a ControlGroupWrapper");
					return false;
			}			
		}
		public void Destroy() {						
			items.Clear();
			items=null;					
		}
	}// end class PeldeNex
	/// <summary>
	/// Holds one control, its name, and the six SnapFromAnchor values it last read or set:
	/// anchor-relative X and Y, dependent-relative X and Y, and the offsets.
	/// </summary>
	public class UserDraggableItem
	{
		/// <summary>
		/// ---------- Variables ----------
		/// </summary>
		internal float arx;
		internal float ary;
		internal float drx;
		internal float dry;
		internal float offsetx;
		internal float offsety;
		internal MenuItemWrapper MenuItem;
		internal string name;
		/// <summary>
		/// Gates every copy between the cache and the control; while it is false, only SetPosition
		/// changes the cached values.
		/// </summary>
		internal bool isdraggable=true;
		/// <summary>
		/// ---------- Methods ----------
		/// </summary>
		public UserDraggableItem(MenuItemWrapper di, string namepassed, bool isdraggablepassed) {
			// Any failure of the type check is rethrown as a plain Exception, so callers see one
			// exception type.
			try	{
				if (!di.IsKindOf(typeof(ControlGroupWrapper))) 			
					throw new Exception("UserDraggableItem(): "+namepassed+" is not a ControlGroupWrapper");
			}
			catch {
				throw new Exception("UserDraggableItem(): Exception "+namepassed+" is not a ControlGroupWrapper");
			}
			MenuItem=di;
			name=namepassed;
			isdraggable = isdraggablepassed;			
			// Seeds the cache from the control's current layout; a non-draggable item starts with
			// all values at zero.
			StorePosition();
		}
		public void SetPosition(float arxp, float aryp, float drxp, float dryp, float offsetxp, float offsetyp) {
			arx=arxp;
			ary=aryp;
			drx=drxp;
			dry=dryp;
			offsetx=offsetxp;
			offsety=offsetyp;
			if (isdraggable) {
				MenuItem.SnapFromAnchor.AnchorRelativeX=arx;
				MenuItem.SnapFromAnchor.AnchorRelativeY=ary;
				MenuItem.SnapFromAnchor.DependentRelativeX=drx;
				MenuItem.SnapFromAnchor.DependentRelativeY=dry;
				MenuItem.SnapFromAnchor.OffsetX=offsetx;
				MenuItem.SnapFromAnchor.OffsetY=offsety;                    
				// Runs only after all six anchor values are assigned, so the dependent position is
				// computed from the complete set.
				MenuItem.SnapFromAnchor.SetDependentPosition();			  	
				MenuItem.SnapChildZones(); 
			}
		}
		public void StorePosition() {
			if (isdraggable) {
				arx=MenuItem.SnapFromAnchor.AnchorRelativeX;
				ary=MenuItem.SnapFromAnchor.AnchorRelativeY;
				drx=MenuItem.SnapFromAnchor.DependentRelativeX;
				dry=MenuItem.SnapFromAnchor.DependentRelativeY;
				offsetx=MenuItem.SnapFromAnchor.OffsetX;
				offsety=MenuItem.SnapFromAnchor.OffsetY;    
			}
		}
		public void RestorePosition() {
			if (isdraggable) {
				SetPosition(arx,ary,drx,dry,offsetx,offsety); 
			}
		}
		/// <summary>
		/// Switching draggable on takes in the live position; switching it off leaves the cache
		/// unchanged.
		/// </summary>
		public void SetDraggableState(bool value) {
			isdraggable = value;	
			StorePosition();
		}
		/// <summary>
		/// Reads the live control rather than the cache, so for a non-draggable item it can differ
		/// from what SaveDraggableItems writes.
		/// </summary>
		public string Display() {		
			string msg = name+":\n";
			msg+="ARX="+MenuItem.SnapFromAnchor.AnchorRelativeX+"\tARY="+MenuItem.SnapFromAnchor.AnchorRelativeY+"\n";
			msg+="DRX="+MenuItem.SnapFromAnchor.DependentRelativeX+"\tDRY="+MenuItem.SnapFromAnchor.DependentRelativeY+"\n";
			msg+="OffX="+MenuItem.SnapFromAnchor.OffsetX+"\toffY="+MenuItem.SnapFromAnchor.OffsetY;
			return msg;
		}
		
	}// end class UserDraggableItem
} 
