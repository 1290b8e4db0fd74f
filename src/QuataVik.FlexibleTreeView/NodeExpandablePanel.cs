/*
 * Hands both measuring and drawing of the expandable custom area to the owning tree's pm
 * overloads; the measured size starts empty and is filled by reference.
 */
using System.Drawing;

namespace QuataVik.FlexibleTreeView
{
	public class NodeExpandablePanel : ExpandableControl
	{
		// Methods
		public NodeExpandablePanel()
		{

		}

		protected override Size MeasureCustomArea(Node pNode, DrawContext pContext)
		{
			Size l = Size.Empty;
			this.TreeView.pm(pNode, this, pContext, ref l);

			return l;
		}

		protected override void DrawCustomArea(Node pNode, DrawContext pContext)
		{
			this.TreeView.pm(pNode, this, pContext);
		}
	}
}
