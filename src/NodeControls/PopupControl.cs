/*
 * Provides a base node control that opens a drop-down window for a node's cell when the node is
 * left-clicked, and closes it on the next click. Mouse clicks and the public Popup overloads both
 * pass through EnsurePopup, which closes any open window and asks the tree view for permission.
 * They then record the active node, load content and show it at a screen position in one reused
 * PopupHost. The open and close handlers raise and lower the tree view's Revision counter and
 * raise its shown and hide events, and the close handler unsubscribes both handlers so each show
 * attaches them afresh.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Controls.Popup;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Themes;
using SD = System.Drawing;

namespace QuataVik.FlexibleTreeView.NodeControls
{
	public abstract class PopupControl : BindableControl
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private PopupHost _dropDownWindow;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Node _activeNode;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _autoFocus;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _showBorder = true;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color _borderColor = Color.Empty;

		protected PopupControl()
		{
			this.Cursor = Cursors.Hand;
		}

		protected virtual bool CanPopup => true;

		protected bool IsOpened => (_dropDownWindow != null) && _dropDownWindow.Visible;

		protected Node ActiveNode => _activeNode;

		private void SetActiveNode(Node value)
		{
			_activeNode = value;
		}

		protected bool ShowBorder
		{
			get { return _showBorder; }
			set { _showBorder = value; }
		}

		protected Color BorderColor
		{
			get { return !_borderColor.IsEmpty ? _borderColor : (Treeview == null ? Color.Transparent : Treeview.GetColor(eColor.NCPopupBorder)); }
			set { _borderColor = value; }
		}

		private bool ShouldSerializeBorderColor()
		{
			return !BorderColor.IsEmpty;
		}

		protected override bool ShouldSerializeCursor()
		{
			// Hand is the cursor the constructor assigns, so only a different cursor is written by
			// the designer.
			return (Cursor != Cursors.Hand);
		}

		/// <summary>
		/// Gets or sets whether the popup control should automatically set focus on itself when opened.
		/// </summary>
		public bool AutoFocus
		{
			get { return _autoFocus; }
			set { _autoFocus = value; }
		}

		/// <exclude/>
		protected internal override void MouseDown(MouseActionArgs args, DrawContext context)
		{
			Node node = args.Node;
			// Disabled nodes and clicks without the left button do nothing.
			if (!node.Enabled || ((args.Button & MouseButtons.Left) == 0))
				return;

			// A click while the popup is open only closes it, so clicking toggles the popup rather
			// than reopening it.
			if (IsOpened)
			{
				ClosePopup();
			}
			else
			{
				if (EnsurePopup(node))
					EventDropDown(node, args.NodeControlBounds);
			}
		}

		/// <exclude/>
		protected internal override void MouseDoubleClick(MouseActionArgs args)
		{
			args.Handled = true;
		}

		/// <summary>
		/// Returns true only when the control can pop up, is attached, its cell is visible for the
		/// node and the tree view's node-editing event allows it; any open popup is closed first in
		/// every case.
		/// </summary>
		private bool EnsurePopup(Node node)
		{
			ArgumentChecks.RequireNotNull(node, "node");
			if (IsOpened)
				ClosePopup();

			if (!CanPopup)
				return false;

			if (Treeview == null || !Treeview.IsNodeControlVisible(node, this))
				return false;

			if (!Treeview.RaiseNodeEditing(this, node))
				return false;

			return true;
		}

		/// <summary>
		/// Clamps the cell to the visible node area after removing horizontal scroll, then places
		/// the popup below the cell if it fits on the tree view's screen, otherwise above it. For
		/// example, with a working-area bottom of 1040, a cell spanning Y 880 to 900 and a popup
		/// 200 high, 900+200 exceeds 1040, so Y becomes 680. X then shifts left to keep the right
		/// edge on screen, but never past the screen's left edge.
		/// </summary>
		private SD.Point GetPopupLocation(Rectangle bounds, Size size)
		{
			Point location = Point.Empty;
			Screen s = Screen.FromControl(Treeview);

			bounds.X -= Treeview.ScrollXShift;
			bounds.X = Math.Max(bounds.X, Treeview.NodeDisplayRectangle.X);
			bounds.Y = Math.Max(bounds.Y, Treeview.NodeDisplayRectangle.Y);

			if (bounds.Bottom + size.Height <= s.WorkingArea.Bottom)
			{
				location.Y = bounds.Bottom;
			}
			else
			{
				location.Y = bounds.Y - size.Height;
			}

			if (location.Y < s.WorkingArea.Y)
				location.Y = s.WorkingArea.Y;

			location.X = bounds.X;

			if (location.X + size.Width > s.WorkingArea.Right)
			{
				location.X = s.WorkingArea.Right - size.Width;

				if (location.X < s.WorkingArea.X)
					location.X = s.WorkingArea.X;
			}

			return location;
		}

		/// <summary>
		/// Forces to load and to show popup control if any assigned.
		/// </summary>
		/// <param name="node">Running node.</param>
		public void Popup(Node node)
		{
			if (EnsurePopup(node))
			{
				Rectangle bounds = GetBounds(node);
				EventDropDown(node, bounds);
			}
		}

		/// <summary>
		/// If no content or no content control is available, nothing is shown, but the active node
		/// still stays set.
		/// </summary>
		private void EventDropDown(Node node, Rectangle bounds)
		{
			SetActiveNode(node);

			PopupContent popupContent = LoadPopupContent();
			if ((popupContent != null) && (popupContent.Control != null))
			{
				Point location = GetPopupLocation(bounds, popupContent.GetSize());
				EventDropDown(popupContent, location);
			}
		}

		/// <summary>
		/// Forces to load and to show popup control at the specified location.
		/// </summary>
		/// <param name="node">Running node.</param>
		public void Popup(Node node, Point location)
		{
			// The given location is used as is, with none of the screen clamping done by
			// GetPopupLocation.
			if (!EnsurePopup(node))
				return;

			SetActiveNode(node);

			PopupContent popupContent = LoadPopupContent();
			if ((popupContent != null) && (popupContent.Control != null))
				EventDropDown(popupContent, location);
		}

		private void EventDropDown(PopupContent popupContent, Point location)
		{
			if (_dropDownWindow == null)
				_dropDownWindow = new PopupHost();
			// Attached on every show; DropDownClosed detaches both, so each open window holds
			// exactly one subscription.
			_dropDownWindow.Opened += new EventHandler(DropDownOpened);
			_dropDownWindow.Closed += new ToolStripDropDownClosedEventHandler(DropDownClosed);
			_dropDownWindow.SetShowBorder(ShowBorder);
			_dropDownWindow.SetBorderColor(BorderColor);
			_dropDownWindow.SetAutoFocus(AutoFocus);
			_dropDownWindow.Show(Treeview, popupContent, location);
		}

		private PopupContent LoadPopupContent()
		{
			CheckIsAttached();
			// Content from the tree view takes priority; the GetPopupContent override is used only
			// when that yields no content or no control.
			PopupContent popupContent = Treeview.CreatePopupContent(ActiveNode, this);
			if ((popupContent == null) || (popupContent.Control == null))
				popupContent = this.GetPopupContent();
			return popupContent;
		}

		/// <summary>
		/// Called when a popup control is created.
		/// </summary>
		/// <returns>Parameters of the popup window.</returns>
		protected virtual PopupContent GetPopupContent()
		{
			// With this default, a popup appears only if the tree view supplies content or a
			// subclass overrides this.
			return null;
		}

		private void DropDownOpened(object sender, EventArgs e)
		{
			// Paired with the decrement in DropDownClosed, so Revision returns to its prior value
			// once the popup closes.
			Treeview.Revision++;
			Treeview.RaiseNodeControlPopupShown(ActiveNode, this, _dropDownWindow.GetControl());
		}

		private void DropDownClosed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			Treeview.Revision--;

			PopupHost popup = (PopupHost)sender;
			popup.Opened -= new EventHandler(DropDownOpened);
			popup.Closed -= new ToolStripDropDownClosedEventHandler(DropDownClosed);

			// Reapplies this control's cursor when the mouse is over a node hosting this control.
			if (HostingHotNode != null)
				ChangeCursor(this.Cursor);

			OnPopupClosed(popup.GetControl());
		}

		/// <summary>
		/// Forces to close opened popup control if any.
		/// </summary>
		public void ClosePopup()
		{
			if (IsOpened)
				_dropDownWindow.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _dropDownWindow != null)
				_dropDownWindow.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Called when a popup control is closed.
		/// </summary>
		/// <param name="control">Running popup control.</param>
		protected virtual void OnPopupClosed(Control control)
		{
			// Overrides should call this base method, or the tree view's hide event is not raised.
			Treeview.RaiseNodeControlPopupHide(ActiveNode, this, control);
		}
	}
}
