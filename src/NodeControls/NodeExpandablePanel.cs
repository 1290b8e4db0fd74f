/*
 * Leaves its custom area to the tree view: measuring starts from an empty size that the tree view
 * may enlarge by reference, and painting is passed straight to it.
 */
namespace QuataVik.FlexibleTreeView.NodeControls
{
    using QuataVik.FlexibleTreeView.Drawing;
    using System.Drawing;

    public class NodeExpandablePanel : ExpandableControl
    {
        protected override Size MeasureCustomArea(QuataVik.FlexibleTreeView.Nodes.Node node, DrawContext context)
        {
            Size size = Size.Empty;
            Treeview.MeasureCustomArea(node, this, context, ref size);
            return size;
        }

        protected override void DrawCustomArea(QuataVik.FlexibleTreeView.Nodes.Node node, DrawContext context)
        {
            Treeview.PaintCustomArea(node, this, context);
        }
    }
}
