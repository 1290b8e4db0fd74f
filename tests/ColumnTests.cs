/*
 * Tests for column headers: drawing, click sorting, resizing by the header edge, auto-size, fill
 * and auto-fit widths, reordering by drag, hiding, the column chooser, header controls, the header
 * menu and column events. Each test builds the same two-column tree with CreateTree and drives it
 * with simulated mouse and key input, then checks column state, node order from Order and snapshot
 * pixels. HeaderPoint turns an x offset inside a column into a point at half the header height
 * from the column's StartPos, so points follow the column when others are hidden or moved.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Columns.Controls;
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	public class ColumnTests
	{
		// Two columns (Name 120, Other 100) with a text box each; nodes b, c, a (Other: 2, 1, 3).
		private static TestTree CreateTree(out TreeColumn name, out TreeColumn other)
		{
			var tree = new TestTree();
			name = new TreeColumn("Name", 120);
			other = new TreeColumn("Other", 100);
			tree.Columns.Add(name);
			tree.Columns.Add(other);
			tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
			// The Other column shows these Tag strings, so sorting on it ascending gives c (1), b
			// (2), a (3).
			tree.NodeControls.Add(new NodeTextBox { ColumnId = 1, DataFieldName = "Tag" });
			tree.Nodes.Add(new Node("b") { Tag = "2" });
			tree.Nodes.Add(new Node("c") { Tag = "1" });
			tree.Nodes.Add(new Node("a") { Tag = "3" });
			return tree;
		}

		private static string Order(FlexibleTreeView tree)
		{
			// Gives the root texts in current order, "b,c,a" for an unsorted tree.
			return string.Join(",", tree.Nodes.Select(n => n.Text));
		}

		private static Point HeaderPoint(FlexibleTreeView tree, TreeColumn column, int x)
		{
			return new Point(column.Bounds.StartPos + x, tree.ColumnHeaderHeight / 2);
		}

		[Fact]
		public void HeadersDrawTextImageAndHtml()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				// A 10 by 10 image has 100 pixels, and more than 50 blue pixels in Name's header
				// are asked for.
				name.Image = Pixels.Solid(Color.Blue, 10, 10);
				other.Text = "<font color=\"#FF0000\">Red</font>";
				Rectangle nameHeader = new Rectangle(0, 0, 120, tree.ColumnHeaderHeight);
				Rectangle otherHeader = new Rectangle(120, 0, 100, tree.ColumnHeaderHeight);
				using (var plain = tree.Snapshot())
				{
					Assert.True(Pixels.CountDark(plain, nameHeader) > 10, "no header text");
					Assert.True(Pixels.Count(plain, nameHeader, Pixels.IsBlue) > 50, "no header image");
					// While SupportHtml is off the markup is not drawn in color, so no red pixels
					// appear in Other's header; switching it on must produce some.
					Assert.Equal(0, Pixels.Count(plain, otherHeader, Pixels.IsRed));
				}
				other.SupportHtml = true;
				using (var html = tree.Snapshot())
					Assert.True(Pixels.Count(html, otherHeader, Pixels.IsRed) > 5, "no red html text");
			}
		}

		[Fact]
		public void ClickOnSortableHeaderSortsShowsTheMarkAndComesBackUnsorted()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				// Distinct colors let each snapshot tell which sort mark is drawn: red for
				// ascending, blue for descending.
				tree.Images.ColumnSortUp = Pixels.Solid(Color.Red, 9, 5);
				tree.Images.ColumnSortDown = Pixels.Solid(Color.Blue, 9, 5);
				Rectangle header = new Rectangle(0, 0, 120, tree.ColumnHeaderHeight);
				Point p = HeaderPoint(tree, name, 40);

				tree.ClickAt(p);
				Assert.Equal(SortOrder.Ascending, name.SortOrder);
				Assert.Equal("a,b,c", Order(tree));
				using (var shot = tree.Snapshot())
					Assert.True(Pixels.Count(shot, header, Pixels.IsRed) > 20, "no ascending mark");

				tree.ClickAt(p);
				Assert.Equal(SortOrder.Descending, name.SortOrder);
				Assert.Equal("c,b,a", Order(tree));
				using (var shot = tree.Snapshot())
					Assert.True(Pixels.Count(shot, header, Pixels.IsBlue) > 20, "no descending mark");

				// The third click on a three-state column clears the sort and the nodes return to
				// insertion order "b,c,a".
				tree.ClickAt(p);
				Assert.Equal(SortOrder.None, name.SortOrder);
				Assert.Equal("b,c,a", Order(tree));
				using (var shot = tree.Snapshot())
					Assert.Equal(0, Pixels.Count(shot, header, c => Pixels.IsRed(c) || Pixels.IsBlue(c)));
			}
		}

		[Fact]
		public void HeaderClickRules()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				// a click on another header clears the first sort and sorts once
				tree.ClickAt(HeaderPoint(tree, name, 40));
				var changed = new List<TreeColumn>();
				// The handler is attached after the first click, so only the second click is
				// logged, and only Other is reported even though Name's sort is cleared.
				tree.ColumnSortOrderChanged += (t, e) => changed.Add(e.Column);
				tree.ClickAt(HeaderPoint(tree, other, 40));
				Assert.Equal(SortOrder.None, name.SortOrder);
				Assert.Equal(SortOrder.Ascending, other.SortOrder);
				Assert.Equal("c,b,a", Order(tree));
				Assert.Equal(new[] { other }, changed);

				// a two-state column goes from descending back to ascending
				other.ThreeStateSortOrder = false;
				tree.ClickAt(HeaderPoint(tree, other, 40));
				// From Ascending the two clicks go to Descending and then back to Ascending, never
				// None.
				tree.ClickAt(HeaderPoint(tree, other, 40));
				Assert.Equal(SortOrder.Ascending, other.SortOrder);

				// an unsortable column ignores the click
				name.Sortable = false;
				tree.ClickAt(HeaderPoint(tree, name, 40));
				Assert.Equal(SortOrder.None, name.SortOrder);
				// The click on the unsortable column also leaves Other's sort in place.
				Assert.Equal(SortOrder.Ascending, other.SortOrder);
			}
		}

		[Fact]
		public void DraggingTheHeaderEdgeResizesWithinLimits()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				name.MinWidth = 60;
				name.MaxWidth = 200;
				// 119 is the last pixel inside the 120-wide Name column, where the resize grip is
				// hit.
				Point edge = HeaderPoint(tree, name, 119);
				tree.MoveTo(edge);
				tree.MouseDownAt(edge);
				tree.MoveTo(new Point(edge.X + 30, edge.Y));
				// The width follows the pointer's offset from the mouse-down point: 120 + 30 =
				// 150.
				Assert.Equal(150, name.Width);
				tree.MoveTo(new Point(edge.X + 300, edge.Y));
				// 120 + 300 = 420 is clamped to MaxWidth 200.
				Assert.Equal(200, name.Width);
				tree.MoveTo(new Point(edge.X - 100, edge.Y));
				// 120 - 100 = 20 is clamped to MinWidth 60.
				Assert.Equal(60, name.Width);
				tree.MoveTo(new Point(edge.X - 20, edge.Y));
				tree.MouseUpAt(new Point(edge.X - 20, edge.Y));
				// 120 - 20 = 100 is kept when the button is released, and the move after release
				// changes nothing.
				Assert.Equal(100, name.Width);
				tree.MoveTo(new Point(edge.X + 50, edge.Y));
				Assert.Equal(100, name.Width);

				// Escape sets the width back and ends the resize: the pointer moving on changes nothing.
				edge = HeaderPoint(tree, name, 99);
				tree.MoveTo(edge);
				tree.MouseDownAt(edge);
				tree.MoveTo(new Point(edge.X + 30, edge.Y));
				// 100 + 30 = 130 while dragging; Escape restores the 100 the drag started from.
				Assert.Equal(130, name.Width);
				tree.Press(Keys.Escape);
				Assert.Equal(100, name.Width);
				tree.MoveTo(new Point(edge.X + 60, edge.Y));
				Assert.Equal(100, name.Width);
			}
		}

		[Fact]
		public void DoubleClickOnTheEdgeAutoSizesToContent()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				tree.Nodes.Add(new Node("a much longer text than the column"));
				name.Width = 40;
				// The long node text makes the preferred width exceed 100 while the column is only
				// 40 wide.
				int preferred = tree.GetPreferableColumnWidth(name);
				Assert.True(preferred > 100, "preferred " + preferred);
				Point edge = HeaderPoint(tree, name, 39);
				tree.MoveTo(edge);
				tree.DoubleClickAt(edge);
				// The double-click sets the width to the preferred width plus two.
				Assert.Equal(preferred + 2, name.Width);

				name.MaxWidth = 80;
				// AutoSizeColumn still respects MaxWidth, giving 80.
				tree.AutoSizeColumn(name);
				Assert.Equal(80, name.Width);

				// Measured while AutoSize is still off, from the existing short tags.
				int before = tree.GetPreferableColumnWidth(other);
				other.AutoSize = true;
				Assert.Equal(before + 2, other.Width);
				tree.Nodes.Add(new Node("x") { Tag = "a much longer tag than the column" });
				// With AutoSize on, adding a node with a long Tag must widen Other to its new
				// preferred width plus two.
				Assert.Equal(tree.GetPreferableColumnWidth(other) + 2, other.Width);
				Assert.True(other.Width > before + 50, "auto-size column didn't follow its content: " + other.Width);
			}
		}

		[Fact]
		public void FillFreeSpaceAndAutoFitColumnsTakeTheFreeWidth()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				other.FillFreeSpace = true;
				// Other takes the display width left after Name's 120, and again after the form is
				// resized.
				Assert.Equal(tree.DisplayRectangle.Width - 120, other.Width);
				tree.Form.ClientSize = new Size(500, 300);
				Assert.Equal(tree.DisplayRectangle.Width - 120, other.Width);
				other.FillFreeSpace = false;
				tree.Options.Column.AutoFitColumns = true;
				// With AutoFitColumns on, the two widths together fill the display width exactly.
				Assert.Equal(tree.DisplayRectangle.Width, name.Width + other.Width);
			}
		}

		// Drags the header of 'column' onto 'target' and returns a snapshot taken before the drop.
		private static Bitmap DragHeader(TestTree tree, TreeColumn column, TreeColumn target)
		{
			// The first 20-pixel move starts the drag; the drop point is 20 pixels inside the
			// target's right edge. The caller disposes the returned snapshot.
			Point start = HeaderPoint(tree, column, 40);
			tree.MoveTo(start);
			tree.MouseDownAt(start);
			tree.MoveTo(new Point(start.X + 20, start.Y));
			Point drop = HeaderPoint(tree, target, target.Width - 20);
			tree.MoveTo(drop);
			Bitmap shot = tree.Snapshot();
			tree.MouseUpAt(drop);
			return shot;
		}

		[Fact]
		public void DraggingAHeaderMovesTheColumnWithADropMark()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				var third = new TreeColumn("Third", 80);
				tree.Columns.Add(third);
				tree.Images.ColumnDragPositionMark = Pixels.Solid(Color.Red, 9, 9);
				tree.Images.ColumnDragPositionMarkDenied = Pixels.Solid(Color.Blue, 9, 9);
				bool cancel = true;
				var reported = new List<int>();
				tree.ColumnIndexChanging += (t, e) => { reported.Add(e.NewIndex); e.Cancel = cancel; };
				tree.ColumnIndexChanged += (t, e) => reported.Add(e.NewIndex);
				// Marks are looked for in the header band and 12 pixels below it.
				var marks = new Rectangle(0, 0, tree.Width, tree.ColumnHeaderHeight + 12);

				// ColumnIndexChanging is cancelled, so the blue denied mark shows and the order is
				// unchanged afterwards.
				using (Bitmap shot = DragHeader(tree, name, third))
					Assert.True(Pixels.Count(shot, marks, Pixels.IsBlue) > 20, "no denied mark");
				Assert.Equal(new[] { name, other, third }, tree.Columns.ToArray());

				cancel = false;
				reported.Clear();
				using (Bitmap shot = DragHeader(tree, name, third))
					Assert.True(Pixels.Count(shot, marks, Pixels.IsRed) > 20, "no drop mark");
				// Allowed this time: Name moves to the last index 2 and all three reports from the
				// changing and changed handlers carry 2.
				Assert.Equal(new[] { other, third, name }, tree.Columns.ToArray());
				Assert.Equal(new[] { 2, 2, 2 }, reported);
			}
		}

		[Fact]
		public void HiddenColumnsTakeNoSpaceAndComeBack()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				name.Visible = false;
				Assert.Equal(0, other.Bounds.StartPos);
				// With Name hidden, Other starts at 0, so x 10 falls in Other.
				Assert.Same(other, tree.Columns.GetColumnAt(10));
				using (var shot = tree.Snapshot())
					Assert.Equal(0, Pixels.CountDark(shot, new Rectangle(100, 0, 120, tree.Height)));
				name.Visible = true;
				Assert.Equal(120, other.Bounds.StartPos);
				Assert.Same(name, tree.Columns.GetColumnAt(10));
			}
		}

		[Fact]
		public void ColumnChooseFormListsColumnsAndAppliesOrderAndVisibility()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				List<string> listed = null;
				// ShowColumnChooseForm blocks until the dialog closes, so a timer on the same
				// message loop works the dialog meanwhile.
				var timer = new Timer { Interval = 50 };
				timer.Tick += (s, e) =>
				{
					// The form is looked up among open forms by its type name; until it appears
					// the tick returns and the timer keeps ticking.
					Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "ColumnChooseForm");
					if (form == null) return;
					timer.Stop();
					var list = form.Controls.OfType<CheckedListBox>().Single();
					// Each item is recorded as "text:checked", for example "Name:True".
					listed = list.Items.Cast<object>().Select(i => i + ":" + list.GetItemChecked(list.Items.IndexOf(i))).ToList();
					// Other moves up to index 0, Name at index 1 is unchecked, the hide button is
					// pressed with index 0 selected, then OK applies the result asserted below.
					list.SelectedIndex = 1;
					((Button)form.Controls["moveUpButton"]).PerformClick();
					list.SetItemChecked(1, false);
					list.SelectedIndex = 0;
					((Button)form.Controls["hideColumnButton"]).PerformClick();
					form.Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();
				};
				timer.Start();
				tree.ShowColumnChooseForm();
				timer.Dispose();
				Assert.Equal(new[] { "Name:True", "Other:True" }, listed);
				Assert.Equal(new[] { other, name }, tree.Columns.ToArray());
				Assert.False(name.Visible);
				Assert.True(other.Visible);
			}
		}

		private sealed class CountingButton : ButtonColumnControl
		{
			/// <summary>
			/// Counts HandleButtonClick calls so the test can see the header click reached the
			/// button.
			/// </summary>
			public int Clicks;
			protected override void HandleButtonClick(Events.Treeviews.MouseActionArgs e, Drawing.DrawContext context) => Clicks++;
		}

		private sealed class OpeningDropDown : DropDownColumnControl
		{
			/// <summary>
			/// Exposes IsDropDownOpened to the test's asserts.
			/// </summary>
			public bool Opened => IsDropDownOpened;
		}

		[Fact]
		public void HeaderButtonAndDropDownControlsRaiseTheirEvents()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				var button = new CountingButton();
				var dropDown = new OpeningDropDown();
				name.Controls.Add(button);
				other.Controls.Add(dropDown);
				ColumnControlDropDownEventArgs shown = null;
				dropDown.ShowDropDown += (s, e) => shown = e;

				// 12 pixels left of Name's right edge hits the button; 7 pixels left of Other's
				// right edge hits the drop-down.
				tree.ClickAt(HeaderPoint(tree, name, 120 - 12));
				Assert.Equal(1, button.Clicks);
				tree.ClickAt(HeaderPoint(tree, other, 100 - 7));
				Assert.NotNull(shown);
				Assert.Same(other, shown.Column);
				Assert.Same(dropDown, shown.ColumnControl);
				// Clicking a header control must not sort the column behind it.
				Assert.Equal(SortOrder.None, name.SortOrder);

				dropDown.DropDownContent = new Panel { Size = new Size(80, 60) };
				// With content set, the click also opens the drop-down, and ClosePopup must leave
				// it closed.
				tree.ClickAt(HeaderPoint(tree, other, 100 - 7));
				Assert.True(dropDown.Opened);
				dropDown.ClosePopup();
				Assert.False(dropDown.Opened, "the header button stays pressed after the drop-down closed");
			}
		}

		private static ToolStripItem MenuItem(ColumnMenuShowingEventArgs args, string text)
		{
			// Single throws unless exactly one menu item has this text.
			return args.Menu.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
		}

		[Fact]
		public void RightClickOnHeaderRaisesColumnMenuShowingWhoseItemsHideAndShowColumns()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				ColumnMenuShowingEventArgs args = null;
				// The handler keeps the arguments and sets Cancel; the test then works the menu
				// items through PerformClick.
				tree.ColumnMenuShowing += (s, e) => { args = e; e.Cancel = true; };
				Point p = HeaderPoint(tree, other, 30);
				tree.MoveTo(p);
				tree.ClickAt(p, MouseButtons.Right);
				Assert.NotNull(args);
				Assert.Same(other, args.Column);
				MenuItem(args, "Name").PerformClick();
				Assert.False(name.Visible);

				// Recomputed because Other starts at x 0 once Name is hidden.
				p = HeaderPoint(tree, other, 30);
				tree.MoveTo(p);
				tree.ClickAt(p, MouseButtons.Right);
				// The item for Other, then the only visible column, is expected disabled.
				Assert.False(MenuItem(args, "Other").Enabled);
				MenuItem(args, "Name").PerformClick();
				Assert.True(name.Visible);
			}
		}

		[Fact]
		public void ColumnEventsFireWithTheColumnAndCancelKeepsTheOldState()
		{
			using (var tree = CreateTree(out var name, out var other))
			{
				var log = new List<string>();
				bool cancel = true;
				tree.ColumnInserted += (t, c) => log.Add("added " + c.Text);
				tree.ColumnRemoved += (t, c) => log.Add("removed " + c.Text);
				tree.ColumnWidthChanged += (t, c) => log.Add("width " + c.Text + " " + c.Width);
				tree.ColumnIndexChanging += (t, e) => { log.Add("index changing " + e.Column.Text + " " + e.OldIndex + ">" + e.NewIndex); e.Cancel = cancel; };
				tree.ColumnIndexChanged += (t, e) => log.Add("index changed " + e.Column.Text + " " + e.OldIndex + ">" + e.NewIndex);
				tree.ColumnSortOrderChanging += (t, e) => { log.Add("sort changing " + e.Column.Text + " " + e.NewSortOrder); e.Cancel = cancel; };
				tree.ColumnSortOrderChanged += (t, e) => log.Add("sort changed " + e.Column.Text);

				var third = new TreeColumn("Third", 80);
				// Adding Third logs "sort changed Third" and "added Third", and setting its width
				// logs "width Third 90".
				tree.Columns.Add(third);
				third.Width = 90;
				name.SortOrder = SortOrder.Ascending;
				// With cancel true, the changing events are logged but the sort stays None and
				// Third stays at index 2.
				Assert.Equal(SortOrder.None, name.SortOrder);
				third.Index = 0;
				Assert.Equal(2, third.Index);
				cancel = false;
				name.SortOrder = SortOrder.Ascending;
				Assert.Equal(SortOrder.Ascending, name.SortOrder);
				// Allowed now: Third moves from 2 to 0, giving Third, Name, Other; Name then moves
				// from 1 to 2.
				third.Index = 0;
				Assert.Equal(0, third.Index);
				name.Index = 2;
				Assert.Equal(new[] { third, other, name }, tree.Columns.ToArray());
				// Three columns have indexes 0 to 2, so 3 throws and logs nothing.
				Assert.Throws<System.ArgumentOutOfRangeException>(() => third.Index = 3);
				tree.Columns.Remove(third);

				// Adding and removing a visible column re-sorts the tree, hence the "sort changed" before "added" and "removed".
				Assert.Equal(new[]
				{
					"sort changed Third", "added Third", "width Third 90",
					"sort changing Name Ascending", "index changing Third 2>0",
					"sort changing Name Ascending", "sort changed Name",
					"index changing Third 2>0", "index changed Third 2>0",
					"index changing Name 1>2", "index changed Name 1>2",
					"sort changed Third", "removed Third",
				}, log);
			}
		}
	}
}
