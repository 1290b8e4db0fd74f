using System.ComponentModel;
using QuataVik.FlexibleTreeView.Events.Treeview;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.Column.Controls {
    /// <summary>
    /// Base class for a column control
    /// </summary>
    public abstract class TreeColumnControl {

        /// <summary>
        /// This is null until the control is added to a TreeColumnControlCollection, and again
        /// after it is removed. Column and Treeview need it set.
        /// </summary>
        private TreeColumnControlCollection mOwner;
        private eHorizontalSideAlignment mAlign;
        /// <summary>
        /// This starts at 0. Subclasses set their own default in their constructor.
        /// </summary>
        private int mWidth;

        /// <summary>
        /// Initializes a new instace of the TreeColumnControl class
        /// </summary>
        protected TreeColumnControl () {
            // Keep this in line with the DefaultValue attribute on Align.
            mAlign = eHorizontalSideAlignment.Right;
        }

        /// <summary>
        /// Gets the owning column
        /// </summary>
        protected TreeColumn Column {
            get { return mOwner.Column; }
        }

        /// <summary>
        /// Gets the treeview in which this control can be found
        /// </summary>
        protected FlexibleTreeView Treeview {
            get { return mOwner.Column.Table.Treeview; }
        }

        /// <summary>
        /// Gets or sets the alignment of the control
        /// </summary>
        [DefaultValue(eHorizontalSideAlignment.Right)]
        public eHorizontalSideAlignment Align {
            get { return mAlign; }
            set {
                // Listeners are notified only on an actual change. Assigning the same value does
                // nothing.
                if (mAlign != value) {
                    mAlign = value;
                    OnControlChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the control
        /// </summary>
        public int Width {
            get { return mWidth; }
            set {
                if (value != mWidth) {
                    mWidth = value;
                    OnControlChanged();
                }
            }
        }

        /// <summary>
        /// The collection calls this on insert and replace, and passes null on removal.
        /// </summary>
        internal void SetOwningCollection(TreeColumnControlCollection pOwner) {
            mOwner = pOwner;
        }

        /// <summary>
        /// Sends to the control that it should redraw itself
        /// </summary>
        protected void OnControlChanged () {
            // Changes made before the control is in a collection are not reported. This includes
            // the Width set in ButtonColumnControl's constructor.
            if (mOwner != null) {
                mOwner.OnControlChanged(this);
            }
        }

        /// <summary>
        /// Handles a mouse enter event
        /// </summary>
        /// <param name="pArgs">Specifies information about the mouse event.</param>
        protected internal virtual void MouseEnter (MouseActionArgs pArgs) {

        }

        /// <summary>
        /// Handles a mouse leave event
        /// </summary>
        /// <param name="pArgs">Specifies information about the mouse event.</param>
        protected internal virtual void MouseLeave (MouseActionArgs pArgs) {
        }

        /// <summary>
        /// Handles a mouse move event
        /// </summary>
        /// <param name="pArgs">Specifies information about the mouse event.</param>
        ///  <param name="pContext">The context in which the control is drawn</param>
        protected internal virtual void MouseMove (MouseActionArgs pArgs, DrawContext pContext) {
        }

        /// <summary>
        /// Handles a mouse down event
        /// </summary>
        /// <param name="pArgs">Specifies information about the mouse event.</param>
        /// <param name="pContext">The context in which the control is drawn</param>
        protected internal virtual void MouseDown (MouseActionArgs pArgs, DrawContext pContext) {
        }

        /// <summary>
        /// Handles a mouse up event
        /// </summary>
        /// <param name="pArgs">Specifies information about the mouse event.</param>
        protected internal virtual void MouseUp (MouseActionArgs pArgs) {
        }

        /// <summary>
        /// Draws the control
        /// </summary>
        /// <param name="pContext">The context in which to draw</param>
        /// <param name="pColumnContext">The context of the column that draws this control in</param>
        public abstract void Draw (DrawContext pContext, ColumnContext pColumnContext);
    }
}
