/*
 * Column event data for a sort order about to change. It exposes the proposed order and a Cancel
 * flag as writable fields.
 */
#region Using directives

using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Columns;

#endregion

namespace QuataVik.FlexibleTreeView.Events.Columns
{
    public class ColumnSortOrderChangingEventArgs : ColumnEventArgs
    {
        #region Constructors

        /// <summary>
        /// Unlike ColumnIndexChangingEventArgs, the starting Cancel value comes from the caller
        /// rather than being forced to false.
        /// </summary>
        internal ColumnSortOrderChangingEventArgs(TreeColumn Column, SortOrder newSortOrder, bool cancel) : base (Column)
        {
            NewSortOrder = newSortOrder;
            Cancel = cancel;
        }
        #endregion

        #region Properties

        public SortOrder NewSortOrder;
        public bool Cancel;
		
        #endregion
    }
}
