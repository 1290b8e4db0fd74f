/*
 * Contract for a summary computation: it names its operation, supplies an icon, labels and a
 * display format, computes a value for a node and a summary item, says which node controls it
 * accepts, and signals changes through ProviderChanged.
 */
using System.Drawing;

using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Summaries.Items;

namespace QuataVik.FlexibleTreeView.Summaries.DataProviders
{
	public interface ISummaryDataProvider
	{
		event TreeAction ProviderChanged;

		eSummaryOperation Operation { get; }

		Image Icon { get; set; }

		string OperationName { get; set; }

		string OperationShortName { get; set; }

		string OperationNameDelimiter { get; set; }

		object GetSummaryValue(Node node, ISummaryItem summary);

		DisplayFormat DisplayFormat { get; }

		bool IsNodeControlSupported(NodeControl control);
	}
}
