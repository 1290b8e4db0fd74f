/*
 * Public delegate and interface types used around the tree (column actions, node comparison, drag
 * filtering, value reading, node re-creation, plain and generic callbacks) and two classes. The
 * internal HitTestResult records what a point hit and can list the matching summary items.
 * SortContext bundles the node controls for each sort order with a node property callback and a
 * comparer for one sort.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Summaries;
using QuataVik.FlexibleTreeView.Summaries.Collections;
using QuataVik.FlexibleTreeView.Summaries.Items;

namespace QuataVik.FlexibleTreeView
{
	public delegate void ColumnActionEventHandler(FlexibleTreeView treeview, TreeColumn column);

	/// <summary>
	/// A comparer gets the SortContext besides the two nodes, so it can consult the node controls
	/// the sort uses.
	/// </summary>
	public delegate eCompareResult CompareNodesHandler(Node node1, Node node2, SortContext context);

	internal sealed class HitTestResult
	{
		private readonly FlexibleTreeView treeview;

		internal TreeColumn Column;

		internal TreeColumn AddColumn;

		internal Node Node;

		internal IMultiLevelSummary Summary;

		internal ISummaryItem SummaryItem;

		internal eSummaryOperation Operation;

		internal object Tag;

		internal HitTestResult(FlexibleTreeView treeview)
		{
			this.treeview = treeview;
		}

		internal IMultiLevelSummary SummaryCollection
		{
			get { return Summary; }
		}

		/// <summary>
		/// A hit on a node comes first: the tree's node summaries are returned and the stored
		/// Summary is ignored.
		/// </summary>
		internal ISummaryStorage GetSummaryItems()
		{
			if (Node != null)
			{
				return treeview.Summaries.Node;
			}
			return Summary;
		}

		/// <summary>
		/// With no Column set, every item passes; otherwise only items whose Column equals it. A
		/// null storage gives an empty list, never null.
		/// </summary>
		internal ICollection<ISummaryItem> GetSummaries()
		{
			List<ISummaryItem> items = new List<ISummaryItem>();
			ISummaryStorage storage = GetSummaryItems();
			if (storage != null)
			{
				foreach (ISummaryItem item in storage)
				{
					if (Column == null || item.Column == Column)
					{
						items.Add(item);
					}
				}
			}
			return items;
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy: the tree, node, column, summary and tag references
		/// are shared with the original.
		/// </summary>
		internal HitTestResult Clone()
		{
			return (HitTestResult)MemberwiseClone();
		}
	}

	public sealed class SortContext
	{
		internal readonly Dictionary<SortOrder, List<NodeControl>> NodeControls;

		internal readonly TreeEventHandler<GroupNodeEventArgs> SortingNodePropertiesCallBack;

		internal readonly CompareNodesHandler Comparer;

		internal SortContext(Dictionary<SortOrder, List<NodeControl>> nodeControls, TreeEventHandler<GroupNodeEventArgs> sortingNodePropertiesCallBack, CompareNodesHandler comparer)
		{
			NodeControls = nodeControls;
			SortingNodePropertiesCallBack = sortingNodePropertiesCallBack;
			Comparer = comparer;
		}
	}

	public delegate bool FilterDragNodeControlEventHandler(FlexibleTreeView treeview, NodeControlEventArgs args);

	public interface ITreeviewLicenseProvider
	{
		string GetLicense();
	}

	public interface ITreeviewReference
	{
		FlexibleTreeView Treeview { get; }
	}

	public delegate bool NodeControlValueGetEventHandler(FlexibleTreeView treeview, NodeControlValueEventArgs args);

	public delegate Node RecreateNodeHandler(Node prototypeNode);

	public delegate void TreeAction();

	public delegate void TreeAction<T>(T sender);

	public delegate void TreeEventHandler(FlexibleTreeView treeview);

	public delegate void TreeEventHandler<T>(FlexibleTreeView treeview, T args);
}
