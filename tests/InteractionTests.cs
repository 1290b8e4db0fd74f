/*
 * Drive the tree on a shown form through hovering, dragging and right-clicking, then check what
 * the user would see. DragTree calls the protected drag handlers with data built by the control
 * itself. It keeps the last drag-over effect so that a drop either reaches the tree or becomes a
 * leave. WaitFor pumps messages until a timer-driven result appears, such as a tooltip, an
 * auto-expand or a scroll. The tests cover tooltip delay, text and position, dropping before,
 * after or inside a node, and refusing a drop. They also cover starting a drag with the mouse, and
 * LocalizeText replacing the column menu and Column Chooser texts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Components.Tooltips;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	// The control on a shown form, with the drag and drop messages a drag over it gives (the protected
	// handlers the messages reach) and the data object the control itself builds for a drag.
	internal sealed class DragTree : TestTree
	{
		/// <summary>
		/// The effect of the previous drag-over. It is passed on as the current effect of the next
		/// one and decides whether Drop drops or leaves.
		/// </summary>
		private DragDropEffects lastEffect;

		public DragTree(int width = 300, int height = 200) : base(width, height)
		{
			NodeControls.Add(new NodeTextBox { DataFieldName = "Text" });
			DragDropOptions.AllowDrag = true;
			DragDropOptions.AllowDrop = true;
		}

		public DataObject DataOf(params Node[] nodes)
		{
			// Nodes are selected first, as a drag of the tree's nodes takes only selected ones;
			// Copy and Move are both allowed.
			foreach (Node node in nodes)
				node.Select(false);
			return CreateDragDataObject(nodes.ToList(), DragDropEffects.Copy | DragDropEffects.Move);
		}

		private DragEventArgs Args(DataObject data, Point point, int keyState, DragDropEffects effect)
		{
			// Drag arguments carry screen coordinates, so the client point is converted.
			Point screen = PointToScreen(point);
			return new DragEventArgs(data, keyState, screen.X, screen.Y, DragDropEffects.Copy | DragDropEffects.Move, effect);
		}

		public void Enter(DataObject data, Point point)
		{
			PointerTo(point);
			// Key state 1 is the left mouse button held down; the drop passes 0, the button
			// released.
			OnDragEnter(Args(data, point, 1, DragDropEffects.None));
		}

		public DragDropEffects Over(DataObject data, Point point, int keyState = 1)
		{
			PointerTo(point);
			var e = Args(data, point, keyState, lastEffect);
			OnDragOver(e);
			// Effect as the tree set it in OnDragOver, kept for the next call.
			return lastEffect = e.Effect;
		}

		// The drop reaches the control only where the last drag-over accepted it; else the drag leaves.
		public void Drop(DataObject data, Point point)
		{
			if (lastEffect == DragDropEffects.None)
				OnDragLeave(EventArgs.Empty);
			else
				OnDragDrop(Args(data, point, 0, lastEffect));
		}

		public void Leave()
		{
			OnDragLeave(EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
				DragDropState.GetContentForm().Dispose();
		}
	}

	public class InteractionTests
	{
		private static TestTree CreateTree(params string[] texts)
		{
			var tree = new TestTree();
			tree.NodeControls.Add(new NodeTextBox { DataFieldName = "Text" });
			foreach (string text in texts)
				tree.Nodes.Add(new Node(text));
			return tree;
		}

		private static Point RowPoint(TestTree tree, Node node, int x)
		{
			Rectangle bounds = tree.GetNodeBounds(node);
			return new Point(bounds.X + x, bounds.Y + bounds.Height / 2);
		}

		// The pointer rests off the tree (so that the next move onto it is a move the X server reports).
		private static void Park(TestTree tree)
		{
			// Thirty pixels up and left of the form's client area lies off the tree; a condition
			// that never holds makes WaitFor just pump messages for 50 ms.
			Cursor.Position = tree.Form.PointToScreen(new Point(-30, -30));
			WaitFor(() => false, 50);
		}

		/// <summary>
		/// Pumps messages and sleeps 5 ms between checks until the condition holds or the time runs
		/// out, then returns the condition's last value for the caller to assert.
		/// </summary>
		private static bool WaitFor(Func<bool> condition, int milliseconds = 2000)
		{
			var watch = Stopwatch.StartNew();
			while (!condition() && watch.ElapsedMilliseconds < milliseconds)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
			return condition();
		}

		// --- Tooltips ---

		// The window of the Windows Forms tooltip the tree's default provider shows (Mono: ToolTip.tooltip_window).
		private static Control TooltipWindow(TestTree tree)
		{
			ToolTip tip = ((TooltipProvider)tree.TooltipProvider).Tooltip;
			// The window is a private field of ToolTip, read by reflection.
			return (Control)typeof(ToolTip).GetField("tooltip_window", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(tip);
		}

		[Fact]
		public void HoveringANodeShowsItsTextOrTheTooltipEventsInfoAfterTheDelayAtTheSetPosition()
		{
			using (var tree = CreateTree("First", "Second", "Third"))
			{
				tree.TooltipProvider.ShowDelay = 200;
				tree.Tooltips.Enabled = true;
				var raised = new List<Node>();
				// Records each node asked about, gives "Second" a TooltipInfo whose body is shown,
				// and cancels the tooltip of "Third".
				tree.TooltipPopup += (s, e) => { raised.Add(e.Node); if (e.Node.Text == "Second") e.Data = new TooltipInfo("Header", "Body", "Footer"); e.Cancel = e.Node.Text == "Third"; };
				Control window = TooltipWindow(tree);
				try
				{
					Park(tree);
					Point point = RowPoint(tree, tree.Nodes[0], 10);
					var watch = Stopwatch.StartNew();
					tree.HoverAt(point);
					Assert.True(WaitFor(() => window.Visible && window.Text == "First"), "no tooltip with the node's text");
					// At least the 200 ms ShowDelay passes between the hover and the tooltip
					// showing.
					Assert.True(watch.ElapsedMilliseconds >= 200, "shown before the delay: " + watch.ElapsedMilliseconds);
					// By default the tooltip sits 16 pixels right of and below the pointer, in
					// screen coordinates.
					Assert.Equal(tree.PointToScreen(new Point(point.X + 16, point.Y + 16)), window.Location);

					tree.Tooltips.Position = eTooltipPosition.UnderObject;
					tree.HoverAt(RowPoint(tree, tree.Nodes[1], 10));
					Assert.True(WaitFor(() => window.Visible && window.Text == "Body"), "no tooltip with the body of the event's TooltipInfo");
					Rectangle bounds = tree.GetNodeBounds(tree.Nodes[1]);
					// UnderObject puts the tooltip at the left end of the row's bottom edge.
					Assert.Equal(tree.PointToScreen(new Point(bounds.X, bounds.Bottom)), window.Location);
					Assert.Equal(new[] { tree.Nodes[0], tree.Nodes[1] }, raised);

					tree.HoverAt(RowPoint(tree, tree.Nodes[2], 10));
					Assert.True(WaitFor(() => !window.Visible), "Second's tooltip stays over Third, whose tooltip was cancelled");
					tree.HoverAt(RowPoint(tree, tree.Nodes[1], 10));
					Assert.True(WaitFor(() => window.Visible));

					tree.HideTooltip();
					// HideTooltip hides at once, without any wait.
					Assert.False(window.Visible);
				}
				finally
				{
					((TooltipProvider)tree.TooltipProvider).Tooltip.Dispose();
				}
			}
		}

		// --- Drag and drop ---

		private static DragTree CreateDragTree(params string[] texts)
		{
			var tree = new DragTree();
			foreach (string text in texts)
				tree.Nodes.Add(new Node(text));
			return tree;
		}

		private static string Order(IEnumerable<Node> nodes)
		{
			// Nested children are shown in brackets, e.g. "D,B(A),C".
			return string.Join(",", nodes.Select(n => n.Text + (n.Nodes.Count > 0 ? "(" + Order(n.Nodes) + ")" : "")));
		}

		// A point in the node's row at the given fraction of its height (drop position: < .3 before, > .7 after).
		private static Point At(FlexibleTreeView tree, Node node, float fraction)
		{
			Rectangle bounds = tree.GetNodeBounds(node);
			// A fraction of 0.5 gives Inside, 0.1 gives Before and 0.9 gives After.
			return new Point(bounds.X + 10, bounds.Y + (int)(bounds.Height * fraction));
		}

		[Fact]
		public void DroppingNodesMovesThemBeforeAfterOrIntoTheTargetAsTheDropPositionSays()
		{
			using (var tree = CreateDragTree("A", "B", "C", "D"))
			{
				tree.DragDropOptions.DropMarkColor = Color.Red;
				Node a = tree.Nodes[0], b = tree.Nodes[1], c = tree.Nodes[2], d = tree.Nodes[3];

				DataObject data = tree.DataOf(a);
				tree.Enter(data, At(tree, a, 0.5f));
				// A over C at 0.9 of its height is After C, so the drop gives "B,C,A,D".
				Assert.Equal(DragDropEffects.Move, tree.Over(data, At(tree, c, 0.9f)));
				Assert.Same(c, tree.DragDropState.TargetNode);
				Assert.Equal(eDropPosition.After, tree.DragDropState.Position);
				Rectangle row = tree.GetNodeBounds(c);
				using (Bitmap shot = tree.Snapshot())
					Assert.True(Pixels.Count(shot, new Rectangle(0, row.Bottom - 3, tree.Width, 6), Pixels.IsRed) > 20, "no drop mark under the target");
				tree.Drop(data, At(tree, c, 0.9f));
				Assert.Equal("B,C,A,D", Order(tree.Nodes));
				Assert.False(tree.DragDropState.IsDragging);

				data = tree.DataOf(d);
				tree.Enter(data, At(tree, d, 0.5f));
				// D at 0.1 of B's height is Before B, so the drop gives "D,B,C,A".
				Assert.Equal(DragDropEffects.Move, tree.Over(data, At(tree, b, 0.1f)));
				Assert.Equal(eDropPosition.Before, tree.DragDropState.Position);
				tree.Drop(data, At(tree, b, 0.1f));
				Assert.Equal("D,B,C,A", Order(tree.Nodes));

				data = tree.DataOf(a);
				tree.Enter(data, At(tree, a, 0.5f));
				Assert.Equal(DragDropEffects.Move, tree.Over(data, At(tree, b, 0.5f)));
				Assert.Equal(eDropPosition.Inside, tree.DragDropState.Position);
				row = tree.GetNodeBounds(b);
				using (Bitmap shot = tree.Snapshot())
					Assert.Equal(0, Pixels.Count(shot, new Rectangle(0, row.Y - 3, tree.Width, row.Height + 6), Pixels.IsRed));
				tree.Drop(data, At(tree, b, 0.5f));
				Assert.Equal("D,B(A),C", Order(tree.Nodes));
			}
		}

		[Fact]
		public void DraggingOverACollapsedNodeExpandsItAndOverTheLastRowScrollsTheTree()
		{
			using (var tree = CreateDragTree())
			{
				var parent = new Node("Parent");
				parent.Nodes.Add(new Node("Child"));
				tree.Nodes.Add(parent);
				for (int i = 0; i < 30; i++)
					tree.Nodes.Add(new Node("N" + i));
				// Expands after 50 ms under the drag; AutoCollapse off keeps Parent open once the
				// drag has moved on.
				tree.DragDropOptions.AutoExpandDelay = 50;
				tree.DragDropOptions.AutoCollapse = false;
				DataObject data = tree.DataOf(tree.Nodes[5]);

				tree.Enter(data, At(tree, tree.Nodes[5], 0.5f));
				tree.Over(data, At(tree, parent, 0.5f));
				// The node is not expanded at once, only once the delay has passed.
				Assert.False(parent.Expanded);
				Assert.True(WaitFor(() => parent.Expanded), "the node under the drag did not expand");

				// Two pixels above the bottom of the node area lies in the last visible row, where
				// the drag scrolls the tree.
				var point = new Point(20, tree.NodeDisplayRectangle.Bottom - 2);
				Node last = tree.GetNodeAt(point);
				tree.Over(data, point);
				Assert.Same(last, tree.DragDropState.TargetNode);
				Assert.True(WaitFor(() => tree.VertScrollBar.Value > 0), "the tree did not scroll under the drag");
				tree.Leave();
				Assert.False(tree.DragDropState.IsDragging);
			}
		}

		[Fact]
		public void TheDragEventsCanRefuseADrop()
		{
			using (var tree = CreateDragTree("A", "B", "C"))
			{
				Node a = tree.Nodes[0], b = tree.Nodes[1], c = tree.Nodes[2];
				// The handler refuses B, so the drag-over returns None and Drop turns into a
				// leave, leaving the order unchanged.
				tree.DragOver += (s, e) => { if (tree.DragDropState.TargetNode == b) e.Effect = DragDropEffects.None; };
				DataObject data = tree.DataOf(c);
				tree.Enter(data, At(tree, c, 0.5f));
				Assert.Equal(DragDropEffects.None, tree.Over(data, At(tree, b, 0.5f)));
				tree.Drop(data, At(tree, b, 0.5f));
				Assert.Equal("A,B,C", Order(tree.Nodes));

				// the control refuses a drop of a node into itself
				data = tree.DataOf(a);
				tree.Enter(data, At(tree, a, 0.5f));
				// No handler is involved here: A over its own middle is refused by the control.
				Assert.Equal(DragDropEffects.None, tree.Over(data, At(tree, a, 0.5f)));
				tree.Drop(data, At(tree, a, 0.5f));
				Assert.Equal("A,B,C", Order(tree.Nodes));
			}
		}

		// Mono's X11 drag loop ends at the release of the mouse button: queue one (Mono: XplatUI.PostMessage).
		private static void QueueButtonRelease(Control control)
		{
			Input.Post(control, Input.WM_LBUTTONUP, 0, Point.Empty);
		}

		[Fact]
		public void DraggingASelectedNodeWithTheMouseRaisesDragStartingAndStartsTheDragUnlessCancelled()
		{
			using (var tree = CreateDragTree("A", "B", "C"))
			{
				Node b = tree.Nodes[1];
				// First pass: the handler cancels, so DragStarting is raised with the selected
				// node as Item but no image is asked for.
				bool cancel = true;
				var starting = new List<DragStartingEventArgsEx>();
				int images = 0;
				tree.DragStarting += (s, e) => { starting.Add(e); e.Cancel = cancel; };
				tree.DragGetImage += (s, e) => images++;

				Point down = At(tree, b, 0.5f);
				tree.MouseDownAt(down);
				Assert.True(b.IsSelected);
				tree.MoveTo(new Point(down.X + 10, down.Y), MouseButtons.Left);
				Assert.Single(starting);
				Assert.Equal(new[] { b }, (IEnumerable<Node>)starting[0].Item);
				Assert.Equal(0, images);
				tree.MouseUpAt(down);

				cancel = false;
				bool? imageShown = null;
				// Second pass: the first drag-over queues a button release so the drag loop ends,
				// and records whether the content form is visible.
				tree.DragOver += (s, e) => { if (imageShown == null) QueueButtonRelease(tree); imageShown = tree.DragDropState.GetContentForm().Visible; };
				tree.MouseDownAt(down);
				tree.MoveTo(new Point(down.X + 10, down.Y), MouseButtons.Left);
				Assert.Equal(2, starting.Count);
				Assert.Equal(1, images);
				Assert.True(imageShown == true, "no drag image beside the pointer over the tree");
				// The drag ends over its start without a drop, so the order is unchanged.
				Assert.Equal("A,B,C", Order(tree.Nodes));
			}
		}

		[Fact]
		public void DoDragDropNodesTakesOnlySelectedNodes()
		{
			using (var tree = CreateDragTree("A", "B"))
			{
				// An unselected node is refused with an ArgumentException.
				Assert.Throws<ArgumentException>(() => tree.DoDragDropNodes(new[] { tree.Nodes[0] }, DragDropEffects.Move));
				int images = 0;
				tree.DragGetImage += (s, e) => images++;
				tree.Nodes[1].Select(false);
				QueueButtonRelease(tree);
				tree.DoDragDropNodes(new[] { tree.Nodes[1] }, DragDropEffects.Move);
				Assert.Equal(1, images);
			}
		}

		// --- Localisation ---

		[Fact]
		public void LocalizeTextReplacesTheTextsOfTheColumnMenuAndTheColumnChooser()
		{
			using (var tree = new TestTree())
			{
				tree.Columns.Add(new TreeColumn("Name", 120));
				tree.Columns.Add(new TreeColumn("Other", 100));
				tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
				tree.Nodes.Add(new Node("a"));
				// Each localized text shows its resource key and its default text, so the
				// assertion tells which key produced which item.
				tree.LocalizeText += (s, e) => e.LocalizedText = "L " + e.Resource + " (" + e.DefaultValue + ")";
				ColumnMenuShowingEventArgs menu = null;
				// Cancelling keeps the menu from showing, while the arguments still carry the
				// built menu.
				tree.ColumnMenuShowing += (s, e) => { menu = e; e.Cancel = true; };

				// Thirty pixels into the second column's header at half the header's height.
				var header = new Point(tree.Columns[1].Bounds.StartPos + 30, tree.ColumnHeaderHeight / 2);
				tree.MoveTo(header);
				tree.ClickAt(header, MouseButtons.Right);
				Assert.NotNull(menu);
				string[] texts = menu.Menu.Items.Cast<ToolStripItem>().Where(i => !(i is ToolStripSeparator)).Select(i => i.Text).ToArray();
				Assert.Equal(new[]
				{
					"L ColumnMenuSortAsc (Sort Ascending)", "L ColumnMenuSortDesc (Sort Descending)", "L ColumnMenuClearSorting (Clear Sorting)",
					"L ColumnMenuClearAllSorting (Clear All Sorting)", "L ColumnMenuFitColumn (Best Fit)", "L ColumnMenuFitAllColumns (Best Fit (all columns))",
					"L ColumnMenuAutoFitColumns (Auto Fit Columns)", "Name", "Other", "L ColumnMenuColumnChooser (Column Chooser)",
				}, texts);

				// the menu's Column Chooser item opens the chooser (a dialog): read its texts and close it
				var chooser = new List<string>();
				EventHandler idle = null;
				// Runs on idle while the chooser dialog is open: it unsubscribes, records the
				// caption and button texts, and closes the form so that PerformClick returns.
				idle = (s, e) =>
				{
					Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is ColumnChooseForm && f.Visible);
					if (form == null) return;
					Application.Idle -= idle;
					chooser.Add(form.Text);
					chooser.AddRange(form.Controls.OfType<Button>().Select(b => b.Text));
					form.Close();
				};
				Application.Idle += idle;
				try
				{
					// The last item is the Column Chooser item.
					menu.Menu.Items.Cast<ToolStripItem>().Last().PerformClick();
				}
				finally
				{
					// Unsubscribed again in case the chooser never appeared.
					Application.Idle -= idle;
					menu.Menu.Dispose();
				}
				Assert.Equal(new[]
				{
					"L ColumnChooserCaption (Column Chooser)", "L ColumnChooserMoveUp (Move Up)", "L ColumnChooserMoveDown (Move Down)",
					"L ColumnChooserShowColumn (Show Column)", "L ColumnChooserHideColumn (Hide Column)", "L ColumnChooserOkButton (OK)",
				}, chooser);
			}
		}
	}
}
