/*
 * Declares the contract for summary value providers. A provider exposes its operation, name, icon
 * and display format, computes a value for a node and summary item, reports which node controls it
 * supports, and raises a change event.
 */
using System.Drawing;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Tooltips;

namespace QuataVik.FlexibleTreeView.Summary.Providers
{
    public interface ISummaryDataProvider
    {
        event TreeAction ProviderChanged;

        eSummaryOperation Operation { get; }
        Image Icon { get; set; }
        string OperationName { get; set; }
        string OperationShortName { get; set; }
        string OperationNameDelimiter { get; set; }

        object GetSummaryValue(Node pNode, ISummaryItem pSummary);
        DisplayFormat DisplayFormat { get;}

        bool IsNodeControlSupported(NodeControl pControl);
    }
}
