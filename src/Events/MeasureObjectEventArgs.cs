/*
 * Node control drawing event data extended with a public Size field that measurement handlers can
 * read and overwrite.
 */
#region Using directives

using System.Drawing;

using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;

#endregion

namespace QuataVik.FlexibleTreeView.Events
{
    public class MeasureObjectEventArgs : NodeControlDrawEventArgs
	{
		public Size Size;

		#region Methods

		/// <summary>
		/// Fills in the node, control and draw context, then copies Size into the field. Although
		/// Size is passed by ref, this method never writes back to it, so callers must read the
		/// field for a handler's result.
		/// </summary>
		internal void SetMeasuredSize(Node node, NodeControl nodeControl, DrawContext drawContext, ref Size Size)
		{
			SetNode(node);
			SetNodeControl(nodeControl);
			SetDrawContext(drawContext);
			this.Size = Size;
		}
		#endregion
	}
}
