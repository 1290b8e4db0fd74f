/*
 * Turns keyboard and mouse input on a FlexibleTreeView into focus and selection changes. The
 * arrow, page, Home and End keys go through MoveUp and MoveDown. These walk across expanded nodes,
 * skip any node that is not selectable or that ValidateSelectionChange rejects, and end in
 * SelectNode. Mouse down stores in the tree's shared Values which node and node control were
 * pressed and whether the node was already selected. Mouse up completes a selection only on that
 * same node and only when no drag is under way. The anchor node lives in the same Values store and
 * is cleared by every single-node selection.
 */
using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using System;
using System.Windows.Forms;

internal class TreeNodeSelectionHandler : ChangeTracker
{
	public TreeNodeSelectionHandler(FlexibleTreeView treeview)
		: base(treeview)
	{
	}

	protected Node GetAnchorNode()
	{
		return TreeViewHost.Values.FindOrDefault<Node>(StateKey.AnchorNode);
	}

	protected void SetAnchorNode(Node node)
	{
		TreeViewHost.Values[StateKey.AnchorNode] = node;
	}

	/// <summary>
	/// Returns true only when a selected node exists, after copying it into FocusedNode if focus is
	/// empty. When nothing is selected, it selects the first selectable node reached from the
	/// root's first child through expanded nodes, or nothing if there is none, and returns false.
	/// The caller's key press then only sets a starting point.
	/// </summary>
	private bool EnsureFocusedNode()
	{
		if (TreeViewHost.SelectedNode == null)
		{
			if (!TreeViewHost.IsEmpty)
			{
				Node node = TreeViewHost.Root.Nodes[0];
				while (node != null && !node.Selectable)
				{
					node = node.NextExpandedNode;
				}
				TreeViewHost.SelectedNode = node;
			}
			return false;
		}
		if (TreeViewHost.FocusedNode == null)
		{
			TreeViewHost.FocusedNode = TreeViewHost.SelectedNode;
		}
		return true;
	}

	protected virtual void SelectNode(Node node, bool fromMouse)
	{
		// Does nothing when the node already has focus and the tree is in simple selection.
		// Otherwise it clears the anchor and lets the tree toggle the node, passing along whether
		// the mouse caused the change.
		if (TreeViewHost.FocusedNode != node || !TreeViewHost.HasSimpleSelection)
		{
			SetAnchorNode(null);
			TreeViewHost.ToggleNodeSelection(node, fromMouse);
		}
	}

	protected void HandleNodeMouseDown(MouseActionArgs args)
	{
		MouseActionArgs mouseActionArgs = args;
		// Presses on the expand/collapse glyph never change the selection.
		if (mouseActionArgs.NodeControl is NodePlusMinus)
		{
			return;
		}
		if (TreeViewHost.HasSimpleSelection && TreeViewHost.FocusedNode == args.Node)
		{
			return;
		}
		SelectNode(args.Node, fromMouse: true);
	}

	/// <summary>
	/// Any node is allowed when nothing is selected. In MultiSameLevel or MultiSameParent mode, the
	/// candidate must share the selected node's level or parent. For example, in MultiSameLevel a
	/// level-2 node is refused while the selection is at level 1. Other modes accept any node.
	/// </summary>
	internal bool CanSelectNode(Node node)
	{
		if (!TreeViewHost.HasSelection)
		{
			return true;
		}
		switch (TreeViewHost.Options.Selection.SelectionMode)
		{
		case eNodeSelectionMode.MultiSameLevel:
			return node.Level == TreeViewHost.SelectedNode.Level;
		case eNodeSelectionMode.MultiSameParent:
			return node.Parent == TreeViewHost.SelectedNode.Parent;
		default:
			return true;
		}
	}

