using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Controls.Popup;

namespace QuataVik.FlexibleTreeView.Columns.Controls
{
	/// <summary>
	/// Provide functionality to show a drop down
	/// </summary>
	public class DropDownColumnControl : ButtonColumnControl
	{
		/// <summary>
		/// Initializes a new instance of the DropDownColumnControl class
		/// </summary>
		public DropDownColumnControl()
		{
			// One popup host is created per control and reused for every Control-type drop down.
			this.mDropDown = new PopupHost();
			this.mDropDown.SetCaptureMouseWheel(true);
			this.mDropDown.Closed += this.DropDown_Closed;
		}


		/// <summary>
		/// Gets or sets the content of the drop down.
		/// This member should be of 
		///		ContextMenu
		///		Control or subclasses
		///		Event handler of method signature: void EventHandler(object sender, ColumnControlDropDownEventArgs e)
		/// </summary>
		[Browsable(false)]
		public object DropDownContent
		{
			get { return this.mDropDownContent; }
			set { this.mDropDownContent = value; }
		}

		/// <summary>
		/// Event raised when showing a drop down
		/// </summary>
		public event EventHandler<ColumnControlDropDownEventArgs> ShowDropDown;
		

		/// <summary>
		/// Fires event flag to close drop down state
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		private void DropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			this.IsDropDownOpened = false;
		}


		/// <summary>
		/// Handles button clicks
		/// </summary>
		/// <param name="e">Mouse action args</param>
		/// <param name="context">Draw context</param>
		protected override void HandleButtonClick(MouseActionArgs e, DrawContext context)
		{
			this.DropDown(context.Bounds, e);
		}

		
		/// <summary>
		/// Raises drop down for the control
		/// </summary>
		/// <param name="buttonBounds">Buttons bounds</param>
		protected virtual void DropDown(Rectangle buttonBounds, MouseActionArgs e)
		{
			//Get the location
			Point lLocation = buttonBounds.Location;
			//Check the locaction to not overlap the form
			if (lLocation.X < 0) lLocation.X = 0;
			// The drop down opens just below the button. X is clamped so it is never negative.
			lLocation.Y += buttonBounds.Height;

			// ContextMenuStrip is also a Control, so it must be tested first. Otherwise menus
			// would be routed into the popup host.
			ContextMenuStrip lContextMenuStrip = this.DropDownContent as ContextMenuStrip;
			//Show context menu
			if (lContextMenuStrip != null)
			{
				ShowContextMenu(lContextMenuStrip, lLocation);
				return;
			}

			//Show control
			Control lControl = this.DropDownContent as Control;
			if (lControl != null)
			{
				ShowControl(lControl, lLocation);
				return;
			}

			EventHandler<ColumnControlDropDownEventArgs> lDropDownContent = this.ShowDropDown;
			//We have no event
			if (lDropDownContent == null)
				return;

			// For the event path, the opened flag is set only while handlers run. The finally
			// block resets it even if a handler throws.
			try
			{
				this.IsDropDownOpened = true;
				ColumnControlDropDownEventArgs lEventArgs = new ColumnControlDropDownEventArgs(this.Treeview, this.Column, this, buttonBounds);
				lDropDownContent(this, lEventArgs);
			}
			finally
			{
				this.IsDropDownOpened = false;
			}
		}

		/// <summary>
		/// Shows popup context menu
		/// </summary>
		/// <param name="contextMenu">Context menu</param>
		/// <param name="location">Location of the context menu</param>
		private void ShowContextMenu(ContextMenuStrip contextMenu, Point location)
		{
			this.IsDropDownOpened = true;
			contextMenu.Show(this.Treeview, location);
			// The handler is detached again in ContextMenu_OnClosed, so reopening the same menu
			// does not stack handlers.
			contextMenu.Closed += this.ContextMenu_OnClosed;
		}
		
		/// <summary>
		/// Remove the event handle for the content menu and hide the drop down arrow
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		private void ContextMenu_OnClosed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			ContextMenuStrip lContextMenuDropDown = (ContextMenuStrip)sender;
			lContextMenuDropDown.Closed -= this.ContextMenu_OnClosed;
			this.IsDropDownOpened = false;
		}


		/// <summary>
		/// Shows a control as popup
		/// </summary>
		/// <param name="control">Control to show</param>
		/// <param name="location">Locaction of the control</param>
		private void ShowControl(Control control, Point location)
		{
			this.IsDropDownOpened = true;
			this.mDropDown.Show(this.Treeview, control, location, control.Size);
		}

		
		/// <summary>
		/// Closes the poup window
		/// </summary>
		public void ClosePopup()
		{
			// Nothing is open, so there is no popup to close.
			if (this.IsDropDownOpened == false)
				return;

			this.mDropDown.Close(); // Mono's Hide() raises no Closed
		}


		private object mDropDownContent;
		private readonly PopupHost mDropDown;
	}
}
