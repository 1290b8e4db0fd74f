/*
 * Column change arguments that also carry a sort order, which the constructor sets from its last
 * argument.
 */
using System.Windows.Forms;

sealed class SortedTreeColumn : ColumnChangeArgs
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public SortOrder CurrentSortOrder;

    internal SortedTreeColumn(QuataVik.FlexibleTreeView.Columns.TreeColumn column, ColumnAction action, bool invertOrder, SortOrder columnSortOrder)
        : base(column, action, null, invertOrder)
    {
        CurrentSortOrder = columnSortOrder;
    }
}
