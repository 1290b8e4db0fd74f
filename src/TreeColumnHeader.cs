/*
 * Selection handler bound to one tree column, with a column control that stays null until a
 * subclass sets it, and a helper that finds which column lies under the mouse.
 */
using System.Diagnostics;
using System.Windows.Forms;

internal class TreeColumnHeader : TreeNodeSelectionHandler
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private QuataVik.FlexibleTreeView.Columns.TreeColumn column;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private QuataVik.FlexibleTreeView.Columns.Controls.TreeColumnControl columnControl;

    public TreeColumnHeader(QuataVik.FlexibleTreeView.FlexibleTreeView treeControl, QuataVik.FlexibleTreeView.Columns.TreeColumn treeColumn) : base(treeControl) { Column = treeColumn; }

    public QuataVik.FlexibleTreeView.Columns.TreeColumn Column { get { return column; } protected set { column = value; } }

    public QuataVik.FlexibleTreeView.Columns.Controls.TreeColumnControl ColumnControl { get { return columnControl; } protected set { columnControl = value; } }

    /// <summary>
    /// Looks up the column at the mouse location; unless ignoreHeaders is true, a hit on a column's
    /// resize line returns null instead of the column.
    /// </summary>
    protected QuataVik.FlexibleTreeView.Columns.TreeColumn FindColumn(MouseEventArgs e, bool ignoreHeaders) { var tracking = TreeViewHost.Columns.Find(e.Location); return ignoreHeaders ? tracking.Column : tracking.IsOnResizeLine ? null : tracking.Column; }
}
