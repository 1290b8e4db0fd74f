/*
 * Tracks tree nodes that own control containers using two parallel lists, _nodes and _checks,
 * which share indexes. ClearAttachedFlags unmarks every node, and TrackNode then marks a node or
 * adds it. HideUnattachedContainers hides every container of an unmarked node and drops that node.
 * For a marked node it hides only the containers whose rendered flag is still false. Before hiding
 * a control that holds focus, or has a focused descendant, it moves focus to the node's tree view.
 */
using System.Collections.Generic;
using QuataVik.FlexibleTreeView.Controls.ControlContainer;
using QuataVik.FlexibleTreeView.Nodes;

internal sealed class ControlContainerTracker
{
	private readonly List<Node> _nodes = new List<Node>();
	/// <summary>
	/// Mark for the _nodes entry at the same index; both lists are always added to and removed from
	/// together.
	/// </summary>
	private readonly List<bool> _checks = new List<bool>();

	internal void ClearAttachedFlags()
	{
		int count = _nodes.Count;
		if (count > 0) {
			for (int i = 0; i < count; i++) {
				_checks[i] = false;
			}
		}
	}

	internal void HideUnattachedContainers()
	{
		int count = _nodes.Count;
		for (int index = 0; index < count; index++)
		{
			Node node = _nodes[index];
			bool attached = node.IsAttached;
			ContainerCollection containerSettings = node.ControlContainers;

			// Not re-marked since the last ClearAttachedFlags, so every container is hidden and
			// the node stops being tracked.
			if (!_checks[index]) { // UnCheck
				for (int i = 0; i < containerSettings.Count; i++)
				{
					ControlContainer val = containerSettings[i];
					if (attached && val.Control != null) {
						if (val.Control.Focused || IsChildControlFocused(val.Control.Controls))
							node.Treeview.Focus();
					}
					val.Visible = false;
				}

				// remove from list
				_nodes.RemoveAt(index);
				_checks.RemoveAt(index);
				// Step back so the node shifted into this slot is visited next; with checks
				// [false, true], removing index 0 moves the second node to 0 and index returns to
				// 0.
				index--;
				count--;
			}
			else { // Checked
				for (int i = 0; i < containerSettings.Count; i++)
				{
					ControlContainer val = containerSettings[i];
					// Marked node: only containers still unrendered after ResetContainerState are
					// hidden.
					if (!val.rendered) {
						if (attached && val.Control != null) {
							if (val.Control.Focused || IsChildControlFocused(val.Control.Controls))
								node.Treeview.Focus();
						}
						val.Visible = false;
					}
				}
			}
		}
	}

	private static bool IsChildControlFocused(System.Windows.Forms.Control.ControlCollection controls)
	{
		// Depth-first over every descendant; an empty collection returns false.
		for (int i = controls.Count - 1; i >= 0; i--) {
			System.Windows.Forms.Control control = controls[i];
			if (control.Focused)
				return true;

			if (control.Controls.Count > 0 && IsChildControlFocused(control.Controls))
				return true;
		}
		return false;
	}

	internal void ResetContainerState(Node node)
	{
		ContainerCollection val = node.ControlContainers;
		if (val != null) {
			int i = 0;
			while (i < val.Count) {
				val[i].rendered = false;
				i++;
			}
		}
	}

	internal void TrackNode(Node node)
	{
		// IndexOf keeps one entry per node, so tracking twice only re-marks it.
		int index = _nodes.IndexOf(node);
		if (index == -1) {
			_nodes.Add(node);
			_checks.Add(true);
		}
		else {
			_checks[index] = true; // change value to checked
		}
	}

	internal void UntrackNode(Node node)
	{
		int index = _nodes.IndexOf(node);
		// Absent nodes are ignored; a removed node's containers are not hidden here.
		if (index != -1) {
			_nodes.RemoveAt(index);
			_checks.RemoveAt(index);
		}
	}
}
