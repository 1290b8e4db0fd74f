using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Nodes;

/// <summary>
///   The behaviour while the Control key is held: a click adds the node to the selection or takes it out of it,
///   a click on empty space keeps the selection.
/// </summary>
internal sealed class KeyboardHandler : TreeNodeSelectionHandler
{
	public KeyboardHandler(FlexibleTreeView treeview)
		: base(treeview)
	{
	}

	protected override void SelectOnMouse(MouseActionArgs args)
	{
		// Toggling needs a multi mode. Single mode keeps the ordinary click behaviour.
		if (TreeViewHost.Options.Selection.SelectionMode == eNodeSelectionMode.Single)
		{
			base.SelectOnMouse(args);
		}
		else if (CanSelectNode(args.Node))
		{
			if (args.Node.IsSelected)
			{
				args.Node.Deselect();
			}
			else
			{
				TreeViewHost.TrySelectNode(args.Node, true, true, true);
			}
			// The clicked node becomes the anchor even when this click deselected it.
			SetAnchorNode(args.Node);
		}
	}

	/// <summary>
	/// Outside Single mode the base handling is skipped, so selection comes only from
	/// SelectOnMouse.
	/// </summary>
	protected override void HandleMouseSelect(MouseActionArgs args)
	{
		if (TreeViewHost.Options.Selection.SelectionMode == eNodeSelectionMode.Single)
		{
			base.HandleMouseSelect(args);
		}
	}

	protected override void HandleClickSelection(MouseActionArgs args)
	{
	}
}
