namespace QuataVik.FlexibleTreeView.Summaries.Collections
{
    using QuataVik.FlexibleTreeView.Summaries.Items;

    /// <summary>
    /// The summaries shown at the bottom of the tree view.
    /// </summary>
    public sealed class TreeviewSummaryItemsCollection : MultiLevelSummaryItemsCollection<TreeviewSummaryItem>
    {
        /// <summary>
        /// Internal, so only code in this assembly creates the collection; the tree view passed in
        /// is handed to the multi-level base.
        /// </summary>
        internal TreeviewSummaryItemsCollection(FlexibleTreeView treeview) : base(treeview)
        {
        }
    }

    /// <summary>
    /// The summaries shown for the nodes that have no summaries of their own.
    /// </summary>
    public sealed class NodesSummaryItemsCollection : MultiLevelSummaryItemsCollection<NodesSummaryItem>
    {
        internal NodesSummaryItemsCollection(FlexibleTreeView treeview) : base(treeview)
        {
        }
    }
}