	internal override void HandleKeyDown(KeyEventArgs args)
	{
		Node node = TreeViewHost.FocusedNode;
		switch (args.KeyCode)
		{
		case Keys.Up:
			MoveUp(1);
			args.Handled = true;
			break;
		case Keys.Down:
			MoveDown(1);
			args.Handled = true;
			break;
		case Keys.Prior:
			MoveUp(TreeViewHost.PageScrollRowCount);
			args.Handled = true;
			break;
		case Keys.Next:
			MoveDown(TreeViewHost.PageScrollRowCount);
			args.Handled = true;
			break;
		case Keys.Left:
			// With no prior selection, this press only selects a first node and leaves the key
			// unhandled.
			if (!EnsureFocusedNode())
			{
				break;
			}
			// Read again because EnsureFocusedNode may have just filled FocusedNode from the
			// selection.
			node = TreeViewHost.FocusedNode;
			if (node != null)
			{
				// An expanded node collapses, unless the root keeps nodes always expanded; in that
				// case focus moves to the parent. A collapsed node moves to its parent, or to its
				// previous sibling when it has no parent.
				if (node.Expanded)
				{
					if (!TreeViewHost.Root.IsAlwaysExpanded())
					{
						node.Expanded = false;
					}
					else if (node.Parent != null)
					{
						TreeViewHost.SelectedNode = node.Parent;
					}
				}
				else if (node.Parent != null)
				{
					TreeViewHost.SelectedNode = node.Parent;
				}
				else if (node.PreviousSiblingNode != null)
				{
					TreeViewHost.SelectedNode = node.PreviousSiblingNode;
				}
			}
			args.Handled = true;
			break;
		case Keys.Right:
			if (!EnsureFocusedNode())
			{
				break;
			}
			node = TreeViewHost.FocusedNode;
			if (node != null)
			{
				// Expands a collapsed node that has children or loads them on demand. If the node
				// is already expanded, steps into its first child. A leaf moves to its next
				// sibling.
				if (node.HasChildren || node.LoadOnDemand)
				{
					if (!node.Expanded)
					{
						node.Expanded = true;
					}
					else
					{
						TreeViewHost.SelectedNode = node.Nodes[0];
					}
				}
				else
				{
					Node nextSiblingNode = node.NextSiblingNode;
					if (nextSiblingNode != null)
					{
						TreeViewHost.SelectedNode = nextSiblingNode;
					}
				}
			}
			args.Handled = true;
			break;
		case Keys.Home:
			if (!TreeViewHost.IsEmpty)
			{
				// Without a focused node, Home only focuses the first node, and the early break
				// leaves the key unhandled. Otherwise it moves up by the focused row number to
				// reach row 0.
				if (node == null)
				{
					TreeViewHost.Nodes[0].Focus(false);
					break;
				}
				MoveUp(node.Row);
			}
			args.Handled = true;
			break;
		case Keys.End:
			if (!TreeViewHost.IsEmpty)
			{
				if (node == null)
				{
					node = TreeViewHost.Nodes[0];
					node.Focus(false);
				}
				// Moves down by the row distance to the last node. With focus at row 3 and the
				// last node at row 10, that is 7 rows. Without focus, the distance is measured
				// from the first node after focusing it.
				MoveDown(TreeViewHost.LastNode.Row - node.Row);
			}
			args.Handled = true;
			break;
		case Keys.Escape:
			// Escape cancels the drag state and the tooltip but leaves the key unhandled.
			TreeViewHost.ResetDragState(true);
			TreeViewHost.HideTooltip();
			break;
		case Keys.Return:
			// Return toggles expansion only for nodes that already have children.
			if (node != null && node.HasChildren)
			{
				node.Expanded = !node.Expanded;
				args.Handled = true;
			}
			break;
		}
	}

	internal override void HandleKeyUp(KeyEventArgs args)
	{
	}

