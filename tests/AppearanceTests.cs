/*
 * Pixel-level tests of a tree view's appearance: each builds a tree with one 200-pixel Name
 * column, changes themes, colours, node styles, background or HTML node text, then reads pixels
 * from a Snapshot bitmap and checks the raised events. The helpers turn node bounds into sample
 * points and areas: Text spans the first column right of the node's start, RowColour samples
 * x=180, SwatchOf locates the colour cell beyond x=200. The theme test resets the global theme in
 * a finally block so it does not leak into other tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Text.Html;
using QuataVik.FlexibleTreeView.Themes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	// Themes, colours, node styles, background and HTML text, as a program sets them and the user sees them.
	public class AppearanceTests
	{
		[Fact]
		public void OwnAndGlobalThemeSwitchRepaintWithThatThemesColoursAndRaiseTheThemeEvents()
		{
			using (var tree = CreateTree("Alpha", "Beta"))
			{
				tree.Focus();
				tree.SelectedNode = tree.Nodes[0];
				// The row point sits on the first node's middle line; the header point at y=5 is
				// where the test expects the column header gradient.
				Point row = new Point(150, Middle(tree, tree.Nodes[0]).Y), header = new Point(100, 5);
				var events = new List<string>();
				tree.ThemeManagerChanging += sender => events.Add("changing");
				tree.ThemeManagerChanged += sender => events.Add("changed");
				bool invalidated = false;
				tree.Invalidated += (sender, e) => invalidated = true;
				// Under the System theme the selected, focused row is exactly
				// SystemColors.Highlight; the header pixel is kept to compare after the round
				// trip.
				Assert.Equal(SystemColors.Highlight.ToArgb(), PixelAt(tree, row).ToArgb());
				Color systemHeader = PixelAt(tree, header);

				// The control's own theme.
				tree.Theme = eVisualTheme.Office2007Blue;
				// One theme change raises Changing before Changed, once each, and invalidates the
				// control.
				Assert.Equal(new[] { "changing", "changed" }, events);
				Assert.True(invalidated);
				ColorCollection office = ThemeManager.Office2007BlueThemeManager.Colors;
				// Gradient fills are checked per channel between the gradient's top and bottom
				// colours, allowing 2 either way.
				AssertWithin(office.Gradients[eColorGradient.FocusedNodeBkgnd], PixelAt(tree, row));
				AssertWithin(office.Gradients[eColorGradient.ColumnHeaderBkgndEnabled], PixelAt(tree, header));
				tree.Theme = eVisualTheme.System;
				Assert.Equal(SystemColors.Highlight.ToArgb(), PixelAt(tree, row).ToArgb());

				// The global theme, which a tree without its own follows.
				tree.Theme = eVisualTheme.Global;
				// Cleared so the next assertion sees only the events caused by the global switch.
				events.Clear();
				try
				{
					// ActiveTheme is static state shared by every tree following the Global theme,
					// hence the reset in finally.
					ThemeManager.ActiveTheme = eVisualTheme.Office2007Blue;
					Assert.Equal(new[] { "changing", "changed" }, events);
					AssertWithin(office.Gradients[eColorGradient.FocusedNodeBkgnd], PixelAt(tree, row));
				}
				finally
				{
					ThemeManager.ActiveTheme = eVisualTheme.System;
				}
				Assert.Equal(SystemColors.Highlight.ToArgb(), PixelAt(tree, row).ToArgb());
				// After the reset both the row and the header return to their first System colours
				// exactly.
				Assert.Equal(systemHeader, PixelAt(tree, header));
			}
		}

		[Fact]
		public void ColoursAndGradientsSetInColorsAreDrawnWhereTheirElementIsAndRaiseColorChanged()
		{
			using (var tree = CreateTree("Alpha", "Beta", "Gamma"))
			{
				var changed = new List<int>();
				// ColorChanged hands the colour id as an int, so the assertions cast eColor values
				// to int.
				tree.Colors.ColorChanged += (sender, id) => changed.Add(id);
				tree.Colors[eColor.NodeLine] = Color.Red;
				tree.Colors[eColor.TextEnabled] = Color.Blue;
				// The even-row stripe is only drawn with odd/even highlighting switched on.
				tree.Options.Appearance.HighlightOddEvenRows = true;
				var stripe = new ColorGradient(Color.Lime);
				stripe.Set(Color.Lime, Color.Green);
				tree.Colors.Gradients[eColorGradient.EvenRowBkgnd] = stripe;

				Assert.Contains((int)eColor.NodeLine, changed);
				Assert.Contains((int)eColor.TextEnabled, changed);
				using (Bitmap bitmap = tree.Snapshot())
				{
					Rectangle first = tree.GetNodeBounds(tree.Nodes[0]), second = tree.GetNodeBounds(tree.Nodes[1]);
					// The first 20 pixels of row 0 hold the tree lines; more than 3 red pixels are
					// required.
					Assert.True(Pixels.Count(bitmap, new Rectangle(0, first.Y, 20, first.Height), Pixels.IsRed) > 3, "tree lines not drawn in the NodeLine colour");
					Assert.True(Pixels.Count(bitmap, new Rectangle(20, second.Y, 100, second.Height), Pixels.IsBlue) > 10, "text not drawn in the TextEnabled colour");
					// Row 0 is even: the stripe runs from lime at its top to green at its bottom; row 1 keeps the white back.
					Color top = bitmap.GetPixel(200, first.Y + 1), bottom = bitmap.GetPixel(200, first.Bottom - 2);
					Assert.True(top.G > bottom.G + 40 && top.R < 60 && bottom.R < 60, "even row stripe gradient not drawn: " + top + " " + bottom);
					// Row 1 is odd, so at x=200 its middle stays the plain white background.
					Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(200, second.Y + second.Height / 2).ToArgb());
				}
			}
		}

		[Fact]
		public void BackgroundGradientWallpaperAndWatermarkAreDrawn()
		{
			using (var tree = CreateTree("Alpha"))
			using (var wallpaper = Pixels.Solid(Color.Blue))
			using (var watermark = Pixels.Solid(Color.Magenta))
			{
				var gradient = new ColorGradient(Color.Yellow);
				gradient.Set(Color.Yellow, Color.Red);
				tree.Background.Color = gradient;
				tree.Background.Wallpaper.Image = wallpaper;
				tree.Background.Wallpaper.Layout = eImageLayout.Normal;
				tree.Background.Wallpaper.Align = ContentAlignment.BottomRight;
				tree.Background.Watermark.Image = watermark;
				tree.Background.Watermark.Layout = eImageLayout.Normal;
				tree.Background.Watermark.Align = ContentAlignment.MiddleCenter;

				Rectangle area = tree.NodeDisplayRectangle;
				using (Bitmap bitmap = tree.Snapshot())
				{
					// The samples avoid the bottom-right wallpaper and the centred watermark;
					// yellow to red keeps red high while green drops by more than 100.
					Color top = bitmap.GetPixel(300, area.Y + 30), bottom = bitmap.GetPixel(30, area.Bottom - 30);
					Assert.True(top.R > 240 && top.G > 180 && top.B < 40, "gradient top " + top);
					Assert.True(bottom.R > 240 && bottom.G < top.G - 100 && bottom.B < 40, "gradient bottom " + bottom);
					// With Normal layout the wallpaper is not stretched, so 3 pixels inside the
					// bottom-right corner is its pure blue, and the area's centre is the
					// watermark's magenta.
					Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(area.Right - 3, area.Bottom - 3).ToArgb());
					Assert.Equal(Color.Magenta.ToArgb(), bitmap.GetPixel(area.X + area.Width / 2, area.Y + area.Height / 2).ToArgb());
				}
			}
		}

		[Fact]
		public void NodeStylesColourTheFocusedSelectedHotAndSoftSelectedNodes()
		{
			using (var tree = CreateTree("Alpha", "Beta", "Gamma", "Delta"))
			{
				tree.Options.Selection.SelectionMode = eNodeSelectionMode.Multi;
				// One solid colour per style lets each row's state be read from a single pixel.
				tree.FocusedNodeStyle.BackgroundEnabledColor = new ColorGradient(Color.Red);
				tree.SelectedNodeStyle.BackgroundEnabledColor = new ColorGradient(Color.Lime);
				tree.HotNodeStyle.BackgroundEnabledColor = new ColorGradient(Color.Blue);
				tree.SoftSelectedNodeStyle.BackgroundEnabledColor = new ColorGradient(Color.Yellow);
				tree.Focus();
				tree.SelectNodes(new[] { tree.Nodes[0], tree.Nodes[1] });
				tree.FocusedNode = tree.Nodes[0];
				// Rows 0 and 1 are selected, row 0 focused, row 2 hovered: focused red must win
				// over selected lime on row 0, and row 3 stays white.
				Hover(tree, tree.Nodes[2]);

				Assert.Equal(Color.Red.ToArgb(), RowColour(tree, tree.Nodes[0]).ToArgb());
				Assert.Equal(Color.Lime.ToArgb(), RowColour(tree, tree.Nodes[1]).ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), RowColour(tree, tree.Nodes[2]).ToArgb());
				Assert.Equal(Color.White.ToArgb(), RowColour(tree, tree.Nodes[3]).ToArgb());

				// In SoftSelect mode the hovered row takes the soft-selected colour and the
				// previously hovered row loses its hot colour.
				tree.Options.Selection.HoverStyle = eHoverStyle.SoftSelect;
				Hover(tree, tree.Nodes[3]);
				Assert.Equal(Color.Yellow.ToArgb(), RowColour(tree, tree.Nodes[3]).ToArgb());
				Assert.Equal(Color.White.ToArgb(), RowColour(tree, tree.Nodes[2]).ToArgb());
			}
		}

		[Fact]
		public void ANodesOwnStyleTheNodeStyleEventsAndColourNodesPaintTheirColours()
		{
			using (var tree = CreateTree())
			{
				tree.Columns.Add(new TreeColumn("Colour", 60));
				// The picker sits in the 60-pixel second column, so swatches start after x=200.
				tree.NodeControls.Add(new NodeColorPicker { ColumnId = 1, DataFieldName = "Color" });
				var styled = new Node("Styled");
				var red = new NodeWithColor("Red", Color.Red);
				var gradient = new NodeWithGradient { Text = "Gradient", Color = new ColorGradient(Color.Blue) };
				gradient.Color.Set(Color.Blue, Color.Cyan);
				var asked = new Node("Asked");
				foreach (Node node in new[] { styled, red, gradient, asked }) tree.Nodes.Add(node);
				tree.Focus();
				// Set after the node is added, so the own style must take effect on a node already
				// in the tree.
				styled.Style.BgndEnabledColor = new ColorGradient(Color.Orange);
				styled.Style.TextEnabledColor = Color.Blue;
				// With VirtualNodeStyle the tree asks the program for the colours of nodes without their own.
				tree.Options.Node.VirtualNodeStyle = true;
				tree.NodeStyleGetColorGradient += (sender, e) =>
				{
					// The handler answers only for the asked node and the background gradient id;
					// other nodes and ids keep their default colours.
					if (e.Node == asked && e.GradientId == eColorGradient.NodeBkgnd) e.Gradient = new ColorGradient(Color.Pink);
				};
				tree.NodeStyleGetColor += (sender, e) =>
				{
					if (e.Node == asked && e.ColorId == eColor.TextEnabled) e.Color = Color.Red;
				};

				// The node's own style gives orange; the asked node gets pink only through the
				// event.
				Assert.Equal(Color.Orange.ToArgb(), RowColour(tree, styled).ToArgb());
				Assert.Equal(Color.Pink.ToArgb(), RowColour(tree, asked).ToArgb());
				using (Bitmap bitmap = tree.Snapshot())
				{
					Assert.True(Pixels.Count(bitmap, Text(tree, styled), Pixels.IsBlue) > 10, "the node's own text colour is not drawn");
					Assert.True(Pixels.Count(bitmap, Text(tree, asked), Pixels.IsRed) > 10, "the text colour NodeStyleGetColor gives is not drawn");
					Rectangle swatch = SwatchOf(tree, red);
					// More than half of the 14x10 swatch must be pure red.
					Assert.True(Pixels.Count(bitmap, swatch, Color.Red) > swatch.Width * swatch.Height / 2, "NodeWithColor's colour not drawn in " + swatch);
					swatch = SwatchOf(tree, gradient);
					Color top = bitmap.GetPixel(swatch.X + swatch.Width / 2, swatch.Y + 1), bottom = bitmap.GetPixel(swatch.X + swatch.Width / 2, swatch.Bottom - 2);
					// Blue to cyan keeps red low and blue high at both ends while green rises by
					// more than 60 from top to bottom.
					Assert.True(top.R < 20 && top.B > 240 && bottom.R < 20 && bottom.B > 240 && bottom.G > top.G + 60, "NodeWithGradient's gradient not drawn: " + top + " " + bottom);
				}
			}
		}

		[Fact]
		public void HtmlTagsInNodeTextAreMeasuredAndDrawnAndMalformedHtmlShowsItsText()
		{
			using (var tree = CreateTree())
			using (var box = Pixels.Solid(Color.Blue))
			{
				// The controls are rebuilt so the text box has SupportHtml switched on.
				tree.NodeControls.Clear();
				tree.NodeControls.Add(new NodePlusMinus { ColumnId = 0 });
				tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text", SupportHtml = true });
				// Automatic node height lets the br tag make its row taller, as checked by the
				// height assertion below.
				tree.Options.Node.AutoNodeHeight = true;
				// The plain, bold and italic nodes share the word italic, so their rightmost ink
				// columns can be compared directly.
				Node plain = new Node("italic"), bold = new Node("<b>italic</b>"), italic = new Node("<i>italic</i>");
				Node colours = new Node("<font color=\"red\">red</font><span bgcolor=\"lime\">lime</span>");
				Node lines = new Node("one<br/>two"), image = new Node("x<img src=\"treeview:box\"/>y"), unclosed = new Node("<b>unclosed");
				Node spaceBefore = new Node("go <u>x</u>"), spaceAfter = new Node("go<u> x</u>");
				foreach (Node node in new[] { plain, bold, italic, colours, lines, image, unclosed, spaceBefore, spaceAfter }) tree.Nodes.Add(node);
				var requested = new List<string>();
				// Records each requested name and answers every request with the blue bitmap; the
				// img src treeview:box must ask for box.
				tree.GetDynamicImage += (sender, e) =>
				{
					requested.Add(e.ImageName);
					e.Image = box;
				};

				using (Bitmap bitmap = tree.Snapshot())
				{
					// Rightmost dark pixel column of the text; bold text must reach further right
					// than plain.
					int plainRight = InkRight(tree, bitmap, plain);
					Assert.True(InkRight(tree, bitmap, bold) > plainRight, "<b> text not measured and drawn bold");
					Assert.True(InkRight(tree, bitmap, italic) >= plainRight, "<i> text cut short");
					Assert.True(Pixels.Count(bitmap, Text(tree, colours), Pixels.IsRed) > 5, "<font color> not drawn");
					Assert.True(Pixels.Count(bitmap, Text(tree, colours), Color.Lime) > 20, "<span bgcolor> not drawn");
					// A second line must add more than half the font height to the row.
					Assert.True(tree.GetNodeBounds(lines).Height > tree.GetNodeBounds(plain).Height + tree.Font.Height / 2, "<br> does not add a line");
					Assert.Contains("box", requested);
					Assert.True(Pixels.Count(bitmap, Text(tree, image), Color.Blue) >= 100, "<img> not drawn");
					Assert.True(Pixels.CountDark(bitmap, Text(tree, unclosed)) > 20, "an unclosed tag hides the text");
					// An unclosed tag keeps its text, tag included, so it reaches further than the
					// bold word.
					Assert.True(InkRight(tree, bitmap, unclosed) > InkRight(tree, bitmap, bold), "the unclosed tag's text is not shown as it is");
					// A space before the tag must not be dropped: one pixel of slack against the
					// space inside the tag.
					Assert.True(InkRight(tree, bitmap, spaceBefore) >= InkRight(tree, bitmap, spaceAfter) - 1, "the space before a tag is left out");
				}
				// The validator returns a non-null result for the unclosed tag.
				Assert.NotNull(HtmlTextHelper.ValidateHtmlText(unclosed.Text));
				tree.Focus();
				tree.ClickAt(new Point(Text(tree, bold).X + 5, Middle(tree, bold).Y));
				using (Bitmap bitmap = tree.Snapshot())
					Assert.True(Pixels.CountDark(bitmap, Rectangle.Inflate(Text(tree, bold), -3, -3)) < 5, "the focused node's HTML text is drawn black on the selection");
			}
		}

		[Fact]
		public void HoveringALinkShowsItHotAndClickingItRaisesLinkClickedWithItsHref()
		{
			using (var tree = CreateTree())
			{
				tree.NodeControls.Clear();
				tree.NodeControls.Add(new NodePlusMinus { ColumnId = 0 });
				tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text", SupportHtml = true });
				var node = new Node("go <a href=\"http://example.org/\">link</a> now");
				tree.Nodes.Add(node);
				tree.Nodes.Add(new Node("other"));
				tree.Focus();
				LinkEventArgs clicked = null;
				tree.LinkClicked += (sender, e) => clicked = e;
				Rectangle text = Text(tree, node);
				Point link;
				using (Bitmap bitmap = tree.Snapshot())
				{
					// The first pure blue pixel marks the link; Point.Empty means none was found.
					link = FindPixel(bitmap, text, c => c.ToArgb() == Color.Blue.ToArgb());
				}
				Assert.NotEqual(Point.Empty, link);
				// Moved to the row's middle line so the pointer lands on the link text, not on its
				// edge.
				link.Y = text.Y + text.Height / 2;

				// Five pixels left of the first column's right edge lies outside the link, so the
				// cursor must not become a hand.
				tree.MoveTo(new Point(text.Right - 5, link.Y));
				Assert.NotEqual(Cursors.Hand, tree.Cursor);
				tree.MoveTo(link);
				Assert.Equal(Cursors.Hand, tree.Cursor);
				using (Bitmap bitmap = tree.Snapshot())
				{
					// The tree's own hot link colour is used unless empty, then the theme
					// manager's.
					Color hot = tree.Colors.Text.LinkForeColorHot.IsEmpty ? tree.ThemeManager.Colors[eColor.LinkForeColorHot] : tree.Colors.Text.LinkForeColorHot;
					Assert.True(Pixels.Count(bitmap, text, hot) > 3, "the hovered link is not drawn in the hot link colour");
				}
				// Hovering alone must not raise LinkClicked.
				Assert.Null(clicked);

				tree.ClickAt(link);
				Assert.NotNull(clicked);
				Assert.Equal("http://example.org/", clicked.Link);
				// The event carries the href value and the node holding the link.
				Assert.Same(node, clicked.Node);
			}
		}

		/// <summary>
		/// A tree with one 200-pixel Name column, an expand button and a text box bound to Text,
		/// plus one root node per text; callers dispose it.
		/// </summary>
		private static TestTree CreateTree(params string[] texts)
		{
			var tree = new TestTree();
			tree.Columns.Add(new TreeColumn("Name", 200));
			tree.NodeControls.Add(new NodePlusMinus { ColumnId = 0 });
			tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
			foreach (string text in texts) tree.Nodes.Add(new Node(text));
			return tree;
		}

		private static void Hover(TestTree tree, Node node)
		{
			tree.MoveTo(new Point(Text(tree, node).X + 5, Middle(tree, node).Y));
		}

		private static Point Middle(FlexibleTreeView tree, Node node)
		{
			Rectangle bounds = tree.GetNodeBounds(node);
			return new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
		}

		// The row right of the node's text in the first column.
		private static Rectangle Text(FlexibleTreeView tree, Node node)
		{
			Rectangle bounds = tree.GetNodeBounds(node);
			// Width 200 - X ends the area at the Name column's right edge: a node starting at x=18
			// gives width 182.
			return new Rectangle(bounds.X, bounds.Y, 200 - bounds.X, bounds.Height);
		}

		private static Color RowColour(TestTree tree, Node node)
		{
			// x=180 lies inside the first column, to the right of the short test texts.
			return PixelAt(tree, new Point(180, Middle(tree, node).Y));
		}

		private static Rectangle SwatchOf(FlexibleTreeView tree, Node node)
		{
			Rectangle row = tree.GetNodeBounds(node);
			var cell = new Rectangle(200, row.Y, 60, row.Height);
			using (var bitmap = ((TestTree)tree).Snapshot())
			{
				// FindPixel scans column by column, so the first saturated pixel is the swatch's
				// left edge; the 14x10 box inset by 2 and 1 stays within the 20x14 swatch, e.g.
				// first at 204,33 gives 206,34.
				Point first = FindPixel(bitmap, cell, c => c.GetSaturation() > 0.5f);
				return new Rectangle(first.X + 2, first.Y + 1, 14, 10);
			}
		}

		private static Color PixelAt(TestTree tree, Point point)
		{
			// A fresh snapshot on every call, so each sample shows the state after the latest
			// change.
			using (Bitmap bitmap = tree.Snapshot())
			{
				return bitmap.GetPixel(point.X, point.Y);
			}
		}

		private static void AssertWithin(ColorGradient gradient, Color color)
		{
			Assert.True(Between(color.R, gradient.Top.R, gradient.Bottom.R) && Between(color.G, gradient.Top.G, gradient.Bottom.G) && Between(color.B, gradient.Top.B, gradient.Bottom.B),
				color + " is not drawn from " + gradient.Top + ".." + gradient.Bottom);
		}

		private static bool Between(int value, int a, int b)
		{
			// Two units of slack on each side: a range from 200 to 100 accepts 98 to 202.
			return value >= Math.Min(a, b) - 2 && value <= Math.Max(a, b) + 2;
		}

		private static int InkRight(FlexibleTreeView tree, Bitmap bitmap, Node node)
		{
			Rectangle area = Text(tree, node);
			int right = -1;
			// Scans every column left to right and keeps the last x holding a dark pixel; -1 when
			// the area has none.
			for (int x = area.Left; x < area.Right; x++)
				for (int y = area.Top; y < area.Bottom; y++)
					if (Pixels.IsDark(bitmap.GetPixel(x, y))) right = x;
			return right;
		}

		private static Point FindPixel(Bitmap bitmap, Rectangle area, Func<Color, bool> match)
		{
			for (int x = area.Left; x < area.Right; x++)
				for (int y = area.Top; y < area.Bottom; y++)
					if (match(bitmap.GetPixel(x, y))) return new Point(x, y);
			// Point.Empty when no pixel matches.
			return Point.Empty;
		}
	}
}
