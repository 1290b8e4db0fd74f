#region Usings
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
#endregion

namespace QuataVik.FlexibleTreeView.Summary.Providers
{
    /// <summary>
    /// Implements a non operation. The <see cref="GetSummaryValue"/> will always return a NULL value
    /// </summary>
    public class NoneSummaryDataProvider : SummaryDataProviderBase
    {
        /// <summary>
        /// Gets a value indicating that this is an empty operation.
        /// </summary>
        public override eSummaryOperation Operation
        {
            get
            {
                return eSummaryOperation.None;
            }
        }

        /// <summary>
        /// Always retuns a <c>null</c> value.
        /// </summary>
        /// <param name="pNode">The node to use.</param>
        /// <param name="pSummary">The summary to use.</param>
        /// <returns></returns>
        public override object GetSummaryValue(Node pNode, ISummaryItem pSummary)
        {
            // No value is computed for any node or summary, so callers get a null result they must
            // handle.
            return null;
        }

        /// <summary>
        /// Is overriden to always return <c>true</c>.
        /// </summary>
        /// <param name="pControl"></param>
        /// <returns></returns>
        public override bool IsNodeControlSupported(NodeControl pControl)
        {
            // Every control is accepted because this provider never reads a value from it, so no
            // control type can make it fail.
            return true;
        }
    }
}
