/*
 * Node control that fills the node's cell with a Color read from its bound field, spanning the
 * full width of its assigned column rather than only its own bounds.
 */
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    /// <summary>
    /// Paints the background of the node's whole column cell with the bound color.
    /// </summary>
    public class NodeColumnBackground : BindableControl, IDrawPrioritizedControl
    {
        public NodeColumnBackground()
            : base()
        {
            Padding = new Padding(0);
            SetFlag(EditFlag.DrawPriority, true);
        }

        protected override Size MeasureSize(Node node, DrawContext context)
        {
            // Zero size, so it takes no room beside the node's other controls.
            return new Size(0, 0);
        }

        protected internal override void Draw(Node node, DrawContext context)
        {
            var color = GetValueCore(context.Node, this.DataFieldName) as Color?;

            // A non-Color value becomes null through the as-cast; null or fully transparent
            // colours draw nothing.
            if (!color.HasValue || !(color.Value.A > 0))
            {
                return;
            }

            Rectangle rect = context.Bounds;
            var column = Column;

            if (column != null)
            {
                // Only the horizontal extent is replaced by the column's start and size; the row's
                // top and height stay.
                ObjectBounds cell = Treeview.Columns.GetBounds(column);
                rect.X = cell.StartPos;
                rect.Width = cell.Size;
            }

            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }

            using (var brush = new SolidBrush(color.Value))
            {
                context.Graphics.FillRectangle(brush, rect);
            }
        }
    }
}
