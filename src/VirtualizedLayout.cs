/*
 * Lays out rows at one fixed height, PreferredNodeHeight, for the visible range set through
 * SetNodeIndent. When summaries are visible or enabled, each query falls back to the
 * RowBoundsCache base. Otherwise positions and offsets are computed arithmetically from
 * firstVisibleNode, after EnsureLastVisibleRow has run.
 */
using System.Collections.Generic;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Nodes;

internal sealed class VirtualizedLayout : RowBoundsCache
{
    private int firstVisibleNode;
    private int lastVisibleNode;

    public VirtualizedLayout(QuataVik.FlexibleTreeView.FlexibleTreeView treeView)
        : base(treeView)
    {
    }

    private bool UseDefaultLayout()
    {
        // Summaries being visible or enabled sends every query to the base layout.
        if (GetTreeView().Summaries.IsVisible())
            return true;

        return GetTreeView().Summaries.IsEnabled();
    }

    public override ObjectBounds GetObjectBounds(Node Reference, int Position)
    {
        if (UseDefaultLayout())
            return base.GetObjectBounds(Reference, Position);

        // Position -1 is rejected only on the fixed-height path.
        if (Position == -1)
            throw new System.ArgumentOutOfRangeException("Position");
		
        GetTreeView().EnsureLastVisibleRow();

        // For example, with the first visible node at 10 and a height of 20, position 13 starts at
        // 60.
        if (Position >= firstVisibleNode && Position <= lastVisibleNode)
            return new ObjectBounds((Position - firstVisibleNode) * GetTreeView().PreferredNodeHeight, GetTreeView().PreferredNodeHeight);

        // Rows outside the visible range get start -1 but still the full height.
        return new ObjectBounds(-1, GetTreeView().PreferredNodeHeight);
    }

    public override int GetNodeHeight(int VerticalPosition, bool AdjustIfInvalid)
    {
        if (UseDefaultLayout())
            return base.GetNodeHeight(VerticalPosition, AdjustIfInvalid);

        GetTreeView().EnsureLastVisibleRow();
		
        // Despite the name this returns a row position: for example, y 65 with a height of 20 and
        // first row 10 gives 13. Integer division truncates toward zero, so y -5 still maps to the
        // first row, while y -25 falls below it and gives -1.
        var Position = firstVisibleNode + VerticalPosition / GetTreeView().PreferredNodeHeight;
        if (Position >= firstVisibleNode)
            if (Position <= lastVisibleNode)
                return Position;

        return -1;
    }

    public override void SetNodeIndent(int firstVisibleNode, int lastVisibleNode)
    {
        // The range is stored before the base call, so the fixed-height queries use the new
        // values.
        this.firstVisibleNode = firstVisibleNode;
        this.lastVisibleNode = lastVisibleNode;
        base.SetNodeIndent(firstVisibleNode, lastVisibleNode);
    }

    protected override int CalculateNodeHeight(Node Reference, int Position, out Dictionary<Node, int> Summary)
    {
        // Without node controls a row has zero height and no summary offsets.
        if (!GetTreeView().HasNodeControls())
        {
            Summary = null;
            return 0;
        }

        Summary = GetTreeView().GetExpandedSummaryOffsets(Reference);
        return GetTreeView().PreferredNodeHeight;
    }
}
