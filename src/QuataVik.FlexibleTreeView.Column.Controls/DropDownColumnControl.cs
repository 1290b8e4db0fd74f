using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.Events.Treeview;

namespace QuataVik.FlexibleTreeView.Column.Controls {

    /// <summary>
    /// A column control that shows a drop down
    /// </summary>
    public class DropDownColumnControl : ButtonColumnControl {

        private readonly PopupToolStripDropDown mDropDown;

        private EventHandler<ColumnControlDropDownEventArgs> mShowDropDown;
        private object mDropDownContent;

        /// <summary>
        /// Initializes a new instance of the DropDownColumnControl class
        /// </summary>
        public DropDownColumnControl() {
            // One popup host is created per control and reused for every Control shown as content.
            mDropDown = new PopupToolStripDropDown {
                DoubleBuffered = true
            };

            // Closing the shared popup clears the pressed state. Context menus get their own
            // Closed handler in OnDropDown.
            mDropDown.Closed += new ToolStripDropDownClosedEventHandler(OnDropDownClosed);
        }

        /// <summary>
        /// Gets or sets the content of the drop down
        /// </summary>
        [Browsable(false)]
        public object DropDownContent {
            get { return mDropDownContent; }
            set { mDropDownContent = value; }
        }

        /// <summary>
        /// Occurs when the drop down is showing
        /// </summary>
        public event EventHandler<ColumnControlDropDownEventArgs> ShowDropDown {
            add { mShowDropDown += value; }
            remove { mShowDropDown -= value; }
        }

        private void OnDropDownClosed (object sender, ToolStripDropDownClosedEventArgs e) {
            IsDropDownOpened = false;
        }

        /// <summary>
        /// Handles a click on the button control, show the drop down
        /// </summary>
        /// <param name="pArgs">Specifies information about the mouse event.</param>
        /// <param name="pContext">The context in which the button has been drawn</param>
        protected override void HandleButtonClick (MouseActionArgs pArgs, DrawContext pContext) {
            DropDown (pContext.Bounds, pArgs);
        }

        /// <summary>
        /// Shows the popup
        /// </summary>
        /// <param name="pButtonBounds">The bounds of the button in the treeview</param>
        /// <param name="pArgs">Specifies information about the mouse event.</param>
        protected virtual void DropDown(Rectangle pButtonBounds, MouseActionArgs pArgs) {
            Point location = pButtonBounds.Location;
            // The popup is kept from starting left of the treeview. It is placed directly below
            // the button.
            if (location.X < 0) {
                location.X = 0;
            }
            location.Y += pButtonBounds.Height;

            // ContextMenuStrip derives from Control, so it must be tested first. Otherwise a menu
            // would be wrapped in the popup host instead of shown directly.
            ContextMenuStrip contextMenu = this.DropDownContent as ContextMenuStrip;
            if (contextMenu != null) {
                OnDropDown (contextMenu, location);
                return;
            }

            Control control = this.DropDownContent as Control;
            if (control != null) {
                OnDropDown (control, location);
                return;
            }

            // The event is raised only when the content is neither a menu nor a control. The
            // pressed state lasts only while the handlers run and is reset even if one throws. A
            // non-blocking popup shown by a handler therefore does not keep the button pressed.
            EventHandler<ColumnControlDropDownEventArgs> handler = this.mShowDropDown;
            if (handler != null) {
                try {
                    IsDropDownOpened = true;
                    ColumnControlDropDownEventArgs args = new ColumnControlDropDownEventArgs (Treeview, this.Column, this, pButtonBounds);
                    handler(this, args);
                } finally {
                    IsDropDownOpened = false;
                }
            }
        }
        private void OnDropDown (ContextMenuStrip pContextMenu, Point pLocation) {
            IsDropDownOpened = true;
            pContextMenu.Show (Treeview, pLocation);
            // A handler is added on each show and removed again in OnContextMenuClosed. That way,
            // repeated opens do not stack handlers.
            pContextMenu.Closed += new ToolStripDropDownClosedEventHandler (OnContextMenuClosed);
        }
        private void OnContextMenuClosed (object sender, ToolStripDropDownClosedEventArgs e) {
            ContextMenuStrip contextMenu = (ContextMenuStrip) sender;
            contextMenu.Closed -= OnContextMenuClosed;
            IsDropDownOpened = false;
        }
        private void OnDropDown (Control pControl, Point pLocation) {
            IsDropDownOpened = true;
            this.mDropDown.Show (Treeview, pControl, pLocation, pControl.Size);
        }

        /// <summary>
        /// Closes the popup
        /// </summary>
        public void ClosePopup () {
            // Only the shared popup host is hidden here. A ContextMenuStrip shown as content is
            // not closed by this call.
            if (IsDropDownOpened) {
                this.mDropDown.Hide ();
            }
        }
    }
}
