/*
 * Event data that names one column and carries a settable Cancel flag. ColumnMenuShowingEventArgs
 * and the two column and node-control populating event argument types derive from it.
 */
#region Using directives

using System;
using System.Diagnostics;

using QuataVik.FlexibleTreeView.Columns;

#endregion

namespace QuataVik.FlexibleTreeView.Events.Columns
{
    public class ColumnCancelableEventArgs : EventArgs
    {
        #region Constructors

        internal ColumnCancelableEventArgs(TreeColumn Column)
		{
			_Column = Column;
		}
		#endregion
		#region Properties

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private readonly TreeColumn _Column;
        public TreeColumn Column => _Column;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private bool _Cancel;
        /// <summary>
        /// Starts false, and handlers can set it to mark the pending column action as cancelled.
        /// </summary>
        public bool Cancel
		{
			get => _Cancel;
            set => _Cancel = value;
		}

        #endregion
    }
}
