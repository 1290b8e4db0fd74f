using System.Diagnostics;
using System.Windows.Forms;

internal class TreeColumnHeader : TreeNodeSelectionHandler
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private QuataVik.FlexibleTreeView.Columns.TreeColumn column;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private QuataVik.FlexibleTreeView.Columns.Controls.TreeColumnControl columnControl;

    public TreeColumnHeader(QuataVik.FlexibleTreeView.FlexibleTreeView treeControl, QuataVik.FlexibleTreeView.Columns.TreeColumn treeColumn) : base(treeControl) { Column(treeColumn); }

    public QuataVik.FlexibleTreeView.Columns.TreeColumn Column() { return column; }
    protected void Column(QuataVik.FlexibleTreeView.Columns.TreeColumn value) { column = value; }

    public QuataVik.FlexibleTreeView.Columns.Controls.TreeColumnControl ColumnControl() { return columnControl; }
    protected void ColumnControl(QuataVik.FlexibleTreeView.Columns.Controls.TreeColumnControl value) { columnControl = value; }

    protected QuataVik.FlexibleTreeView.Columns.TreeColumn FindColumn(MouseEventArgs e, bool ignoreHeaders) { var tracking = TreeViewHost.Columns.Find(e.Location); return ignoreHeaders ? tracking.Column : tracking.IsOnResizeLine ? null : tracking.Column; }
}
