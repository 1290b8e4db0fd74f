/*
 * Event data for formatting a node control's value: the internal constructor hands node, control
 * and field name to the base Initialize, and handlers write their text into FormattedValue.
 */
namespace QuataVik.FlexibleTreeView.Events.NodeControls
{
	using QuataVik.FlexibleTreeView.Nodes;
	using QuataVik.FlexibleTreeView.NodeControls;

	public class FormatValueEventArgs : NodeControlValueEventArgs
	{
		public string FormattedValue;

		internal FormatValueEventArgs(Node node, NodeControl nodeControl, string fieldName)
		{
			Initialize(node, nodeControl, fieldName);
		}
	}
}
