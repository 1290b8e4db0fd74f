/*
 * Exercises the tree's navigation behaviour with xUnit facts: node paths, row numbering and
 * layout, expansion, selection, keyboard focus, hit testing, and the option-driven rules for
 * selection and expansion. Most facts build the same small two-column tree with CreateTree. They
 * then drive it through TestTree's simulated clicks, pointer moves and key presses, and check
 * rows, bounds, raised events and the pixels of a snapshot. A click cannot carry modifier keys, so
 * HoldKeys writes them into the keyboard state table beforehand, and each fact that does so
 * releases them in a finally block. Application.DoEvents is pumped wherever a check depends on
 * deferred layout, scroll-bar updates or repainting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	public class NavigationTests
	{
		// Parent (Child1, Child2), Second, in two columns; the parent is collapsed.
		static TestTree CreateTree(out Node parent)
		{
			var tree = new TestTree();
			tree.Columns.Add(new TreeColumn("Name", 200));
			tree.Columns.Add(new TreeColumn("Other", 100));
			// Only column 0 gets a text control, so column 1 stays empty unless a fact adds one,
			// as the hit-testing fact does with a check box.
			tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
			parent = new Node("Parent");
			parent.Nodes.Add(new Node("Child1"));
			parent.Nodes.Add(new Node("Child2"));
			tree.Nodes.Add(parent);
			tree.Nodes.Add(new Node("Second"));
			return tree;
		}

		// The point in the middle of the node's row, x pixels from the left of the tree.
		static Point RowPoint(TestTree tree, Node node, int x)
		{
			// The vertical midpoint keeps the point inside the row whatever its height; a row at Y
			// 16 with Height 16 gives a point at Y 24.
			Rectangle bounds = tree.GetNodeBounds(node);
			return new Point(x, bounds.Y + bounds.Height / 2);
		}

		// The tree reads the modifier keys from the system, as a user's keyboard sets them: hold the keys
		// before the input reaches the tree.
		static void HoldKeys(Keys modifiers)
		{
			// Mono keeps the state of the keyboard in XplatUIX11.Keyboard.key_state_table (bit 0x80: key down).
			Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
			// Both fields are non-public, so reflection is used: the static Keyboard field holds
			// the keyboard object, and its instance field holds the state table.
			object keyboard = xplat.GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			var keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
			// The table is indexed by the key code, and only the generic Shift and Control entries
			// are written; passing Keys.None clears both, which is how callers release the keys.
			keys[(int)Keys.ShiftKey] = (byte)((modifiers & Keys.Shift) != 0 ? 0x80 : 0);
			keys[(int)Keys.ControlKey] = (byte)((modifiers & Keys.Control) != 0 ? 0x80 : 0);
		}

		static string Names(IEnumerable<Node> nodes)
		{
			// Joins the texts in the order the collection yields them, so the assertions also fix
			// the order of SelectedNodes, which here follows the rows rather than the click order.
			return string.Join(",", nodes.Select(n => n.Text));
		}

		[Fact]
		public void NodePathJoinsTheNodesWithThePathSeparator()
		{
			Node parent;
			using (var tree = CreateTree(out parent))
			{
				// The default separator is a backslash; after PathSeparator changes on the tree,
				// the same node's path prints with the new separator.
				Assert.Equal("Parent\\Child2", parent.Nodes[1].Path.ToString());
				tree.PathSeparator = "/";
				Assert.Equal("Parent/Child2", parent.Nodes[1].Path.ToString());
			}
		}

		[Fact]
		public void NestedNodesShowIndentedUnderTheirParentAndTheViewFollowsChanges()
		{
			Node parent;
			using (var tree = CreateTree(out parent))
			{
				Node child1 = parent.Nodes[0], child2 = parent.Nodes[1], second = tree.Nodes[1];
				parent.Expanded = true;
				// Rows number the visible nodes from 0 in display order, so expanding Parent moves
				// Second from row 1 to row 3.
				Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { parent.Row, child1.Row, child2.Row, second.Row });

				Rectangle parentBounds = tree.GetNodeBounds(parent), childBounds = tree.GetNodeBounds(child1);
				Assert.True(childBounds.X > parentBounds.X, "child not indented: " + childBounds + " under " + parentBounds);
				Assert.Equal(parentBounds.Bottom, childBounds.Y);
				// Twelve pixels left of the node bounds falls on the expand glyph, which the hit
				// test reports as a NodePlusMinus even though CreateTree added no such control.
				Assert.IsType<NodePlusMinus>(tree.GetNodeControlAt(parent, RowPoint(tree, parent, parentBounds.X - 12)).Control);
				using (Bitmap bitmap = tree.Snapshot())
				{
					// The indent strip between the parent's and the child's left edges must have
					// no dark pixels, while the first 60 pixels of the child's cell must hold its
					// drawn text.
					var indent = new Rectangle(parentBounds.X, childBounds.Y, childBounds.X - parentBounds.X, childBounds.Height);
					Assert.Equal(0, Pixels.CountDark(bitmap, indent));
					Assert.True(Pixels.CountDark(bitmap, new Rectangle(childBounds.X, childBounds.Y, 60, childBounds.Height)) > 10);
				}

				parent.Nodes.Remove(child1);
				// A removed node drops to row -1, and the rows after it close up.
				Assert.Equal(-1, child1.Row);
				Assert.Equal(new[] { 1, 2 }, new[] { child2.Row, second.Row });
				// Setting Parent moves Second under Parent as its last child, so the rows stay 1
				// and 2 but Second is now indented.
				second.Parent = parent;
				Assert.Equal(new[] { 1, 2 }, new[] { child2.Row, second.Row });
				Assert.True(tree.GetNodeBounds(second).X > parentBounds.X);

				Assert.False(tree.VertScrollBar.Visible);
				Assert.False(tree.HorzScrollBar.Visible);
				// Thirty added roots make 33 rows, enough for a vertical bar, and widening column
				// 1 to 400 makes the columns 600 pixels wide; DoEvents lets any deferred layout
				// run before the bars are checked.
				for (int i = 0; i < 30; i++) tree.Nodes.Add(new Node("Node" + i));
				tree.Columns[1].Width = 400;
				Application.DoEvents();
				Assert.True(tree.VertScrollBar.Visible, "no vertical scroll bar for 33 rows");
				Assert.True(tree.HorzScrollBar.Visible, "no horizontal scroll bar for 600 pixels of columns");
				while (tree.Nodes.Count > 1) tree.Nodes.RemoveAt(tree.Nodes.Count - 1);
				// With the extra roots removed and column 1 back at 100, both bars must hide again
				// once messages are pumped.
				tree.Columns[1].Width = 100;
				Application.DoEvents();
				Assert.False(tree.VertScrollBar.Visible);
				Assert.False(tree.HorzScrollBar.Visible);
			}
		}

		[Fact]
		public void NodesExpandAndCollapseByCodeGlyphClickAndDoubleClickAndRaiseTheirEvents()
		{
			Node parent;
			using (var tree = CreateTree(out parent))
			{
				var events = new List<string>();
				// NodeExpanding logs the requested state, and NodeExpanded logs the state the node
				// ends up in.
				tree.NodeExpanding += (t, e) => events.Add("expanding " + e.Node.Text + " " + e.NewExpandedState);
				tree.NodeExpanded += (t, node) => events.Add("expanded " + node.Text + " " + node.Expanded);
				Node child = parent.Nodes[0];

				parent.Expanded = true;
				// Setting Expanded in code raises both events in this order, just as a click does.
				Assert.Equal(new[] { "expanding Parent True", "expanded Parent True" }, events);
				Assert.Equal(1, child.Row);
				tree.CollapseAll();
				Assert.False(parent.Expanded);
				Assert.Equal(-1, child.Row);
				tree.ExpandAll();
				Assert.True(parent.Expanded);

				Point glyph = RowPoint(tree, parent, tree.GetNodeBounds(parent).X - 12);
				events.Clear();
				tree.ClickAt(glyph);
				Assert.False(parent.Expanded);
				Assert.Equal(new[] { "expanding Parent False", "expanded Parent False" }, events);
				Application.DoEvents();
				// Paints is reset after pending messages are pumped, so only a repaint caused by
				// the second glyph click counts; the loop pumps for up to two seconds until one
				// arrives.
				tree.Paints = 0;
				tree.ClickAt(glyph);
				Assert.True(parent.Expanded);
				for (var wait = DateTime.Now.AddSeconds(2); tree.Paints == 0 && DateTime.Now < wait; ) Application.DoEvents();
				Assert.True(tree.Paints > 0, "the shown tree did not repaint itself after the expansion");

				Point text = RowPoint(tree, parent, tree.GetNodeBounds(parent).X + 10);
				// With these options, a single click on the text leaves the expansion alone, and
				// each double click toggles it.
				tree.ClickAt(text);
				Assert.True(parent.Expanded);
				tree.DoubleClickAt(text);
				Assert.False(parent.Expanded);
				tree.DoubleClickAt(text);
				Assert.True(parent.Expanded);

				// With both modes set to OnClick, a single click on the text toggles the node.
				tree.Options.Node.AutoCollapseMode = eNodeExpansionMode.OnClick;
				tree.Options.Node.AutoExpandMode = eNodeExpansionMode.OnClick;
				tree.ClickAt(text);
				Assert.False(parent.Expanded);
				tree.ClickAt(text);
				Assert.True(parent.Expanded);

				parent.Expanded = false;
				// With OnMouseHover and a 10 ms delay, resting the pointer on the collapsed node
				// expands it; the loop waits up to two seconds for that.
				tree.Options.Node.AutoExpandMode = eNodeExpansionMode.OnMouseHover;
				tree.Options.Node.AutoExpandDelay = 10;
				tree.MoveTo(text);
				for (var wait = DateTime.Now.AddSeconds(2); !parent.Expanded && DateTime.Now < wait; ) Application.DoEvents();
				Assert.True(parent.Expanded, "not expanded by hovering");

				parent.Expanded = false;
				events.Clear();
				// This handler runs after the logging handler, so the request is still logged, but
				// cancelling keeps the node collapsed and no NodeExpanded entry follows.
				tree.NodeExpanding += (t, e) => e.Cancel = true;
				parent.Expanded = true;
				Assert.False(parent.Expanded);
				Assert.Equal(-1, child.Row);
				Assert.Equal(new[] { "expanding Parent True" }, events);
			}
		}

		[Fact]
		public void ClicksSelectAndFocusNodesWithTheModifierKeysAndTheSelectionModeAndRaiseTheEvents()
		{
			Node parent;
			using (var tree = CreateTree(out parent))
			{
				parent.Expanded = true;
				Node child1 = parent.Nodes[0], child2 = parent.Nodes[1], second = tree.Nodes[1];
				var events = new List<string>();
				tree.SelectionChanged += (t, e) => events.Add("changed " + e.ByMouse + " " + Names(t.SelectedNodes));
				tree.FocusedNodeChanged += t => events.Add("focused " + t.FocusedNode?.Text);
				tree.HotNodeChanged += (t, e) => events.Add("hot " + e.OldHotNode?.Text + ">" + e.NewHotNode?.Text);

				// Hot tracking follows the pointer; the first event has no old node, so it logs as
				// "hot >Child1".
				tree.MoveTo(RowPoint(tree, child1, 60));
				Assert.Same(child1, tree.HotNode);
				tree.MoveTo(RowPoint(tree, child2, 60));
				Assert.Equal(new[] { "hot >Child1", "hot Child1>Child2" }, events);

				events.Clear();
				tree.ClickAt(RowPoint(tree, child1, 60));
				Assert.Same(child1, tree.FocusedNode);
				Assert.Same(child1, tree.SelectedNode);
				// Contains is used because the order of the focus and selection events is not
				// checked.
				Assert.Contains("focused Child1", events);
				Assert.Contains("changed True Child1", events);

				try
				{
					// In the default mode a Ctrl-click still replaces the selection; only after
					// switching to Multi does Ctrl add a node or toggle it off.
					HoldKeys(Keys.Control);
					tree.ClickAt(RowPoint(tree, second, 60));
					Assert.Equal("Second", Names(tree.SelectedNodes));
					tree.Options.Selection.SelectionMode = eNodeSelectionMode.Multi;
					tree.ClickAt(RowPoint(tree, child1, 60));
					Assert.Equal("Child1,Second", Names(tree.SelectedNodes));
					tree.ClickAt(RowPoint(tree, second, 60));
					Assert.Equal("Child1", Names(tree.SelectedNodes));
					HoldKeys(Keys.None);
					// A plain click makes Parent the only selection, and the Shift-click on Child2
					// then extends it over the rows in between and moves the focus to Child2.
					tree.ClickAt(RowPoint(tree, parent, 60));
					HoldKeys(Keys.Shift);
					tree.ClickAt(RowPoint(tree, child2, 60));
				}
				finally
				{
					// Runs even when an assertion fails, because the key table is static state
					// shared by every tree and a held key would carry into later facts.
					HoldKeys(Keys.None);
				}
				Assert.Equal("Parent,Child1,Child2", Names(tree.SelectedNodes));
				Assert.Same(child2, tree.FocusedNode);

				// Clearing the selection also clears the focus, and assigning SelectedNode
				// replaces a whole multi-selection and focuses that node.
				tree.ClearSelection();
				Assert.Empty(tree.SelectedNodes);
				Assert.Null(tree.FocusedNode);
				tree.SelectAll();
				Assert.Equal("Parent,Child1,Child2,Second", Names(tree.SelectedNodes));
				tree.SelectedNode = null;
				Assert.Empty(tree.SelectedNodes);
				tree.SelectAll();
				tree.SelectedNode = second;
				Assert.Equal("Second", Names(tree.SelectedNodes));
				Assert.Same(second, tree.FocusedNode);

				tree.ClearSelection();
				// With ValidateNodeSelection on, SelectionChanging is asked per node, and
				// cancelling for Second stops the click from selecting it; the log is deduplicated
				// and sorted so the check does not depend on how often or in which order the event
				// fires.
				tree.Options.Selection.ValidateNodeSelection = true;
				var asked = new List<string>();
				tree.SelectionChanging += (t, e) => { asked.Add(e.Node.Text + " " + e.IsNodeSelecting + " " + e.ByMouse); e.Cancel = e.Node == second; };
				tree.ClickAt(RowPoint(tree, second, 60));
				Assert.Empty(tree.SelectedNodes);
				tree.ClickAt(RowPoint(tree, child2, 60));
				Assert.Equal("Child2", Names(tree.SelectedNodes));
				Assert.Equal(new[] { "Child2 True True", "Second True True" }, asked.Distinct().OrderBy(a => a));
			}
		}

		[Fact]
		public void KeysMoveTheFocusExpandAndCollapseAndTheViewScrollsToTheFocusedNode()
		{
			using (var tree = new TestTree())
			{
				tree.NodeControls.Add(new NodeTextBox { DataFieldName = "Text" });
				// Forty roots overflow the view, so paging and scrolling have room to move; only
				// N0 gets a child.
				for (int i = 0; i < 40; i++) tree.Nodes.Add(new Node("N" + i));
				Node first = tree.Nodes[0], last = tree.Nodes[39];
				first.Nodes.Add(new Node("C0"));
				Func<string> focused = () => tree.FocusedNode?.Text;

				// With nothing focused, the first Down focuses row 0.
				tree.Press(Keys.Down);
				Assert.Equal("N0", focused());
				tree.Press(Keys.Down);
				Assert.Equal("N1", focused());
				tree.Press(Keys.Up);
				Assert.Equal("N0", focused());
				// Right on a collapsed node expands it, and Right again moves to its first child;
				// Left on a child returns to the parent, and Left again collapses it.
				tree.Press(Keys.Right);
				Assert.True(first.Expanded);
				tree.Press(Keys.Right);
				Assert.Equal("C0", focused());
				tree.Press(Keys.Left);
				Assert.Equal("N0", focused());
				tree.Press(Keys.Left);
				Assert.False(first.Expanded);

				tree.Press(Keys.PageDown);
				// PageDown from row 0 moves the focus down by PageScrollRowCount rows, and PageUp
				// from row 39 moves it back up by the same count.
				Assert.Equal(tree.PageScrollRowCount, tree.FocusedNode.Row);
				tree.Press(Keys.End);
				Assert.Same(last, tree.FocusedNode);
				Assert.Same(last, tree.SelectedNode);
				Assert.True(tree.VertScrollBar.Value > 0);
				// After End, the last node must lie wholly inside the display rectangle.
				Assert.True(tree.NodeDisplayRectangle.Contains(tree.GetNodeBounds(last)), "last node not scrolled into view");
				tree.Press(Keys.PageUp);
				Assert.Equal(39 - tree.PageScrollRowCount, tree.FocusedNode.Row);
				tree.Press(Keys.Home);
				Assert.Same(first, tree.FocusedNode);
				Assert.Equal(0, tree.VertScrollBar.Value);

				tree.Nodes[30].EnsureVisible();
				Assert.True(tree.NodeDisplayRectangle.Contains(tree.GetNodeBounds(tree.Nodes[30])), "EnsureVisible did not scroll");
			}
		}

		[Fact]
		public void HitTestingFindsTheNodeAndTheCellUnderAPoint()
		{
			Node parent;
			using (var tree = CreateTree(out parent))
			{
				// A check box in column 1 adds a second cell; because column 0 is 200 wide, its
				// content must start between 200 and 300.
				var check = new NodeCheckBox { ColumnId = 1 };
				tree.NodeControls.Add(check);
				parent.Expanded = true;
				Node child = parent.Nodes[1];
				Rectangle bounds = tree.GetNodeBounds(child);
				Point text = RowPoint(tree, child, bounds.X + 5);

				// The form with true counts only the node's own content, so a point 5 pixels left
				// of the bounds, in the indent, finds the node only in the plain form.
				Assert.Same(child, tree.GetNodeAt(text));
				Assert.Same(child, tree.GetNodeAt(text, true));
				Assert.Same(child, tree.GetNodeAt(new Point(bounds.X - 5, text.Y)));
				Assert.Null(tree.GetNodeAt(new Point(bounds.X - 5, text.Y), true));
				// Five pixels below the last row there is no node.
				Assert.Null(tree.GetNodeAt(new Point(text.X, tree.GetNodeBounds(tree.Nodes[1]).Bottom + 5)));
				Assert.True(bounds.Contains(text));
				Assert.Equal(tree.GetNodeBounds(parent.Nodes[0]).Bottom, bounds.Y);

				NodeControlData cell = tree.GetNodeControlAt(child, text);
				Assert.IsType<NodeTextBox>(cell.Control);
				Assert.True(cell.ContentBounds.Contains(text));
				// A point at x 210 lies in column 1; its ContentBounds is then used to probe 2
				// pixels inside the check box.
				Rectangle checkBounds = tree.GetNodeControlAt(child, RowPoint(tree, child, 210)).ContentBounds;
				Assert.Same(check, tree.GetNodeControlAt(child, new Point(checkBounds.X + 2, text.Y)).Control);
				Assert.InRange(checkBounds.X, 200, 300);

				tree.Columns[1].Width = 500;
				Application.DoEvents();
				// After a 100-pixel horizontal scroll, the same control is found 100 pixels
				// further left, so hit testing takes the scroll offset into account.
				tree.HorzScrollBar.Value = 100;
				Application.DoEvents();
				Assert.Same(check, tree.GetNodeControlAt(child, new Point(checkBounds.X + 2 - 100, text.Y)).Control);
			}
		}


		[Fact]
		public void SelectionRulesKeepTheSelectionWithinTheModeAndSkipNodesThatCannotBeSelected()
		{
			Node parent;
			using (var tree = CreateTree(out parent))
			{
				parent.Expanded = true;
				Node child1 = parent.Nodes[0], child2 = parent.Nodes[1], second = tree.Nodes[1];
				// In MultiSameLevel mode, Ctrl-clicks add Child2 beside its sibling Child1, while
				// Second, a root, does not end up in the selection.
				tree.Options.Selection.SelectionMode = eNodeSelectionMode.MultiSameLevel;
				tree.ClickAt(RowPoint(tree, child1, 60));
				try
				{
					HoldKeys(Keys.Control);
					tree.ClickAt(RowPoint(tree, second, 60));
					tree.ClickAt(RowPoint(tree, child2, 60));
				}
				finally
				{
					HoldKeys(Keys.None);
				}
				Assert.Equal("Child1,Child2", Names(tree.SelectedNodes));

				tree.SelectedNode = child1;
				// Down from Child1 skips the unselectable Child2 and lands on Second.
				child2.Selectable = false;
				tree.Press(Keys.Down);
				Assert.Same(second, tree.FocusedNode);

				// With AllowEmptySelection off, ClearSelection keeps the selected node, while
				// ClearSelection(true) empties the selection anyway.
				tree.Options.Selection.AllowEmptySelection = false;
				tree.ClearSelection();
				Assert.Equal("Second", Names(tree.SelectedNodes));
				tree.ClearSelection(true);
				Assert.Empty(tree.SelectedNodes);
			}
		}

		[Fact]
		public void ExpansionRulesHoldNodesThatMayNotCollapseAndCollapseOtherBranchesOnSingleExpand()
		{
			Node parent;
			using (var tree = CreateTree(out parent))
			{
				Node other = tree.Nodes[1];
				other.Nodes.Add(new Node("Other child"));
				parent.Expanded = true;
				// AllowCollapse false holds Parent open against both a glyph click and
				// CollapseAll.
				parent.AllowCollapse = false;
				tree.ClickAt(RowPoint(tree, parent, tree.GetNodeBounds(parent).X - 12));
				Assert.True(parent.Expanded);
				tree.CollapseAll();
				Assert.True(parent.Expanded);

				parent.AllowCollapse = true;
				// With SingleExpand on, once Other is expanded and its child selected, the other
				// expanded branch, Parent, is collapsed.
				tree.Options.Node.SingleExpand = true;
				other.Expanded = true;
				tree.SelectedNode = other.Nodes[0];
				Assert.False(parent.Expanded);
				Assert.True(other.Expanded);

				// Turning AlwaysExpanded on re-expands Parent at once, and a later attempt to
				// collapse it is refused.
				tree.Options.Node.AlwaysExpanded = true;
				Assert.True(parent.Expanded);
				parent.Expanded = false;
				Assert.True(parent.Expanded);
			}
		}
	}
}
