/*
 * Collects summary items that each belong to a tree node, and uses the custom designer serializer
 * named in the attribute to write the collection into designer code.
 */
namespace QuataVik.FlexibleTreeView.Summaries.Collections
{
    using QuataVik.FlexibleTreeView.Nodes;
    using QuataVik.FlexibleTreeView.Summaries.Items;
    using System;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;

    [DesignerSerializer("QuataVik.FlexibleTreeView.Design.Serializers.NodeSummaryItemsSerializer, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(CodeDomSerializer))]
    public sealed class NodeSummaryItemsCollection : SummaryItemsCollectionBase<NodeSummaryItem>
    {
        internal NodeSummaryItemsCollection(FlexibleTreeView treeview) : base(treeview)
        {
        }

        /// <summary>
        /// Both arguments are checked before anything changes. The node is then stored on the
        /// summary itself before the base Add, so the item already carries its node when it enters
        /// the collection.
        /// </summary>
        public void Add(Node node, NodeSummaryItem summary)
        {
            ArgumentChecks.RequireNotNull(node, nameof(node));
            ArgumentChecks.RequireNotNull(summary, nameof(summary));
            summary.Node = node;
            base.Add(summary);
        }

    }
}
