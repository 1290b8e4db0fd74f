/*
 * Groups a tree view's summary settings: three item collections (tree-wide, default per-node and
 * node-specific), a map of default node controls per column, and a provider repository. Each is
 * created lazily on first access through its property. The internal Has and Is checks read the
 * backing fields, so asking about a collection never creates it. The ShouldSerialize methods let
 * the designer save a collection only when it has items or is visible. Changes in the provider
 * repository cause a full repaint of the tree view.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using QuataVik.FlexibleTreeView.Collections;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Summaries.DataProviders;
using QuataVik.FlexibleTreeView.Summaries.Items;
using QuataVik.Utils;
using ExpandableObjectConverter = System.ComponentModel.ExpandableObjectConverter;

namespace QuataVik.FlexibleTreeView.Summaries.Collections
{
  public sealed class TreeviewSummaries
	{
		#region Fields
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		TreeviewSummaryItemsCollection treeviewItemsCore;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		NodesSummaryItemsCollection nodesItemsCore;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		NodeSummaryItemsCollection nodeItemCore;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		NullableDictionary<TreeColumn, BindableControl> defaultControlsCore;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly FlexibleTreeView treeviewCore;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		SummaryDataProvidersRepository dataProvidersCore;
		#endregion

		#region Public
    [Description("Gets the summaries displayed at the bottom of treeview for all root nodes.")]
    [DefaultValue(null)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public TreeviewSummaryItemsCollection Treeview { get { return treeviewItemsCore ?? (treeviewItemsCore = new TreeviewSummaryItemsCollection(treeviewCore)); } }
    /// <summary>
    /// The designer finds this method through the ShouldSerialize naming pattern and saves Treeview
    /// only when this returns true.
    /// </summary>
    private bool ShouldSerializeTreeview()
    {
      return HasTreeviewSummaries();
    }
    internal bool HasTreeviewSummaries()
    {
      // The field is checked first, so the Treeview getter after it only reads the existing
      // collection and never creates one.
      return treeviewItemsCore != null && !Treeview.IsEmpty();
    }
		

    [Description("Gets the summaries displayed for nodes that aren't define personal summaries in the Node property.")]
    [DefaultValue(null)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public NodesSummaryItemsCollection Nodes { get { return nodesItemsCore ?? (nodesItemsCore = new NodesSummaryItemsCollection(treeviewCore)); } }
    private bool ShouldSerializeNodes()
    {
      return HasNodesSummaries();
    }
    internal bool HasNodesSummaries()
    {
      return nodesItemsCore != null && !nodesItemsCore.IsEmpty();
    }

		
    [Description("Gets the summaries shown for the nodes in the treeview.")]
    [DefaultValue(null)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("QuataVik.FlexibleTreeView.Design.Editors.EmptyEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
    public NodeSummaryItemsCollection Node
    {
      get
      {
        if (nodeItemCore == null)
        {
          nodeItemCore = new NodeSummaryItemsCollection(treeviewCore);
          // The handler is attached once, when the collection is created, so every later insert
          // into Node passes through NodeItemInitializing.
          nodeItemCore.AddInsertHandler(NodeItemInitializing);
        }

        return nodeItemCore;
      }
    }
    private static void NodeItemInitializing(SummaryItemsCollectionBase<NodeSummaryItem> sender, NodeSummaryItem e)
    {
      NodeSummaryItem summary = e;

      // An item whose Node is null is rejected here; since this runs inside InsertItem before the
      // base insert, the item is not added.
      if (summary.Node == null) throw new System.InvalidOperationException("This summary may be added only once.");
			
    }
    private bool ShouldSerializeNode()
    {
      return HasNodeSummary();
    }
    internal bool HasNodeSummary()
    {
      return nodeItemCore != null && !nodeItemCore.IsEmpty();
    }

		
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public NullableDictionary<TreeColumn, BindableControl> DefaultNodeControls { get { return defaultControlsCore ?? (defaultControlsCore = new NullableDictionary<TreeColumn, BindableControl>()); } }

    
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SummaryDataProvidersRepository DataProviders { get { if (dataProvidersCore == null) { dataProvidersCore = SummaryDataProvidersRepository.Create(); dataProvidersCore.RepositoryChanged += DataRepositoryChanged; } return dataProvidersCore; } }
    private void DataRepositoryChanged()
    {
      treeviewCore.FullRepaint();
    }
		#endregion

		#region Internal
    internal TreeviewSummaries(FlexibleTreeView treeview)
    {
      treeviewCore = treeview;
    }

    internal bool IsVisible()
    {
      // A collection that was never created counts as not visible, and reading the fields here
      // does not create it.
      return (treeviewItemsCore != null && treeviewItemsCore.Visible) || (nodesItemsCore != null && nodesItemsCore.Visible) || (nodeItemCore != null && nodeItemCore.Visible);
    }

    internal bool IsEnabled()
    {
      // True when any collection has items or is marked visible, using the IsEmpty rule of the
      // collection base.
      return HasTreeviewSummaries() || HasNodesSummaries() || HasNodeSummary();
    }

    /// <summary>
    /// Only collections that already exist and report content are cleared, so no empty collection
    /// gets created. Clear removes items but leaves each collection's Visible flag as it is.
    /// </summary>
    public void Clear()
    {
      if (HasTreeviewSummaries()) Treeview.Clear();
      if (HasNodesSummaries()) Nodes.Clear();
      if (HasNodeSummary()) Node.Clear();

			// Dropping these fields makes the next access to DataProviders or DefaultNodeControls
			// build fresh instances.
			dataProvidersCore = null;
      defaultControlsCore = null;
    }
		#endregion
	}
}
