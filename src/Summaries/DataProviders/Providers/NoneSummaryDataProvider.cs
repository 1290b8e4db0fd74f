/*
 * The "no summary" provider: it has empty operation names and no icon, always returns null as its
 * value, and accepts every node control.
 */
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Summaries.Items;

namespace QuataVik.FlexibleTreeView.Summaries.DataProviders.Providers
{
  public class NoneSummaryDataProvider : SummaryDataProviderBase
  {
    public NoneSummaryDataProvider()
			: base(string.Empty, string.Empty)
    {
    }

    public override eSummaryOperation Operation => eSummaryOperation.None;

		public override object GetSummaryValue(Node node, ISummaryItem summary)
    {
      return null;
    }

		public override bool IsNodeControlSupported(NodeControl control)
    {
      return true;
    }
  }
}
