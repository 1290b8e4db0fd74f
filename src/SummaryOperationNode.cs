using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Summaries.Items;

/// <summary>
/// A node of the summary editor: shows a summary operation (its id) and holds, as its tag, the summary item being edited.
/// </summary>
internal sealed class SummaryOperationNode : IndexableNode
{
	public SummaryOperationNode(string text, long id)
	{
		Text = text;
		Id = id;
	}

	/// <summary>
	/// Throws InvalidCastException when Tag holds something other than an ISummaryItem; a null Tag
	/// returns null.
	/// </summary>
	public ISummaryItem GetSummaryItem()
	{
		return (ISummaryItem)Tag;
	}

	public void SetSummaryItem(ISummaryItem item)
	{
		Tag = item;
	}
}
