/*
 * Tests each node control type by building a small TestTree with only the controls under test,
 * adding nodes, and then clicking, snapshotting or measuring cells. ValueNode supplies extra
 * properties that controls bind to by name through DataFieldName and the other data-field
 * settings. Pixel checks run Pixels helpers over a snapshot, restricted to the rectangle the
 * control reports from GetBounds for a node, and come after Application.DoEvents so that layout
 * and painting have run. Controls that depend on the caller are tested by handling the tree's
 * measure, paint, filter, link and popup events, checking both what the handler received and what
 * it caused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Controls.ControlContainer;
using QuataVik.FlexibleTreeView.Drawing.Animations;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	// Nodes with the values the node controls below are bound to.
	public class ValueNode : Node
	{
		public ValueNode(string text) : base(text) { }
		public string Link { get; set; }
		public string Description { get; set; }
		public Image Picture { get; set; }
		/// <summary>
		/// Typed as object so it can hold a SequenceImageAnimation, not only an Image.
		/// </summary>
		public object Animation { get; set; }
		public int Value { get; set; }
		public int Low { get; set; }
		public int High { get; set; }
		public Color Mark { get; set; }
		/// <summary>
		/// Holds the hosted control wrapper; the container facts check that the tree shows it,
		/// moves it and hides it.
		/// </summary>
		public ControlContainer Control { get; set; }
	}

	public class NodeControlTests
	{
		private static Point Center(Rectangle r)
		{
			// Uses integer halves: a 16 by 16 cell at 0,0 has its centre at 8,8.
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		private static int RedInCell(TestTree tree, NodeControl control, Node node)
		{
			// Pumps messages first so any pending layout or repaint shows in the snapshot, then
			// counts red pixels only inside the control's cell for that node.
			Application.DoEvents();
			using (var shot = tree.Snapshot())
				return Pixels.Count(shot, control.GetBounds(node), Pixels.IsRed);
		}

		// --- NodeCheckBox ---

		[Fact]
		public void CheckBoxClickTogglesTheNodeCheckState()
		{
			using (var tree = new TestTree())
			{
				var box = new NodeCheckBox();
				tree.NodeControls.Add(box);
				tree.NodeControls.Add(new NodeTextBox());
				var node = new Node("One");
				tree.Nodes.Add(node);
				Application.DoEvents();

				// The bounds are read after DoEvents so the cell has its laid-out position.
				Point cell = Center(box.GetBounds(node));
				tree.ClickAt(cell);
				Assert.Equal(eCheckState.Checked, node.CheckState);
				tree.ClickAt(cell);
				Assert.Equal(eCheckState.Unchecked, node.CheckState);
			}
		}

		[Fact]
		public void CheckBoxDrawsTheThirdStateOnlyWithThreeCheckStateAndAClickLeavesIt()
		{
			using (var tree = new TestTree())
			{
				var box = new NodeCheckBox();
				tree.NodeControls.Add(box);
				var two = new Node("Two");
				var three = new Node("Three") { ThreeCheckState = true };
				var on = new Node("On") { Checked = true };
				tree.Nodes.Add(two);
				tree.Nodes.Add(three);
				tree.Nodes.Add(on);
				// Without ThreeCheckState, setting Unknown falls back to Unchecked; with it,
				// Unknown is kept.
				two.CheckState = eCheckState.Unknown;
				three.CheckState = eCheckState.Unknown;
				Assert.Equal(eCheckState.Unchecked, two.CheckState);
				Assert.Equal(eCheckState.Unknown, three.CheckState);

				Application.DoEvents();
				using (var shot = tree.Snapshot())
				{
					// grey ink, with black ink weighted above it: the grey mark of the third state sets it apart from the black tick
					Func<Node, int> ink = n => Pixels.Count(shot, box.GetBounds(n), c => c.GetBrightness() < 0.8f) + 1000 * Pixels.CountDark(shot, box.GetBounds(n));
					// For example, a cell with 4 dark pixels and 30 pixels below 0.8 brightness
					// scores 4030, so any black outweighs any amount of grey.
					Assert.True(ink(on) > ink(two), "checked " + ink(on) + ", unchecked " + ink(two));
					Assert.NotEqual(ink(two), ink(three));
					Assert.NotEqual(ink(on), ink(three));
				}

				// A click on the third state moves to Unchecked, not Checked.
				tree.ClickAt(Center(box.GetBounds(three)));
				Assert.Equal(eCheckState.Unchecked, three.CheckState);
			}
		}

		[Fact]
		public void CheckingAParentChecksItsChildrenAndAMixedSetMakesItIndeterminate()
		{
			using (var tree = new TestTree())
			{
				var box = new NodeCheckBox();
				tree.NodeControls.Add(box);
				tree.NodeControls.Add(new NodeTextBox());
				// ManualChangeAllowed together with ThreeCheckState lets the parent's box be
				// clicked and also show a mixed state taken from its children.
				var parent = new Node("Parent") { ThreeCheckState = true, InteractiveCheckMode = eInteractiveCheckMode.ManualChangeAllowed };
				var first = new Node("First");
				var second = new Node("Second");
				var third = new Node("Third");
				parent.Nodes.Add(first);
				parent.Nodes.Add(second);
				parent.Nodes.Add(third);
				tree.Nodes.Add(parent);
				parent.Expanded = true;
				Application.DoEvents();
				string raised = "";
				// Only the parent's own changes are logged, so the string shows whether the
				// cascade to the children raised it again.
				tree.NodeCheckStateChanged += (sender, n) => { if (n == parent) raised += n.CheckState + ";"; };

				tree.ClickAt(Center(box.GetBounds(parent)));
				Assert.Equal(eCheckState.Checked, parent.CheckState);
				Assert.Equal(eCheckState.Checked, first.CheckState);
				Assert.Equal(eCheckState.Checked, second.CheckState);
				Assert.Equal("Checked;", raised); // the children's changes don't re-evaluate the parent while it sets them

				tree.ClickAt(Center(box.GetBounds(first)));
				Assert.Equal(eCheckState.Unchecked, first.CheckState);
				// One unchecked child among checked ones makes the parent Unknown.
				Assert.Equal(eCheckState.Unknown, parent.CheckState);

				parent.Nodes.Remove(first); // the parent is re-evaluated without the removed child
				Assert.Equal(eCheckState.Checked, parent.CheckState);

				Application.DoEvents();
				// DoEvents runs first because removing First moved the rows; once both remaining
				// children are unchecked, the parent follows them to Unchecked.
				tree.ClickAt(Center(box.GetBounds(second)));
				tree.ClickAt(Center(box.GetBounds(third)));
				Assert.Equal(eCheckState.Unchecked, parent.CheckState);
			}
		}

		[Fact]
		public void RadioButtonsKeepOneCheckedAmongSiblings()
		{
			using (var tree = new TestTree())
			{
				var box = new NodeCheckBox();
				tree.NodeControls.Add(box);
				// Both radio nodes are siblings: checking B unchecks A, and clicking the checked B
				// leaves it checked.
				var a = new Node("A") { CheckType = eCheckType.RadioButton };
				var b = new Node("B") { CheckType = eCheckType.RadioButton };
				tree.Nodes.Add(a);
				tree.Nodes.Add(b);
				Application.DoEvents();

				tree.ClickAt(Center(box.GetBounds(a)));
				Assert.True(a.Checked);
				tree.ClickAt(Center(box.GetBounds(b)));
				Assert.True(b.Checked);
				Assert.False(a.Checked);
				tree.ClickAt(Center(box.GetBounds(b)));
				Assert.True(b.Checked);
			}
		}

		[Fact]
		public void CheckStateChangingEventCanCancelTheClick()
		{
			using (var tree = new TestTree())
			{
				var box = new NodeCheckBox();
				tree.NodeControls.Add(box);
				var node = new Node("One");
				tree.Nodes.Add(node);
				Application.DoEvents();
				eCheckState? proposed = null;
				// The handler records the proposed state and cancels, so the click is seen but the
				// node stays Unchecked.
				tree.NodeCheckStateChanging += (sender, e) => { proposed = e.NewCheckState; e.Cancel = true; };

				tree.ClickAt(Center(box.GetBounds(node)));
				Assert.Equal(eCheckState.Checked, proposed);
				Assert.Equal(eCheckState.Unchecked, node.CheckState);
			}
		}

		// --- text controls ---

		[Fact]
		public void TextBoxDrawsTheBoundTextAndReadsHtmlAsMarkup()
		{
			using (var tree = new TestTree())
			{
				var plain = new NodeTextBox();
				// The second text box binds to Description and parses it as HTML, while the first
				// draws the node's text here.
				var html = new NodeTextBox { SupportHtml = true, DataFieldName = "Description" };
				tree.NodeControls.Add(plain);
				tree.NodeControls.Add(html);
				var node = new ValueNode("Plain text") { Description = "<b>Bold</b>" };
				tree.Nodes.Add(node);
				Application.DoEvents();

				using (var shot = tree.Snapshot())
				{
					Assert.True(Pixels.CountDark(shot, plain.GetBounds(node)) > 10);
					Assert.True(Pixels.CountDark(shot, html.GetBounds(node)) > 10, "no HTML text drawn");
				}
				// With markup support the tags are not measured as text, so turning it off must
				// widen the cell by more than 10 pixels.
				int markupWidth = html.GetBounds(node).Width;
				html.SupportHtml = false;
				Application.DoEvents();
				Assert.True(html.GetBounds(node).Width > markupWidth + 10, "the tags were measured as text");
			}
		}

		[Fact]
		public void TextBoxWrapsLongTextIntoATallerRow()
		{
			using (var tree = new TestTree())
			{
				// The 80-pixel column forces the eight words onto several lines once word wrap is
				// on, and AutoNodeHeight lets the row grow past twice its one-line height.
				tree.Columns.Add(new TreeColumn("Name", 80));
				var text = new NodeTextBox { ColumnId = 0 };
				tree.NodeControls.Add(text);
				tree.Options.Node.AutoNodeHeight = true;
				var node = new Node("one two three four five six seven eight");
				tree.Nodes.Add(node);
				Application.DoEvents();
				int height = tree.GetNodeBounds(node).Height;

				text.TextWrapMode = eTextWrapMode.WordWrap;
				Application.DoEvents();
				Assert.True(tree.GetNodeBounds(node).Height > height * 2);
			}
		}

		[Fact]
		public void LinkClickRaisesTheLinkEventWithItsAddress()
		{
			using (var tree = new TestTree())
			{
				var link = new NodeLink();
				tree.NodeControls.Add(link);
				var node = new ValueNode("Home") { Link = "http://example.org/" };
				tree.Nodes.Add(node);
				Application.DoEvents();
				string clicked = null;
				// No DataFieldName is set on the link control, yet the event reports the node's
				// Link value, which the assertion below compares.
				tree.LinkClicked += (sender, e) => clicked = e.Link;

				using (var shot = tree.Snapshot())
					Assert.True(Pixels.Count(shot, link.GetBounds(node), c => c.GetBrightness() < 0.8f) > 10, "no link text drawn");
				tree.ClickAt(Center(link.GetBounds(node)));
				Assert.Equal("http://example.org/", clicked);
			}
		}

		// --- images, bars, lines ---

		[Fact]
		public void ImageDrawsTheNodesImage()
		{
			using (var tree = new TestTree())
			{
				var image = new NodeImage { DataFieldName = "Picture" };
				tree.NodeControls.Add(image);
				// Pixels.Solid makes a single-colour image; the node without a picture must get a
				// cell under 5 pixels wide.
				var withImage = new ValueNode("A") { Picture = Pixels.Solid(Color.Red) };
				var without = new ValueNode("B");
				tree.Nodes.Add(withImage);
				tree.Nodes.Add(without);

				Assert.True(RedInCell(tree, image, withImage) > 50);
				Assert.True(image.GetBounds(without).Width < 5);
			}
		}

		[Fact]
		public void ImageWithStateImagesShowsTheExpandedOrCollapsedImage()
		{
			using (var tree = new TestTree())
			{
				tree.StateImages.GroupCollapsed = Pixels.Solid(Color.Red);
				tree.StateImages.GroupExpanded = Pixels.Solid(Color.Blue);
				var image = new NodeImage { UseStateImages = true };
				tree.NodeControls.Add(image);
				var group = new Node("Group");
				group.Nodes.Add(new Node("Child"));
				tree.Nodes.Add(group);

				// The collapsed group shows the GroupCollapsed image (red), and after expanding it
				// shows GroupExpanded (blue).
				Assert.True(RedInCell(tree, image, group) > 50);
				group.Expanded = true;
				Application.DoEvents();
				using (var shot = tree.Snapshot())
					Assert.True(Pixels.Count(shot, image.GetBounds(group), Pixels.IsBlue) > 50);
			}
		}

		[Fact]
		public void ImageAnimationShowsTheFramesInTurn()
		{
			using (var tree = new TestTree())
			{
				// The frame shown in any one snapshot depends on timing, so the loop polls for up
				// to three seconds until both colours have been seen.
				var image = new NodeImage { DataFieldName = "Animation", SupportAnimation = true, AnimationDelay = 20 };
				tree.NodeControls.Add(image);
				var node = new ValueNode("A") { Animation = new SequenceImageAnimation(new[] { Pixels.Solid(Color.Red), Pixels.Solid(Color.Blue) }) };
				tree.Nodes.Add(node);
				Application.DoEvents();

				bool red = false, blue = false;
				DateTime end = DateTime.Now.AddSeconds(3);
				while (!(red && blue) && DateTime.Now < end)
				{
					Application.DoEvents();
					using (var shot = tree.Snapshot())
					{
						Rectangle cell = image.GetBounds(node);
						red |= Pixels.Count(shot, cell, Pixels.IsRed) > 50;
						blue |= Pixels.Count(shot, cell, Pixels.IsBlue) > 50;
					}
				}
				Assert.True(red && blue, "red " + red + ", blue " + blue);
			}
		}

		[Fact]
		public void ProgressBarFillsItsBarByTheValueBetweenMinAndMax()
		{
			using (var tree = new TestTree())
			{
				// Min and max come from Low and High, so with 10 to 20 the values 10, 15 and 20
				// give empty, half and full bars; pixels below 0.85 brightness count as fill and
				// must grow in that order.
				var bar = new NodeProgressBar { ValueDataFieldName = "Value", MinValueDataFieldName = "Low", MaxValueDataFieldName = "High", Size = new Size(100, 16) };
				tree.NodeControls.Add(bar);
				var empty = new ValueNode("A") { Value = 10, Low = 10, High = 20 };
				var half = new ValueNode("B") { Value = 15, Low = 10, High = 20 };
				var full = new ValueNode("C") { Value = 20, Low = 10, High = 20 };
				tree.Nodes.Add(empty);
				tree.Nodes.Add(half);
				tree.Nodes.Add(full);
				Application.DoEvents();

				using (var shot = tree.Snapshot())
				{
					Func<Node, int> filled = n => Pixels.Count(shot, bar.GetBounds(n), c => c.GetBrightness() < 0.85f);
					Assert.True(filled(empty) < filled(half), "empty " + filled(empty) + ", half " + filled(half));
					Assert.True(filled(half) < filled(full), "half " + filled(half) + ", full " + filled(full));
				}
			}
		}

		[Fact]
		public void MarkerDrawsAColouredLineAtTheCellsLeft()
		{
			using (var tree = new TestTree())
			{
				// The strip checked below is 6 pixels wide for a 3-pixel marker, and the node with
				// no Mark colour must have no red in that strip.
				var marker = new NodeMarker { DataFieldName = "Mark", MarkerWidth = 3 };
				tree.NodeControls.Add(marker);
				tree.NodeControls.Add(new NodeTextBox());
				var marked = new ValueNode("A") { Mark = Color.Red };
				var plain = new ValueNode("B");
				tree.Nodes.Add(marked);
				tree.Nodes.Add(plain);
				Application.DoEvents();

				// the marker line runs down the left edge of the row
				Func<Node, Rectangle> edge = n => new Rectangle(0, tree.GetNodeBounds(n).Y, 6, tree.GetNodeBounds(n).Height);
				using (var shot = tree.Snapshot())
				{
					Assert.True(Pixels.Count(shot, edge(marked), Pixels.IsRed) > 20);
					Assert.Equal(0, Pixels.Count(shot, edge(plain), Pixels.IsRed));
				}
			}
		}

		[Fact]
		public void SeparatorDrawsALineAcrossTheNode()
		{
			using (var tree = new TestTree())
			{
				var separator = new NodeSeparator();
				tree.NodeControls.Add(separator);
				// A node with empty text; the separator cell must span more than half the tree's
				// width, with more pixels darker than 0.9 brightness than half the cell width.
				var node = new Node("");
				tree.Nodes.Add(node);
				Application.DoEvents();

				Rectangle cell = separator.GetBounds(node);
				Assert.True(cell.Width > tree.Width / 2);
				using (var shot = tree.Snapshot())
					Assert.True(Pixels.Count(shot, cell, c => c.GetBrightness() < 0.9f) > cell.Width / 2);
			}
		}

		[Fact]
		public void PaintBoxAsksTheCallerToMeasureAndPaint()
		{
			using (var tree = new TestTree())
			{
				var box = new NodePaintBox();
				tree.NodeControls.Add(box);
				var node = new Node("A");
				tree.Nodes.Add(node);
				// The measured 30 by 14 size sets the cell width, and the paint handler fills the
				// cell red, so over 200 of at most 420 pixels must be red.
				tree.MeasureNodeControl += (sender, e) => e.Size = new Size(30, 14);
				var painted = new System.Collections.Generic.List<Node>();
				tree.PaintNodeControl += (sender, e) =>
				{
					painted.Add(e.Node);
					e.Context.Graphics.FillRectangle(Brushes.Red, e.Context.Bounds);
				};
				tree.Nodes.Add(new Node("B"));

				Assert.Equal(30, box.GetBounds(node).Width);
				Assert.True(RedInCell(tree, box, node) > 200);
				Assert.Contains(node, painted);
			}
		}

		[Fact]
		public void PlusMinusClickExpandsAndCollapsesTheNode()
		{
			using (var tree = new TestTree())
			{
				var plusMinus = new NodePlusMinus();
				tree.NodeControls.Add(plusMinus);
				tree.NodeControls.Add(new NodeTextBox());
				var parent = new Node("Parent");
				parent.Nodes.Add(new Node("Child"));
				tree.Nodes.Add(parent);
				Application.DoEvents();

				Point sign = Center(plusMinus.GetBounds(parent));
				tree.ClickAt(sign);
				Assert.True(parent.Expanded);
				tree.ClickAt(sign);
				Assert.False(parent.Expanded);
			}
		}

		// --- expandable controls ---

		[Fact]
		public void ExpandableTextBoxShowsTheDescriptionUnderTheTitleOfTheFocusedNode()
		{
			using (var tree = new TestTree())
			{
				// The title comes from Text; the cell must grow by more than 5 pixels only after
				// the click has focused the node.
				var box = new NodeExpandableTextBox { DataFieldName = "Text" };
				tree.NodeControls.Add(box);
				var node = new ValueNode("Title") { Description = "A longer description" };
				tree.Nodes.Add(node);
				tree.Nodes.Add(new ValueNode("Other"));
				Application.DoEvents();
				int collapsed = box.GetBounds(node).Height;

				tree.ClickAt(Center(box.GetBounds(node)));
				Application.DoEvents();
				Assert.True(node.IsFocused);
				Assert.True(box.GetBounds(node).Height > collapsed + 5);
			}
		}

		[Fact]
		public void ExpandablePanelAsksTheCallerForItsArea()
		{
			using (var tree = new TestTree())
			{
				// The custom area is measured at 60 by 40, so the cell must be at least 40 plus
				// one font height tall, and over 1800 red pixels (60 by 30) show that most of the
				// area was painted.
				var panel = new NodeExpandablePanel { DataFieldName = "Text", AutoExpand = false };
				tree.NodeControls.Add(panel);
				tree.Options.Node.AutoNodeHeight = true;
				var node = new Node("Title");
				tree.Nodes.Add(node);
				var painted = new System.Collections.Generic.List<Node>();
				tree.MeasureNodeControlCustomArea += (sender, e) => e.Size = new Size(60, 40);
				tree.PaintNodeControlCustomArea += (sender, e) =>
				{
					painted.Add(e.Node);
					e.Context.Graphics.FillRectangle(Brushes.Red, e.Context.Bounds);
				};
				tree.Nodes.Add(new Node("Other"));

				Assert.True(RedInCell(tree, panel, node) > 60 * 30);
				Assert.Contains(node, painted);
				Assert.True(panel.GetBounds(node).Height >= 40 + tree.Font.Height);
			}
		}

		// --- hosted controls ---

		[Fact]
		public void ControlContainerHostsAControlInTheNodeCellMovesAndHidesItAsTheNodeScrolls()
		{
			// A 300 by 120 tree with 34 rows can scroll; the host node sits at row 3.
			using (var tree = new TestTree(300, 120))
			{
				var host = new NodeControlContainer();
				tree.NodeControls.Add(new NodeTextBox());
				tree.NodeControls.Add(host);
				for (int i = 0; i < 3; i++) tree.Nodes.Add(new ValueNode("Row " + i));
				var node = new ValueNode("Host");
				var button = new Button { Text = "Go", Size = new Size(60, 22) };
				node.Control = new ControlContainer("go", node, button);
				tree.Nodes.Add(node);
				for (int i = 0; i < 30; i++) tree.Nodes.Add(new ValueNode("Row " + i));
				Application.DoEvents();
				// Refresh paints synchronously before the container's parent, visibility and
				// position are checked.
				tree.Refresh();

				ControlContainer container = node.Control;
				Assert.Same(tree, container.Parent);
				Assert.True(container.Visible);
				Assert.True(host.GetBounds(node).IntersectsWith(container.Bounds), host.GetBounds(node) + " / " + container.Bounds);
				int top = container.Top;

				// Scrolling row 6 into view moves the container up while it stays over its cell;
				// scrolling to row 25 takes row 3 out of view, and the container is hidden.
				tree.Nodes[6].EnsureVisible();
				tree.Refresh();
				Assert.True(container.Visible);
				Assert.True(container.Top < top, "top " + top + " -> " + container.Top);
				Assert.True(host.GetBounds(node).IntersectsWith(container.Bounds), host.GetBounds(node) + " / " + container.Bounds);

				tree.Nodes[25].EnsureVisible();
				tree.Refresh();
				Assert.False(container.Visible);
			}
		}

		[Fact]
		public void ExpandableControlContainerShowsItsControlUnderTheTitleOfTheFocusedNode()
		{
			using (var tree = new TestTree())
			{
				// The expandable container keeps its control hidden until a click focuses the
				// node, then shows it as a child of the tree.
				var host = new NodeExpandableControlContainer { DataFieldName = "Text" };
				tree.NodeControls.Add(host);
				tree.Options.Node.AutoNodeHeight = true;
				var node = new ValueNode("Title");
				var box = new TextBox { Size = new Size(80, 20) };
				node.Control = new ControlContainer("box", node, box);
				tree.Nodes.Add(node);
				tree.Nodes.Add(new ValueNode("Other"));
				Application.DoEvents();
				tree.Refresh();
				Assert.False(node.Control.Visible);

				tree.ClickAt(Center(host.GetBounds(node)));
				tree.Refresh();
				Assert.True(node.Control.Visible);
				Assert.Same(tree, node.Control.Parent);
			}
		}

		[Fact]
		public void PopupContainerOpensTheCallersPopupOnAClick()
		{
			// Declared outside the using block so the popup window's disposal can be checked after
			// the tree is disposed.
			Control window;
			using (var tree = new TestTree())
			{
				var popup = new NodePopupContainer();
				tree.NodeControls.Add(new NodeTextBox());
				tree.NodeControls.Add(popup);
				tree.MeasureNodeControl += (sender, e) => e.Size = new Size(20, 14);
				var node = new Node("A");
				tree.Nodes.Add(node);
				Application.DoEvents();
				var content = new Label { Text = "Popup", Size = new Size(100, 60) };
				Node shown = null;
				int hidden = 0;
				// The showing handler supplies the content: the first click opens it, a second
				// click closes it (one hide), a third reopens it in the same window, and
				// ClosePopup closes it again (two hides).
				tree.NodeControlPopupShowing += (sender, e) => e.PopupContent = content;
				tree.NodeControlPopupShown += (sender, e) => shown = e.Node;
				tree.NodeControlPopupHide += (sender, e) => hidden++;

				tree.ClickAt(Center(popup.GetBounds(node)));
				Application.DoEvents();
				Assert.Same(node, shown);
				Assert.True(content.Visible);
				window = content.Parent;
				tree.ClickAt(Center(popup.GetBounds(node)));
				Assert.Equal(1, hidden);
				tree.ClickAt(Center(popup.GetBounds(node)));
				Assert.Same(window, content.Parent);
				popup.ClosePopup();
				Application.DoEvents();
				Assert.Equal(2, hidden);
				// The label is disposed here; the window that held it must still be disposed
				// together with the tree.
				content.Dispose();
			}
			Assert.True(window.IsDisposed, "the popup window outlives the tree");
		}

		// --- NodeControlFilter ---

		[Fact]
		public void ControlFilterShowsOrHidesAControlPerNode()
		{
			using (var tree = new TestTree())
			{
				var box = new NodeCheckBox();
				tree.NodeControls.Add(box);
				tree.NodeControls.Add(new NodeTextBox());
				var shown = new Node("Shown");
				var hidden = new Node("Hidden");
				tree.Nodes.Add(shown);
				tree.Nodes.Add(hidden);
				// In Static mode, visibility comes from per-node, per-control entries in
				// NodeControlFilter, and a hidden control reports empty bounds.
				tree.Options.NodeControl.NodeControlFilterMode = eNodeControlFilterMode.Static;

				tree.NodeControlFilter[hidden, box] = eNodeControlVisibility.Hidden;
				Application.DoEvents();
				Assert.False(box.GetBounds(shown).IsEmpty);
				Assert.True(box.GetBounds(hidden).IsEmpty);

				// shown in one node only: hidden in every other
				tree.NodeControlFilter.Clear();
				tree.NodeControlFilter[hidden, box] = eNodeControlVisibility.VisibleForThisNodeOnly;
				Application.DoEvents();
				Assert.True(box.GetBounds(shown).IsEmpty);
				Assert.False(box.GetBounds(hidden).IsEmpty);

				// the caller decides per node in the FilterNodeControl event
				tree.Options.NodeControl.NodeControlFilterMode = eNodeControlFilterMode.Dynamic;
				// Returning Unknown for every node except Shown leaves the box visible on Hidden,
				// as the checks below confirm.
				tree.FilterNodeControl += (sender, e) =>
					e.ControlVisibility = e.Node == shown ? eNodeControlVisibility.Hidden : eNodeControlVisibility.Unknown;
				tree.Refresh();
				Assert.True(box.GetBounds(shown).IsEmpty);
				Assert.False(box.GetBounds(hidden).IsEmpty);
			}
		}
	}
}