	private void MoveDown(int rowCount)
	{
		if (!EnsureFocusedNode())
		{
			return;
		}
		// A one-row move takes the next expanded node. A longer move looks up the node at the
		// focused row plus rowCount.
		Node node = ((rowCount != 1) ? TreeViewHost.GetNodeByRow(TreeViewHost.FocusedNode.Row + rowCount) : TreeViewHost.FocusedNode.NextExpandedNode);
		Node fallbackNode = node;
		NodeRef reason = NodeRef.KeyboardNavigation;
		// When no node exists at that row, the last node is tried instead. If the last node cannot
		// be selected, it becomes the starting point for the backward search.
		if (node == null)
		{
			node = TreeViewHost.LastNode;
			if (!node.Selectable || !TreeViewHost.ValidateSelectionChange(node, reason))
			{
				fallbackNode = node;
				node = null;
			}
		}
		while (node != null && (!node.Selectable || !TreeViewHost.ValidateSelectionChange(node, reason)))
		{
			node = node.NextExpandedNode;
		}
		if (node == null)
		{
			// If the forward walk runs off the end, a one-row move gives up. A page move walks
			// back from the original target toward the focused node and returns if it reaches the
			// focused node without finding a valid node.
			if (rowCount == 1)
			{
				return;
			}
			node = fallbackNode;
			while (node != null)
			{
				node = node.PreviousExpandedNode;
				if (node?.Selectable == true && TreeViewHost.ValidateSelectionChange(node, reason))
				{
					break;
				}
				if (node == TreeViewHost.FocusedNode)
				{
					return;
				}
			}
		}
		// SelectNode is called only when the target differs from the focused node.
		if (node != null && node != TreeViewHost.FocusedNode)
		{
			SelectNode(node, fromMouse: false);
		}
	}

	private void MoveUp(int rowCount)
	{
		if (!EnsureFocusedNode())
		{
			return;
		}
		Node node;
		if (rowCount == 1)
		{
			node = TreeViewHost.FocusedNode.PreviousExpandedNode;
		}
		else
		{
			int row = TreeViewHost.FocusedNode.Row;
			// The target row is clamped at 0. For example, focus at row 3 with a page of 10
			// targets row 0. The early return covers focus already at row 0 and a rowCount that is
			// not positive.
			int targetRow = Math.Max(row - rowCount, 0);
			if (targetRow >= row)
			{
				return;
			}
			node = TreeViewHost.GetNodeByRow(targetRow);
		}
		Node fallbackNode = node;
		NodeRef reason = NodeRef.KeyboardNavigation;
		if (node == null)
		{
			node = TreeViewHost.GetNodeByRow(0);
			if (!node.Selectable || !TreeViewHost.ValidateSelectionChange(node, reason))
			{
				fallbackNode = node;
				node = null;
			}
		}
		while (node != null && (!node.Selectable || !TreeViewHost.ValidateSelectionChange(node, reason)))
		{
			node = node.PreviousExpandedNode;
		}
		// Unlike MoveDown, a one-row move also tries this fallback. It walks forward from the
		// target toward the focused node and stops at the first valid node or at focus itself.
		if (node == null)
		{
			node = fallbackNode;
			while (node != null)
			{
				node = node.NextExpandedNode;
				if (node != null && node.Selectable && TreeViewHost.ValidateSelectionChange(node, reason))
				{
					break;
				}
				if (node == TreeViewHost.FocusedNode)
				{
					return;
				}
			}
		}
		if (node != null && node != TreeViewHost.FocusedNode)
		{
			SelectNode(node, fromMouse: false);
		}
	}

