/*
 * Draws a fixed two-pixel horizontal rule that spans the node's available width. FillFreeSpace is
 * on, and ContentAlign always reports MiddleLeft and ignores any value assigned to it.
 */
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.NodeControls
{
	public class NodeSeparator : NodeControl
	{
		public NodeSeparator()
		{
			this.FillFreeSpace = true;
		}

		public override ContentAlignment ContentAlign
		{
			get
			{
				return ContentAlignment.MiddleLeft;
			}
			set
			{

			}
		}

		protected override Size MeasureSize(Node node, DrawContext context)
		{
			Padding padding = Padding;
			// Width is the bounds minus the horizontal padding. For example, bounds 200 wide with
			// padding 4 on each side give 192.
			return new Size(context.Bounds.Width - padding.Horizontal, 2);
		}

		protected internal override void Draw(Node node, DrawContext context)
		{
			Pen pen = new Pen(context.GetColor(eColor.NCSeparatorControlLine));
			try
			{
				Graphics g = context.Graphics;
				Rectangle rect = context.Bounds;

				g.DrawLine(pen, rect.X, rect.Y, rect.Right - 2, rect.Y);
				// The second line uses the same color at alpha 50, one pixel lower and one pixel
				// further right, so it reads as a faint shadow. The pen is disposed in finally
				// even if drawing throws.
				pen.Color = Color.FromArgb(50, pen.Color);
				g.DrawLine(pen, rect.X + 1, rect.Y + 1, rect.Right - 1, rect.Y + 1);
			}
			finally
			{
				pen.Dispose();
			}
		}
	}
}
