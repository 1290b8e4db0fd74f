using QuataVik.FlexibleTreeView.Actions.Sorting;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView
{
	public delegate void ColumnActionEventHandler(FlexibleTreeView treeview, TreeColumn column);

	public delegate eCompareResult CompareNodesHandler(Node node1, Node node2, SortContext context);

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
