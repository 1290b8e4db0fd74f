/*
 * Checks how the tree sorts and filters its nodes. Factory helpers build small trees: one with
 * text, number and date columns whose value orders differ from their text orders, one without
 * columns, and one whose visibility filter hides the texts in a caller's list. Each test then
 * changes column sort orders or calls ReSort, Sort, UndoSort and FreezeSortResult, sets the group
 * and compare-audit events or the filter mode, and reads each level back as a comma-joined list of
 * texts. The filter lambda captures the caller's list, so changing that list and calling
 * InvalidateNodesVisibility changes which nodes are hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	// A node with a number and a date for the NodeNumeric and NodeDateTime below.
	public class ItemNode : Node
	{
		public ItemNode(string text, decimal amount, DateTime when) : base(text)
		{
			Amount = amount;
			When = when;
		}

		public decimal Amount { get; set; }

		public DateTime When { get; set; }
	}

	public class SortFilterTests
	{
		// Three columns (text, number, date); the numbers and dates sort in another order than their texts would.
		private static TestTree CreateColumnTree(out TreeColumn text, out TreeColumn number, out TreeColumn date)
		{
			var tree = new TestTree();
			text = new TreeColumn("Name", 120);
			number = new TreeColumn("Amount", 80);
			date = new TreeColumn("When", 100);
			tree.Columns.Add(text);
			tree.Columns.Add(number);
			tree.Columns.Add(date);
			tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
			tree.NodeControls.Add(new NodeNumeric { ColumnId = 1, DataFieldName = "Amount" });
			tree.NodeControls.Add(new NodeDateTime { ColumnId = 2, DataFieldName = "When" });
			// By text the nodes sort a,b,c. By amount, 9 < 10 < 100 gives b,a,c. By date, c
			// (2019), b (2020) and a (2021) gives c,b,a ascending.
			tree.Nodes.Add(new ItemNode("b", 9, new DateTime(2020, 1, 5)));
			tree.Nodes.Add(new ItemNode("c", 100, new DateTime(2019, 12, 1)));
			tree.Nodes.Add(new ItemNode("a", 10, new DateTime(2021, 3, 2)));
			return tree;
		}

		// No columns: one NodeTextBox; top level p, o, k and p's children b, c, a.
		private static TestTree CreateControlTree(out Node parent)
		{
			var tree = new TestTree();
			tree.NodeControls.Add(new NodeTextBox { DataFieldName = "Text" });
			parent = new Node("p");
			foreach (var text in new[] { "b", "c", "a" }) parent.Nodes.Add(new Node(text));
			tree.Nodes.Add(parent);
			tree.Nodes.Add(new Node("o"));
			tree.Nodes.Add(new Node("k"));
			return tree;
		}

		/// <summary>
		/// Reads one level in its current order; the filter tests show that hidden nodes are left
		/// out and listed in Filtered instead.
		/// </summary>
		private static string Order(Node.NodeCollection nodes)
		{
			return string.Join(",", nodes.Select(n => n.Text));
		}

		private static eCompareResult ReverseText(Node node1, Node node2, SortContext context)
		{
			// Compares node2 with node1, so the result is the reverse of ordinal text order.
			// Math.Sign reduces it to -1, 0 or 1 before the cast.
			return (eCompareResult)Math.Sign(string.CompareOrdinal(node2.Text, node1.Text));
		}

		[Fact]
		public void SortingAColumnComparesTextNumbersAndDatesAsSuchAndUndoSortRestoresTheOrder()
		{
			using (var tree = CreateColumnTree(out var text, out var number, out var date))
			{
				int sortEvents = 0;
				tree.ColumnSortOrderChanged += (t, e) => sortEvents++;

				// x = 40 at half the header height lies in the 120-pixel Name header; one click
				// sorts that column ascending.
				tree.ClickAt(new Point(40, tree.ColumnHeaderHeight / 2));
				Assert.Equal(SortOrder.Ascending, text.SortOrder);
				Assert.Equal("a,b,c", Order(tree.Nodes));
				text.SortOrder = SortOrder.Descending;
				Assert.Equal("c,b,a", Order(tree.Nodes));
				text.SortOrder = SortOrder.None;

				number.SortOrder = SortOrder.Ascending;
				Assert.Equal("b,a,c", Order(tree.Nodes));
				number.SortOrder = SortOrder.None;

				date.SortOrder = SortOrder.Ascending;
				date.SortOrder = SortOrder.Descending;
				// Dates sorted descending give a (2021), b (2020), c (2019).
				Assert.Equal("a,b,c", Order(tree.Nodes));

				// UndoSort puts back the order before sorting and the column's previous sort order, without sorting again.
				int before = sortEvents;
				tree.UndoSort();
				// The order goes back to the insertion order b,c,a, even though several sorts
				// happened since.
				Assert.Equal("b,c,a", Order(tree.Nodes));
				Assert.Equal(SortOrder.Ascending, date.SortOrder);
				Assert.Equal(before, sortEvents);
			}
		}

		[Fact]
		public void WithoutColumnsTheNodeControlsSortEveryLevel()
		{
			using (var tree = CreateControlTree(out var parent))
			{
				// With no columns, ReSort orders both the top level and p's children.
				tree.ReSort();
				Assert.Equal("k,o,p", Order(tree.Nodes));
				Assert.Equal("a,b,c", Order(parent.Nodes));

				// Sorting p touches only p's children; the top level stays k,o,p.
				parent.Sort(SortOrder.Descending);
				Assert.Equal("c,b,a", Order(parent.Nodes));
				Assert.Equal("k,o,p", Order(tree.Nodes));
			}
		}

		[Fact]
		public void ACallersComparerOrCompareEventDecidesTheOrder()
		{
			using (var tree = CreateControlTree(out var parent))
			{
				// Ascending with the reversed comparer gives c,b,a.
				parent.Sort(SortOrder.Ascending, ReverseText);
				Assert.Equal("c,b,a", Order(parent.Nodes));

				// ReSort uses the default comparer on every level, so the top level becomes p,o,k.
				tree.DefaultNodeComparer = ReverseText;
				tree.ReSort();
				Assert.Equal("p,o,k", Order(tree.Nodes));
				tree.DefaultNodeComparer = null;

				// The compare event is raised only with Options.Sorting.NodePostCompareAudit; it may turn each result over.
				int calls = 0;
				// The handler turns every result over, so an ascending sort comes out reversed
				// once the option is on.
				tree.NodePostCompareAudit += (t, e) => { calls++; e.CompareResult = (eCompareResult)(-(int)e.CompareResult); };
				tree.ReSort();
				Assert.Equal(0, calls);
				Assert.Equal("k,o,p", Order(tree.Nodes));
				tree.Options.Sorting.NodePostCompareAudit = true;
				tree.ReSort();
				Assert.True(calls > 0);
				Assert.Equal("p,o,k", Order(tree.Nodes));
				// The turned results reverse every level: k,o,p becomes p,o,k and a,b,c becomes
				// c,b,a.
				Assert.Equal("c,b,a", Order(parent.Nodes));
			}

			// Columns, none of them sorted: the caller's comparer sorts all the same.
			using (var tree = CreateColumnTree(out var text, out var number, out var date))
			{
				// With no column sorted, sorting the root with the given comparer still gives
				// c,b,a.
				tree.Root.Sort(SortOrder.Ascending, ReverseText);
				Assert.Equal("c,b,a", Order(tree.Nodes));
			}
		}

		[Fact]
		public void FreezeSortResultMakesTheSortedOrderTheOneUndoSortRestores()
		{
			using (var tree = CreateControlTree(out var parent))
			{
				tree.ReSort();
				// After freezing, UndoSort returns to the sorted k,o,p and a,b,c rather than the
				// insertion orders p,o,k and b,c,a.
				tree.FreezeSortResult();
				parent.Sort(SortOrder.Descending);
				tree.UndoSort();
				Assert.Equal("k,o,p", Order(tree.Nodes));
				Assert.Equal("a,b,c", Order(parent.Nodes));
			}
		}

		[Fact]
		public void GroupNodesStayOnTopInBothSortOrders()
		{
			using (var tree = new TestTree())
			{
				var column = new TreeColumn("Name", 200);
				tree.Columns.Add(column);
				tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
				var group = new Node("m");
				group.Nodes.Add(new Node("y"));
				group.Nodes.Add(new Node("x"));
				tree.Nodes.Add(new Node("b"));
				tree.Nodes.Add(group);
				tree.Nodes.Add(new Node("z"));
				int calls = 0;
				// Only m has children, so it is the only group.
				tree.IsGroupNodes += (t, e) =>
				{
					calls++;
					e.IsNode1Group = e.Node1.HasChildren;
					e.IsNode2Group = e.Node2.HasChildren;
				};

				// The event is asked only with Options.Sorting.GroupsAlwaysOnTop.
				column.SortOrder = SortOrder.Ascending;
				Assert.Equal(0, calls);
				Assert.Equal("b,m,z", Order(tree.Nodes));
				column.SortOrder = SortOrder.None;

				tree.Options.Sorting.GroupsAlwaysOnTop = true;
				column.SortOrder = SortOrder.Ascending;
				Assert.True(calls > 0);
				// Ascending m,b,z: the group comes first, then the rest in text order.
				Assert.Equal("m,b,z", Order(tree.Nodes));
				Assert.Equal("x,y", Order(group.Nodes));
				column.SortOrder = SortOrder.Descending;
				// Descending puts the group first too, and the rest follow as z,b; the group's own
				// children still follow the sort order.
				Assert.Equal("m,z,b", Order(tree.Nodes));
				Assert.Equal("y,x", Order(group.Nodes));
			}
		}

		// b, g (expanded: y, x), a with the filter set to hide the texts in the list.
		private static TestTree CreateFilterTree(List<string> hidden, out Node group)
		{
			var tree = new TestTree();
			tree.Columns.Add(new TreeColumn("Name", 200));
			tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
			group = new Node("g");
			group.Nodes.Add(new Node("y"));
			group.Nodes.Add(new Node("x"));
			tree.Nodes.Add(new Node("b"));
			tree.Nodes.Add(group);
			tree.Nodes.Add(new Node("a"));
			group.Expanded = true;
			// The lambda reads the list each time it is asked, which is what lets the tests change
			// the hidden texts later.
			tree.NodeVisibilityFilter = n => !hidden.Contains(n.Text);
			return tree;
		}

		[Fact]
		public void TheVisibilityFilterHidesTheNodesItRejectsWhenFilteringIsEnabled()
		{
			var hidden = new List<string> { "a", "x" };
			using (var tree = CreateFilterTree(hidden, out var group))
			{
				var events = new List<string>();
				tree.NodeRemoved += (t, n) => events.Add("removed " + n.Text);
				tree.NodeInserted += (t, n) => events.Add("inserted " + n.Text);

				// FilterMode starts Disabled: the filter hides nothing.
				Assert.Equal("b,g,a", Order(tree.Nodes));
				Assert.Equal("y,x", Order(group.Nodes));

				// Enabled: a rejected child goes, its parent stays; Filtered lists the hidden nodes of each level.
				tree.Options.Node.FilterMode = eNodeFilterMode.Enabled;
				Assert.Equal("b,g", Order(tree.Nodes));
				Assert.Equal("y", Order(group.Nodes));
				// Filtered holds the hidden nodes of one level only: a at the top level and x
				// under g.
				Assert.Equal(new[] { "a" }, tree.Nodes.Filtered.Select(n => n.Text));
				Assert.Equal(new[] { "x" }, group.Nodes.Filtered.Select(n => n.Text));
				Assert.False(group.Nodes.Filtered.Single().IsVisible);
				// Rows are numbered over the shown nodes only: b 0, g 1, y 2.
				Assert.Equal(new[] { 0, 1, 2 }, new[] { tree.Nodes[0].Row, group.Row, group.Nodes[0].Row });

				// InvalidateNodesVisibility applies the filter's new answers, keeping the original places.
				hidden.Clear();
				hidden.Add("b");
				// b is now hidden and a is shown again; a returns after g, where it was inserted.
				tree.InvalidateNodesVisibility();
				Assert.Equal("g,a", Order(tree.Nodes));
				Assert.Equal("y,x", Order(group.Nodes));

				tree.Options.Node.FilterMode = eNodeFilterMode.Disabled;
				Assert.Equal("b,g,a", Order(tree.Nodes));
				Assert.Empty(tree.Nodes.Filtered);

				// Hiding and showing is no removal or insertion of nodes.
				Assert.Empty(events);
			}
		}

		[Fact]
		public void HidingAParentWithOneOfItsChildrenKeepsTheOtherRows()
		{
			var hidden = new List<string> { "g", "x" };
			using (var tree = CreateFilterTree(hidden, out var group))
			{
				tree.Options.Node.FilterMode = eNodeFilterMode.Enabled;
				// Hiding g takes its child y out of view too, so b and a get rows 0 and 1.
				Assert.Equal("b,a", Order(tree.Nodes));
				Assert.Equal(new[] { 0, 1 }, tree.Nodes.Select(n => n.Row));

				hidden.Clear();
				tree.InvalidateNodesVisibility();
				Assert.Equal("b,g,a", Order(tree.Nodes));
				Assert.Equal("y,x", Order(group.Nodes));
				// Shown again, the five nodes get contiguous rows 0 to 4 in tree order.
				Assert.Equal(new[] { 0, 1, 2, 3, 4 }, new[] { tree.Nodes[0], group, group.Nodes[0], group.Nodes[1], tree.Nodes[2] }.Select(n => n.Row));
			}
		}
	}
}
