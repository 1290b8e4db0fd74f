/*
 * Range selection: selecting a node selects the rows between an anchor and that node, filtered by
 * the selection mode. The anchor is the stored anchor node or else the focused node, and it is
 * stored again so later selections extend from the same start.
 */
using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Nodes;
using System;

/// <summary>
///   The behaviour while the Shift key is held: clicks and moves select every row from the anchor node
///   (the node where the range began) to the target node.
/// </summary>
internal sealed class HotNodeStyleProvider : TreeNodeSelectionHandler
{
	public HotNodeStyleProvider(FlexibleTreeView treeview)
		: base(treeview)
	{
	}

	protected override void SelectNode(Node node, bool fromMouse)
	{
		Node anchor = GetAnchorNode() ?? TreeViewHost.FocusedNode;
		// Single mode, no anchor, or an anchor whose Row is -1 falls back to the base one-node
		// selection.
		if (TreeViewHost.Options.Selection.SelectionMode == eNodeSelectionMode.Single || anchor == null || anchor.Row == -1)
		{
			base.SelectNode(node, fromMouse);
			return;
		}
		if (!CanSelectNode(node))
		{
			return;
		}
		SetAnchorNode(anchor);
		SelectFromAnchor(anchor, node);
	}

	protected override void HandleClickSelection(MouseActionArgs args)
	{
	}

	private void SelectFromAnchor(Node anchor, Node node)
	{
		eNodeSelectionMode mode = TreeViewHost.Options.Selection.SelectionMode;
		int first = Math.Min(anchor.Row, node.Row);
		int last = Math.Max(anchor.Row, node.Row);
		TreeViewHost.BeginUpdate();
		// The deselect runs before the loop, so each call rebuilds the range: anchor row 5 and
		// target row 2 select rows 2 to 5 in Multi mode.
		TreeViewHost.DeselectRows(true, false, anchor.Row);
		for (int row = first; row <= last; row++)
		{
			Node rowNode = TreeViewHost.GetNodeByRow(row);
			if (rowNode == null || rowNode == node)
			{
				continue;
			}
			if (mode == eNodeSelectionMode.Multi
				|| (mode == eNodeSelectionMode.MultiSameLevel && rowNode.Level == anchor.Level)
				|| (mode == eNodeSelectionMode.MultiSameParent && rowNode.Parent == anchor.Parent))
			{
				TreeViewHost.TrySelectNode(rowNode, true, true, false);
			}
		}
		// The target is selected last, and it is the only call passing true as the final argument.
		TreeViewHost.TrySelectNode(node, true, true, true);
		TreeViewHost.EndUpdate();
	}
}
