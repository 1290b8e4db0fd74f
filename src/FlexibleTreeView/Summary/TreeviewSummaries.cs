/*
 * Holds every summary collection of one treeview, plus its footer controls and summary data
 * providers. Each is created only when its property is first read and is bound to the owning
 * treeview. The designer's ShouldSerialize methods and Clear check the backing fields first, so
 * asking whether summaries exist never creates an empty collection. The per-node collection gets a
 * handler that rejects items without a node, and the provider repository triggers a full repaint
 * whenever it changes. Clear empties the collections that have content and drops the providers and
 * footer controls, so the next read builds them again.
 */
using QuataVik.Utils;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using QuataVik.FlexibleTreeView.Summary.Providers;
using QuataVik.FlexibleTreeView.Column;
using QuataVik.FlexibleTreeView.NodeControls;
namespace QuataVik.FlexibleTreeView.Summary
{
	/// <summary>
	/// A class that contains all <see cref="SummaryItem"/> collections of <see cref="FlexibleTreeView"/> control.
	/// </summary>
	public sealed class TreeviewSummaries
	{
		/// <summary>
		/// Owner passed to every collection built here and fully repainted when the provider
		/// repository changes.
		/// </summary>
		private FlexibleTreeView mTreeview;

		private TreeviewSummaryItemsCollection mTreeviewSummaryItems;
		private NodesSummaryItemsCollection mNodesSummaryItems;
		private NodeSummaryItemsCollection mNodeSummaryItems;
		private NullableDictionary<TreeColumn, BindableControl> mSummaryFooterControls;
		private SummaryDataProvidersRepository mSummaryDataProviders;

		internal TreeviewSummaries(FlexibleTreeView pTreeview)
		{
			mTreeview = pTreeview;
		}

		#region Treeview Summaries

		/// <summary>
		/// Gets the root nodes` summaries that`re displayed at the bottom of treeview.
		/// </summary>
		[Description("Gets the root nodes` summaries that`re displayed at the bottom of treeview.")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public TreeviewSummaryItemsCollection Treeview
		{
			get
			{
				// The field stays null until this getter runs, so an unused summary set costs
				// nothing.
				if (this.mTreeviewSummaryItems == null)
					this.mTreeviewSummaryItems = new TreeviewSummaryItemsCollection(this.mTreeview);

				return this.mTreeviewSummaryItems;
			}
		}

		private bool ShouldSerializeTreeview()
		{
			return TreeviewHasSummaries();
		}

		internal bool TreeviewHasSummaries()
		{
			// Reads the field before the property, so the check never creates the collection.
			// IsEmpty is false when Visible is true or there are items, so a visible collection
			// with no items still counts.
			return (this.mTreeviewSummaryItems != null && !this.Treeview.IsEmpty());
		}

		/// <summary>
		/// Gets the summaries displayed for nodes that aren`t define personal summaries in the <see cref="NodeCollection.Node"/> property.
		/// </summary>
		[Description("Gets the summaries displayed for nodes that aren`t define personal summaries in the Node property.")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public NodesSummaryItemsCollection Nodes
		{
			get
			{
				if (this.mNodesSummaryItems == null)
					this.mNodesSummaryItems = new NodesSummaryItemsCollection(this.mTreeview);
				return this.mNodesSummaryItems;
			}
		}

		private bool ShouldSerializeNodes()
		{
			return NodesHasSummaries();
		}

		internal bool NodesHasSummaries()
		{
			return (this.mNodesSummaryItems != null && !this.mNodesSummaryItems.IsEmpty());
		}


		/// <summary>
		/// Gets the nodes` personal summaries.
		/// </summary>
		[Description("Gets the nodes` personal summaries.")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Editor("QuataVik.FlexibleTreeView.Design.EmptyEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public NodeSummaryItemsCollection Node
		{
			get
			{
				if (this.mNodeSummaryItems == null)
				{
					this.mNodeSummaryItems = new NodeSummaryItemsCollection(this.mTreeview);
					// Added once, when the collection is created. InsertItem calls this handler
					// before inserting, so every item added to Node passes through
					// NodeSummaryItem_ItemAdded.
					this.mNodeSummaryItems.AddItemAddedDelegate(NodeSummaryItem_ItemAdded);
				}

				return this.mNodeSummaryItems;
			}
		}

		private bool ShouldSerializeNode()
		{
			return NodeHasSummaries();
		}

		internal bool NodeHasSummaries()
		{
			return (this.mNodeSummaryItems != null && !this.mNodeSummaryItems.IsEmpty());
		}

		private static void NodeSummaryItem_ItemAdded(SummaryItemsCollectionBase<NodeSummaryItem> pList, NodeSummaryItem pItem)
		{
			// The handler runs before base.InsertItem, so this throw cancels the insert and leaves
			// the collection unchanged.
			if (pItem.Node == null)
				throw new InvalidOperationException("The node must be initialized before Nodes.Add method is called.");
		}

		#endregion

		/// <summary>
		/// Gets the default controls displayed at the summary row of treeview.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public NullableDictionary<TreeColumn, BindableControl> DefaultNodeControls 
		{
			get 
			{
				if (this.mSummaryFooterControls == null)
					this.mSummaryFooterControls = new NullableDictionary<TreeColumn, BindableControl>();
				return this.mSummaryFooterControls;
			}
		}

		/// <summary>
		/// Gets summary provider list that`s associated to treeview
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public SummaryDataProvidersRepository DataProviders
		{
			get
			{
				if (this.mSummaryDataProviders == null)
				{
					// The repository comes from GetDefaultRepository. The handler is attached once
					// here, and any RepositoryChanged then calls FullRepaint.
					this.mSummaryDataProviders = SummaryDataProvidersRepository.GetDefaultRepository();
					this.mSummaryDataProviders.RepositoryChanged += new TreeAction(DataProviders_RepositoryChanged);
				}
				return this.mSummaryDataProviders;
			}
		}

		private void DataProviders_RepositoryChanged()
		{
			this.mTreeview.FullRepaint();
		}

		/// <summary>
		/// Removes all summaries. After calling of this method all display summary columns will be unloaded.
		/// </summary>
		public void Clear()
		{
			//Clear Treeview Summaries
			if (this.TreeviewHasSummaries())
				this.Treeview.Clear();

			//Clear Node Summaries
			if (this.NodesHasSummaries())
				this.Nodes.Clear();
			// Only collections that pass the check are cleared. Collection.Clear removes items but
			// leaves Visible alone, so a collection with Visible true and no items keeps showing.
			if (this.NodeHasSummaries())
				this.Node.Clear();

			// Dropping these references means the next DataProviders read calls
			// GetDefaultRepository and subscribes again. The next DefaultNodeControls read returns
			// a new empty dictionary.
			this.mSummaryDataProviders = null;
			this.mSummaryFooterControls = null;
		}
	}
}
