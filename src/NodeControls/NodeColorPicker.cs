/*
 * Node control that draws the bound value as a swatch: a ColorGradient as a gradient, a Color as a
 * solid fill, each framed in the theme's NCColorPickerBorder colour.
 */
using System.Drawing;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    public class NodeColorPicker : BindableControl
    {
        public NodeColorPicker()
            : base()
        {
        }

        protected override Size MeasureSize(Node node, DrawContext context)
        {
            // A fixed 20x14 size, whatever the value.
            return new Size(20, 14);
        }

        protected internal override void Draw(Node node, DrawContext context)
        {
            object value = GetValueCore(node, DataFieldName);
            Rectangle rect = context.ObjectContentFullBounds;

            if (value is ColorGradient gradient)
            {
                GraphicsHelper.DrawRectangleGradient(context.Graphics, rect, gradient);
            }
            else if (value is Color color)
            {
                using (var brush = new SolidBrush(color))
                {
                    context.Graphics.FillRectangle(brush, rect);
                }
            }
            else
            {
                // Any other value, null included, draws nothing, not even the border.
                return;
            }

            using (var pen = new Pen(context.GetColor(eColor.NCColorPickerBorder)))
            {
                // One pixel less in each direction keeps the border inside the content bounds.
                context.Graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
            }
        }
    }
}
