/*
 * A popup control whose measuring and painting are handed to the tree view's hooks, with a public
 * ShowBorder over the base setting. With no tree view attached, the size stays empty and nothing
 * is painted.
 */
using System.Drawing;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    public class NodePopupContainer : PopupControl
    {
        public bool ShowBorder { get { return base.ShowBorder; } set { base.ShowBorder = value; } }

        protected override Size MeasureSize(Node node, DrawContext context)
        {
            var size = Size.Empty;

            Treeview?.OnMeasureNodeControl(node, this, context, ref size);

            return size;
        }

        protected internal override void Draw(Node node, DrawContext context)
        {
            Treeview?.OnPaintNodeControl(node, this, context);
        }
    }
}