	internal override void HandleMouseDown(MouseActionArgs args, DrawContext context)
	{
		if (!TreeViewHost.IsPointInDisplayArea(args.Location))
		{
			return;
		}
		TreeViewHost.Values[StateKey.MouseDownNodeWasSelected] = args.Node?.IsSelected ?? false;
		// A drag may start only when dragging is enabled, the pointer is over the node's
		// highlight, and no internal node control was hit.
		TreeViewHost.SetCanStartDrag(TreeViewHost.DragDropOptions.AllowDrag && args.IsMouseOverNodeHighlight && (args.NodeControl == null || !args.NodeControl.IsInternal));
		// The selection-rectangle mode is chosen only for a press on empty row space when
		// multi-select by mouse is allowed.
		TreeViewHost.HitTester = ((!TreeViewHost.Options.Selection.AllowMultiSelectByMouse || args.IsMouseOverNodeHighlight || args.NodeControl != null) ? DisplayMode.Normal : DisplayMode.SelectionRectangle);
		// A press that hits neither the highlight nor a node control clears the selection instead
		// of selecting.
		if (!args.IsMouseOverNodeHighlight && args.NodeControl == null)
		{
			HandleClickSelection(args);
			return;
		}
		if (!args.Node.Selectable)
		{
			return;
		}
		bool flag = false;
		if (args.Button == MouseButtons.Left)
		{
			if (args.IsMouseOverNodeHighlight || args.NodeControl != null)
			{
				SelectOnMouse(args);
				flag = true;
			}
		}
		else if (args.Button == MouseButtons.Right)
		{
			// With the right button, an unselected node is selected only when pressed over its
			// highlight. An already selected node that lacks focus is handed to TrySelectNode.
			if (!args.Node.IsSelected)
			{
				if (args.IsMouseOverNodeHighlight)
				{
					SelectOnMouse(args);
					flag = true;
				}
			}
			else if (!args.Node.IsFocused)
			{
				TreeViewHost.TrySelectNode(args.Node, true, true, true);
			}
		}
		// The node and control are recorded only when this press went through SelectOnMouse.
		// HandleMouseUp compares against the recorded node, and the recorded control is notified
		// on an outside release or when focus is lost.
		TreeViewHost.Values[StateKey.MouseDownNode] = (flag ? args.Node : null);
		TreeViewHost.Values[StateKey.MouseDownNodeControl] = (flag ? args.NodeControl : null);
	}

	internal override void HandleMouseUp(MouseActionArgs args, DrawContext context)
	{
		// Selection completes only when the release lands inside the display area on the node's
		// highlight, the recorded node matches, and no drag mode or drag is active.
		if (TreeViewHost.IsPointInDisplayArea(args.Location) && args.IsMouseOverNodeHighlight && TreeViewHost.HitTester != DisplayMode.Drag && !TreeViewHost.DragDropState.IsDragging && TreeViewHost.Values.FindOrDefault<Node>(StateKey.MouseDownNode) == args.Node)
		{
			HandleMouseSelect(args);
		}
		// Drag permission and drag state are reset on every release, whether or not a selection
		// happened.
		TreeViewHost.SetCanStartDrag(false);
		TreeViewHost.ResetDragState(false);
		NodeControl nodeControl = TreeViewHost.Values.FindOrDefault<NodeControl>(StateKey.MouseDownNodeControl);
		// A control that took the press but not the release is told through MouseUpOutside.
		if (nodeControl != null && (args.NodeControl == null || nodeControl != args.NodeControl))
		{
			nodeControl.MouseUpOutside(args);
		}
	}

	protected virtual void HandleClickSelection(MouseActionArgs args)
	{
		// Deselects every row when anything is selected. Derived handlers can override this to
		// change what a click on empty space does.
		if (TreeViewHost.HasSelection)
		{
			TreeViewHost.DeselectRows(true, true, -1);
		}
	}

	protected virtual void SelectOnMouse(MouseActionArgs args)
	{
		// Selects on press unless the node is already selected and a drag may start. In that case
		// the selection is left intact for dragging, and HandleMouseSelect selects the node on
		// release instead.
		if (!args.Node.IsSelected || !TreeViewHost.CanStartDrag())
		{
			HandleNodeMouseDown(args);
		}
	}

	protected virtual void HandleMouseSelect(MouseActionArgs args)
	{
		HandleNodeMouseDown(args);
	}

	internal override void HandleFocusLost(bool hasCapture)
	{
		if (!hasCapture)
		{
			// When focus leaves without mouse capture, the control that took the press is told it
			// lost capture. The record is then cleared, so a later mouse up does not notify that
			// control.
			NodeControl nodeControl = TreeViewHost.Values.FindOrDefault<NodeControl>(StateKey.MouseDownNodeControl);
			if (nodeControl != null)
			{
				nodeControl.MouseCaptureLost();
				TreeViewHost.Values[StateKey.MouseDownNodeControl] = null;
			}
		}
	}
}
