/*
 * Counts a node's children without reading any values and accepts every node control.
 */
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Summaries.Items;

namespace QuataVik.FlexibleTreeView.Summaries.DataProviders.Providers
{
  public class CountSummaryDataProvider : SummaryDataProviderBase
  {
    public CountSummaryDataProvider()
			: base("Count", "Count")
    {
      Icon = Resources2.CountIcon();
    }

    public override eSummaryOperation Operation => eSummaryOperation.Count;

    public override object GetSummaryValue(Node node, ISummaryItem summary)
    {
      // IncludeChildrenNodes picks all descendants; otherwise only direct children are counted.
      return summary.IncludeChildrenNodes ? node.AllChildrenCount : node.ChildrenCount;
    }

		public override bool IsNodeControlSupported(NodeControl control)
    {
      return true;
    }
  }
}
