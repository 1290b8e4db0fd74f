/*
 * Tests for the tree's summaries: the footer over the root nodes, the summaries under each
 * expanded parent, and a node's own summary. Each test builds a two-column tree of AmountNode rows
 * and attaches summary items. It then paints with Snapshot and checks the text raised through
 * FormatSummaryValue and the pixels in the footer's Amount cell. Values are only computed while
 * painting, so every check is preceded by a Snapshot or a DoEvents. The menu and editor tests find
 * the shown ContextMenuStrip and the editor's controls through reflection on non-public fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Controls.TreeComboBox;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Summaries;
using QuataVik.FlexibleTreeView.Summaries.Items;
using QuataVik.FlexibleTreeView.Themes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	// A node with a number the Amount column shows.
	public class AmountNode : Node
	{
		/// <summary>
		/// The text goes to the base Node; Amount is read by the NodeNumeric control through its
		/// DataFieldName "Amount".
		/// </summary>
		public AmountNode(string text, decimal amount) : base(text)
		{
			Amount = amount;
		}

		public decimal Amount { get; set; }
	}

	public class SummaryTests
	{
		// Name (text) and Amount (numeric, editable) columns; the root nodes given.
		private static TestTree CreateTree(params Node[] nodes)
		{
			// With no edit delay, the NumericUpDown editor is already among the tree's controls
			// right after BeginEdit in the first test.
			var tree = new TestTree { EditStartDelay = 0 };
			// Both columns are 150 pixels wide, so Name spans x 0 to 149 and Amount spans x 150 to
			// 299; FooterCell and the click points depend on these widths.
			tree.Columns.Add(new TreeColumn("Name", 150));
			tree.Columns.Add(new TreeColumn("Amount", 150));
			tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
			// The maximum of 1000 leaves room for the edited value of 20 in the first test.
			tree.NodeControls.Add(new NodeNumeric { ColumnId = 1, DataFieldName = "Amount", Editable = true, Maximum = 1000m });
			foreach (Node node in nodes) tree.Nodes.Add(node);
			return tree;
		}

		private static BindableControl Amount(TestTree tree)
		{
			// Index 1 is the NodeNumeric added in CreateTree, bound to the Amount column.
			return (BindableControl)tree.NodeControls[1];
		}

		// A footer (root nodes) summary over the Amount column.
		private static TreeviewSummaryItem AddFooterSummary(TestTree tree, eSummaryOperation operation)
		{
			tree.Summaries.Treeview.Visible = true;
			// One level of summary rows in the footer.
			tree.Summaries.Treeview.LevelsCount = 1;
			var item = new TreeviewSummaryItem { Column = tree.Columns[1], NodeControl = Amount(tree), Operation = operation };
			tree.Summaries.Treeview.Add(item);
			return item;
		}

		// The footer below the rows: its part in the Amount column.
		private static Rectangle FooterCell(TestTree tree)
		{
			// The footer lies below the node rows and reaches the bottom of the client area; x
			// from 151 with width 148 covers 151 to 298, one pixel inside each edge of the Amount
			// column.
			int top = tree.NodeDisplayRectangle.Bottom;
			return new Rectangle(151, top, 148, tree.ClientSize.Height - top);
		}

		// The summary values the tree formats when it paints, "node:operation=value".
		private static List<string> RecordValues(TestTree tree)
		{
			var values = new List<string>();
			// The handler stays attached for the tree's lifetime, so every later paint appends;
			// footer entries start with ":" in the expected strings, before the operation and
			// value.
			tree.FormatSummaryValue += (sender, e) => values.Add(e.Node.Text + ":" + e.SummaryItem.Operation + "=" + e.SummaryValue);
			return values;
		}

		// The context menu the tree has shown (Mono keeps the tool strips in ToolStripManager.toolstrips).
		private static ContextMenuStrip ShownMenu()
		{
			// A private static field read by reflection; it holds weak references, so a collected
			// menu has a null Target and is dropped by OfType.
			var field = typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic);
			var strips = (List<WeakReference>)field.GetValue(null);
			// The last visible menu in the list is taken as the one just shown; Last throws if
			// none is visible.
			return strips.Select(strip => strip.Target).OfType<ContextMenuStrip>().Last(menu => menu.Visible);
		}

		private static ContextMenuStrip RightClick(TestTree tree, Point point)
		{
			// A right button down and up at the point is what makes the tree show its context
			// menu.
			tree.MouseDownAt(point, MouseButtons.Right);
			tree.MouseUpAt(point, MouseButtons.Right);
			return ShownMenu();
		}

		private static ToolStripMenuItem MenuItem(ContextMenuStrip menu, string text)
		{
			// Single throws unless exactly one item has the text; the item with empty text is also
			// a ToolStripMenuItem.
			return menu.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == text);
		}

		private static T Field<T>(object owner, string name)
		{
			// The field is looked up on the object's runtime type as a non-public instance field;
			// a missing name gives a null FieldInfo and throws.
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		// Opens the summary editor from the summary menu at the point and lets the user work in it while it is shown.
		private static void InSummaryEditor(TestTree tree, Point point, Action<Form> work)
		{
			ContextMenuStrip menu = RightClick(tree, point);
			Exception error = null;
			Form form = null;
			EventHandler idle = null;
			// The handler is queued on Application.Idle and removes itself first, so it runs once,
			// while the editor is shown.
			idle = (sender, e) =>
			{
				Application.Idle -= idle;
				// Single fails if no editor form or more than one is open.
				form = Application.OpenForms.OfType<SummaryEditorForm>().Single();
				try
				{
					work(form);
				}
				catch (Exception ex)
				{
					// A failure is kept rather than thrown inside the message loop, so the form
					// still gets closed below and the error surfaces after PerformClick returns.
					error = ex;
				}
				// The work usually closes the form through OK or Cancel; this closes it only when
				// it is still visible.
				if (form.Visible) form.Close();
			};
			Application.Idle += idle;
			// The test goes on after this click only once the editor has closed, which the form
			// and error checks below rely on.
			MenuItem(menu, "Summary Editor...").PerformClick();
			menu.Close();
			if (error != null) throw new Exception("in the summary editor", error);
			Assert.True(form.IsDisposed, "the closed summary editor is disposed");
		}

		private static string ListedItems(Form form)
		{
			// The editor's item list as comma-joined texts; an empty list gives "".
			return string.Join(",", Field<FlexibleTreeView>(form, "itemsTreeView").Nodes.Select(node => node.Text));
		}

		[Fact]
		public void FooterSummaryComputesEachOperationOverTheColumnAndFollowsAnEditedValue()
		{
			var first = new AmountNode("a", 2m);
			using (var tree = CreateTree(first, new AmountNode("b", 5m), new AmountNode("c", 8m)))
			{
				// With operation None, painting formats no value at all, so the list stays empty.
				TreeviewSummaryItem item = AddFooterSummary(tree, eSummaryOperation.None);
				List<string> values = RecordValues(tree);
				tree.Snapshot().Dispose();
				Assert.Empty(values);

				// Over the amounts 2, 5 and 8: count 3, sum 15, average 15 / 3 = 5, min 2, max 8.
				var expected = new Dictionary<eSummaryOperation, decimal>
				{
					{ eSummaryOperation.Count, 3m }, { eSummaryOperation.Sum, 15m }, { eSummaryOperation.Average, 5m },
					{ eSummaryOperation.Min, 2m }, { eSummaryOperation.Max, 8m }
				};
				foreach (var operation in expected)
				{
					item.Operation = operation.Key;
					tree.Snapshot().Dispose();
					Assert.Equal(":" + operation.Key + "=" + operation.Value, values.Last());
				}

				// The user edits a value: the footer shows the new sum.
				item.Operation = eSummaryOperation.Sum;
				Bitmap before = tree.Snapshot();
				tree.SelectedNode = first;
				// The edit starts on the selected node's Amount cell and shows a NumericUpDown in
				// the tree.
				tree.BeginEdit((EditableControl)Amount(tree));
				var editor = tree.Controls.OfType<NumericUpDown>().Single();
				editor.Value = 20m;
				// OnKeyDown is protected, so Enter is raised by reflection to commit the value.
				typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { new KeyEventArgs(Keys.Enter) });
				values.Clear();
				// DoEvents lets the tree repaint, and the repaint formats the new sum: 20 + 5 + 8
				// = 33.
				Application.DoEvents();
				Assert.Equal(":Sum=33", values.Last());
				using (before)
				using (Bitmap after = tree.Snapshot())
				{
					Rectangle cell = FooterCell(tree);
					// At least one pixel of the footer cell differs between the paints before and
					// after the edit.
					Assert.Contains(Enumerable.Range(cell.Left, cell.Width), x => Enumerable.Range(cell.Top, cell.Height).Any(y => before.GetPixel(x, y) != after.GetPixel(x, y)));
				}

				// A node without an amount takes no part: it doesn't lower the average, and alone it gives no minimum or maximum.
				tree.Nodes.Add(new Node("none"));
				item.Operation = eSummaryOperation.Average;
				tree.Snapshot().Dispose();
				// The plain node is skipped: (20 + 5 + 8) / 3 = 11, not 33 / 4.
				Assert.Equal(":Average=11", values.Last());
				tree.Nodes.Clear();
				tree.Nodes.Add(new Node("none"));
				foreach (var operation in new[] { eSummaryOperation.Max, eSummaryOperation.Min })
				{
					item.Operation = operation;
					tree.Snapshot().Dispose();
					// With only the plain node left, both Max and Min format as 0.
					Assert.Equal(":" + operation + "=0", values.Last());
				}
			}
		}

		[Fact]
		public void LevelSummariesShowUnderEachExpandedParentAndANodeOwnSummaryReplacesThem()
		{
			// p1 holds a = 2 and b = 5, and b holds c = 9; p2 holds d = 1 and e = 4.
			var first = new AmountNode("p1", 0m);
			first.Nodes.Add(new AmountNode("a", 2m));
			var withChild = new AmountNode("b", 5m);
			withChild.Nodes.Add(new AmountNode("c", 9m));
			first.Nodes.Add(withChild);
			var second = new AmountNode("p2", 0m);
			second.Nodes.Add(new AmountNode("d", 1m));
			second.Nodes.Add(new AmountNode("e", 4m));
			using (var tree = CreateTree(first, second))
			{
				first.Expanded = true;
				second.Expanded = true;
				// The gap between b's row and p2 is measured before any summary is shown.
				int rowGap = tree.GetNodeBounds(second).Y - tree.GetNodeBounds(withChild).Bottom;

				tree.Summaries.Nodes.Visible = true;
				tree.Summaries.Nodes.LevelsCount = 1;
				var levelItem = new NodesSummaryItem { Column = tree.Columns[1], NodeControl = Amount(tree), Operation = eSummaryOperation.Max };
				tree.Summaries.Nodes.Add(levelItem);
				tree.Summaries.Node.Visible = true;
				// p2's own Min summary replaces the level summary for p2, so p2 reports the
				// minimum of 1 and 4, which is 1.
				second.SummaryLevelsCount = 1;
				tree.Summaries.Node.Add(second, new NodeSummaryItem { Column = tree.Columns[1], NodeControl = Amount(tree), Operation = eSummaryOperation.Min });
				List<string> values = RecordValues(tree);
				tree.Snapshot().Dispose();

				// By default p1's Max reaches the grandchild c = 9.
				Assert.Equal(new[] { "p1:Max=9", "p2:Min=1" }, values);
				// A gap that grows by more than 10 pixels shows a summary row inserted after p1's
				// children.
				Assert.True(tree.GetNodeBounds(second).Y - tree.GetNodeBounds(withChild).Bottom > rowGap + 10, "no room for the summary under p1");

				// Only the direct children when the summary doesn't include their children.
				levelItem.IncludeChildrenNodes = false;
				values.Clear();
				tree.Snapshot().Dispose();
				// Only a = 2 and b = 5 now count, so the maximum is 5.
				Assert.Equal("p1:Max=5", values[0]);
			}
		}

		[Fact]
		public void FormatAndPaintSummaryEventsChangeTheTextAndTheDrawing()
		{
			using (var tree = CreateTree(new AmountNode("a", 2m), new AmountNode("b", 5m)))
			{
				TreeviewSummaryItem item = AddFooterSummary(tree, eSummaryOperation.Sum);
				Rectangle cell = FooterCell(tree);
				int shown;
				// Dark pixels in the cell with the default sum text, used as the baseline.
				using (Bitmap bitmap = tree.Snapshot()) shown = Pixels.CountDark(bitmap, cell);
				Assert.True(shown > 10);

				// The caller formats the text: no text at all, the value only, a value of its own.
				string pattern = "", text = null;
				tree.FormatSummaryValue += (sender, e) =>
				{
					e.FormatPattern = pattern;
					e.FormattedValue = text;
				};
				int border;
				// Empty pattern and null text leave only non-text pixels, counted as the border
				// baseline.
				using (Bitmap bitmap = tree.Snapshot()) border = Pixels.CountDark(bitmap, cell);
				Assert.True(shown > border + 10);
				pattern = "{2}";
				text = "";
				// This pattern with empty text draws nothing beyond the border.
				using (Bitmap bitmap = tree.Snapshot()) Assert.Equal(border, Pixels.CountDark(bitmap, cell));
				text = "WWW";
				// A text of its own is drawn in place of the value.
				using (Bitmap bitmap = tree.Snapshot()) Assert.True(Pixels.CountDark(bitmap, cell) > border + 10);
				pattern = "";

				// The caller paints the background of the footer and of the summary, and no text.
				var painted = new List<ISummaryItem>();
				tree.PaintSummaryBackground += (sender, e) =>
				{
					painted.Add(e.SummaryItem);
					using (var brush = new SolidBrush(Color.Lime)) e.Context.Graphics.FillRectangle(brush, e.Context.Bounds);
					// Handled stops the default background drawing.
					e.Handled = true;
				};
				using (Bitmap bitmap = tree.Snapshot())
				{
					// Not a dark pixel is left in the cell, and more than ten rows of its width
					// are lime.
					Assert.Equal(0, Pixels.CountDark(bitmap, cell));
					Assert.True(Pixels.Count(bitmap, cell, Color.Lime) > cell.Width * 10);
				}
				// The handler runs twice: first with no item for the footer itself, then for the
				// summary item.
				Assert.Equal(new ISummaryItem[] { null, item }, painted);

				// The caller paints the summary value itself.
				tree.PaintSummary += (sender, e) =>
				{
					// The footer's summaries belong to the tree's Root node.
					Assert.Same(tree.Root, e.Node);
					using (var brush = new SolidBrush(Color.Blue)) e.Context.Graphics.FillRectangle(brush, e.Context.Bounds);
					e.Handled = true;
				};
				using (Bitmap bitmap = tree.Snapshot()) Assert.True(Pixels.Count(bitmap, cell, Color.Blue) > cell.Width * 5);
			}
		}

		[Fact]
		public void SummaryMenuOffersTheOperationsAndChangesTheSummary()
		{
			using (var tree = CreateTree(new AmountNode("a", 2m), new AmountNode("b", 5m)))
			{
				TreeviewSummaryItem item = AddFooterSummary(tree, eSummaryOperation.Sum);
				var created = new List<ISummaryItem>();
				tree.SummaryCreated += (sender, e) => created.Add(e.SummaryItem);
				tree.Snapshot().Dispose();
				Rectangle cell = FooterCell(tree);
				// 20 pixels left of the Amount cell's right edge, at half its height.
				var onItem = new Point(cell.Right - 20, cell.Top + cell.Height / 2);

				ContextMenuStrip menu = RightClick(tree, onItem);
				Assert.Equal(new[] { "Count", "Sum", "Min", "Max", "Average", "", "Stretch", "Wrap summary text", "Include children nodes", "Summary Editor..." },
					menu.Items.OfType<ToolStripMenuItem>().Select(menuItem => menuItem.Text));
				Assert.True(MenuItem(menu, "Sum").Checked);
				// The current operation is checked and cannot be chosen again.
				Assert.False(MenuItem(menu, "Sum").Enabled);
				MenuItem(menu, "Max").PerformClick();
				menu.Close();
				Assert.Equal(eSummaryOperation.Max, item.Operation);

				menu = RightClick(tree, onItem);
				MenuItem(menu, "Stretch").PerformClick();
				menu.Close();
				Assert.True(item.Stretch);

				// The footer part of the Name column has no summary: the menu adds one (a text column only counts).
				menu = RightClick(tree, new Point(75, onItem.Y));
				// Sum is disabled for the Name column, whose control is a NodeTextBox.
				Assert.False(MenuItem(menu, "Sum").Enabled);
				MenuItem(menu, "Count").PerformClick();
				menu.Close();
				var added = tree.Summaries.Treeview.Cast<ISummaryItem>().Single(summary => summary != item);
				// SummaryCreated is raised once, for the summary the menu added.
				Assert.Equal(new[] { added }, created);
				Assert.Equal(eSummaryOperation.Count, added.Operation);
				Assert.Same(tree.Columns[0], added.Column);
				// The new summary takes the column under the click and the node control bound to
				// it.
				Assert.Same(tree.NodeControls[0], added.NodeControl);

				// None takes the summary away.
				menu = RightClick(tree, onItem);
				// The item with empty text.
				menu.Items.OfType<ToolStripMenuItem>().Single(menuItem => menuItem.Text == "").PerformClick();
				menu.Close();
				Assert.DoesNotContain(item, tree.Summaries.Treeview);
			}
		}

		[Fact]
		public void SummaryEditorChangesTheItemsAndOkWritesThem()
		{
			using (var tree = CreateTree(new AmountNode("a", 2m), new AmountNode("b", 5m)))
			{
				AddFooterSummary(tree, eSummaryOperation.Sum);
				// A Count summary on the Name column, which the editor opened from the Amount cell
				// does not list.
				tree.Summaries.Treeview.Add(new TreeviewSummaryItem { Column = tree.Columns[0], NodeControl = tree.NodeControls[0] as BindableControl, Operation = eSummaryOperation.Count });
				tree.Snapshot().Dispose();
				Rectangle cell = FooterCell(tree);

				InSummaryEditor(tree, new Point(cell.Right - 20, cell.Top + cell.Height / 2), form =>
				{
					Assert.Equal("Sum", ListedItems(form));
					Field<Button>(form, "addButton").PerformClick();
					// Add appends a Count item after Sum.
					Assert.Equal("Sum,Count", ListedItems(form));
					Field<Button>(form, "moveUpButton").PerformClick();
					Assert.Equal("Count,Sum", ListedItems(form));
					var operations = Field<FlexibleTreeView>(form, "operationsTreeView");
					Assert.Equal(new[] { "Count", "Max", "Min", "Average", "Sum" }, operations.Nodes.Select(node => node.Text));
					// Choosing Max in the combo changes the item just moved to the top, as the
					// list check below shows.
					Field<TreeComboBox>(form, "operationComboBox").SelectedNode = operations.Nodes.Single(node => node.Text == "Max");
					Field<Button>(form, "summaryLeftButton").PerformClick();
					Field<Button>(form, "textCenterButton").PerformClick();
					Field<CheckBox>(form, "wrapCheckBox").Checked = true;
					Field<CheckBox>(form, "stretchCheckBox").Checked = true;
					Field<NumericUpDown>(form, "levelsCountUpDown").Value = 2;
					Assert.Equal("Max,Sum", ListedItems(form));
					// OK writes the edited items back to the tree and closes the form.
					Field<Button>(form, "okButton").PerformClick();
				});

				// The levels count set in the editor is now the tree's.
				Assert.Equal(2, tree.Summaries.Treeview.LevelsCount);
				var amountItems = tree.Summaries.Treeview.Where(summary => summary.Column == tree.Columns[1]).ToList();
				Assert.Equal(new[] { eSummaryOperation.Max, eSummaryOperation.Sum }, amountItems.Select(summary => summary.Operation).ToArray());
				TreeviewSummaryItem max = amountItems[0];
				Assert.Equal(eHorizontalAlignment.Left, max.Alignment);
				Assert.Equal(StringAlignment.Center, max.TextAlignment);
				Assert.True(max.Wrap);
				Assert.True(max.Stretch);
				Assert.Same(Amount(tree), max.NodeControl);
				// The untouched Sum item keeps its Right alignment.
				Assert.Equal(eHorizontalAlignment.Right, amountItems[1].Alignment);
				// The Name column's Count summary is still there, just once.
				Assert.Single(tree.Summaries.Treeview, summary => summary.Column == tree.Columns[0]);

				var values = RecordValues(tree);
				tree.Snapshot().Dispose();
				// Max of 2 and 5 is 5.
				Assert.Contains(":Max=5", values);
			}
		}

		[Fact]
		public void SummaryEditorCancelDropsTheChanges()
		{
			using (var tree = CreateTree(new AmountNode("a", 2m)))
			{
				TreeviewSummaryItem item = AddFooterSummary(tree, eSummaryOperation.Sum);
				tree.Snapshot().Dispose();
				Rectangle cell = FooterCell(tree);

				InSummaryEditor(tree, new Point(cell.Right - 20, cell.Top + cell.Height / 2), form =>
				{
					Field<CheckBox>(form, "wrapCheckBox").Checked = true;
					Field<NumericUpDown>(form, "levelsCountUpDown").Value = 3;
					// The editor's list ends up empty, but Cancel keeps the tree's item and
					// settings.
					Field<Button>(form, "removeButton").PerformClick();
					Assert.Equal("", ListedItems(form));
					Field<Button>(form, "cancelButton").PerformClick();
				});

				Assert.Equal(new[] { item }, tree.Summaries.Treeview);
				Assert.False(item.Wrap);
				Assert.Equal(1, tree.Summaries.Treeview.LevelsCount);

				// A copy of the item, as the editor makes, has a background of its own.
				item.BackgroundColor = new ColorGradient(Color.Blue);
				// The copy's gradient is changed through its Top; the original keeps Blue.
				var copy = (TreeviewSummaryItem)item.Clone();
				copy.BackgroundColor.Top = Color.Red;
				Assert.Equal(Color.Blue, item.BackgroundColor.Top);
			}
		}
	}
}
