/*
 * Event data for a column control drop-down. It carries the tree view, the column, the column
 * control and that control's bounds. All four are set by the internal constructor and exposed
 * through read-only properties, so handlers can read them but cannot replace them.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Drawing;

using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Columns.Controls;

#endregion

namespace QuataVik.FlexibleTreeView.Events.Columns
{
    public class ColumnControlDropDownEventArgs : EventArgs
	{
		#region Constructors

		internal ColumnControlDropDownEventArgs (FlexibleTreeView TreeView, TreeColumn Column, TreeColumnControl ColumnControl, Rectangle controlBounds)
        {
            _Column = Column;
            _ColumnControl = ColumnControl;
            this.controlBounds = controlBounds;

            _TreeView = TreeView;
        }
        #endregion
        #region Properties

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private readonly FlexibleTreeView _TreeView;
		public FlexibleTreeView Treeview => _TreeView;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private readonly TreeColumn _Column;
        public TreeColumn Column => _Column;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private readonly TreeColumnControl _ColumnControl;
        public TreeColumnControl ColumnControl => _ColumnControl;

        /// <summary>
        /// Rectangle is a value type, so this holds a copy of the bounds given to the constructor.
        /// Later changes to the caller's rectangle do not show up here.
        /// </summary>
        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private readonly Rectangle controlBounds;
        public Rectangle ControlBounds => controlBounds;
		#endregion
	}
}
