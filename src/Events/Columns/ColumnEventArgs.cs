/*
 * Base event data holding one column in a public readonly field that only the internal constructor
 * assigns. The index-change and sort-order-changing event argument types extend it.
 */
#region Using directives

using System;

using QuataVik.FlexibleTreeView.Columns;

#endregion

namespace QuataVik.FlexibleTreeView.Events.Columns
{
    public class ColumnEventArgs : EventArgs
    {
        #region Constructors
        
        internal ColumnEventArgs(TreeColumn Column)
            => this.Column = Column;

		#endregion
		#region Properties

		public readonly TreeColumn Column;

		#endregion
    }
}
