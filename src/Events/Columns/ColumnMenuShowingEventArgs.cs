/*
 * Event data for a column context menu about to be shown. It adds the menu and a location to the
 * column and Cancel flag inherited from ColumnCancelableEventArgs.
 */
#region Using directives

using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Columns;

#endregion

namespace QuataVik.FlexibleTreeView.Events.Columns
{
    public class ColumnMenuShowingEventArgs : ColumnCancelableEventArgs
    {
        #region Constructors

        internal ColumnMenuShowingEventArgs(TreeColumn Column, ContextMenuStrip Menu, Point Location) : base (Column)
        {
            _Location = Location;
            _Menu = Menu;
        }
        #endregion
        #region Properties

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private readonly Point _Location;
        public Point Location => _Location;

        /// <summary>
        /// The menu is held by reference, so edits a handler makes to its items act on the very
        /// ContextMenuStrip the constructor received. Location, being a Point, is a copy.
        /// </summary>
        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private readonly ContextMenuStrip _Menu;
        public ContextMenuStrip Menu => _Menu;

        #endregion
    }
}
