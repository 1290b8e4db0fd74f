using System;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes;
using Xunit;
using Xunit.Abstractions;

namespace QuataVik.FlexibleTreeView.Tests
{
	public class AppearanceTests
	{
		private readonly ITestOutputHelper output;
		public AppearanceTests(ITestOutputHelper output) { this.output = new FileOut(); }
		class FileOut : ITestOutputHelper { public void WriteLine(string m) { System.IO.File.AppendAllText("/tmp/j13a/log.txt", m + "\n"); } public void WriteLine(string f, params object[] a) { WriteLine(string.Format(f, a)); } }

		private static TestTree CreateTree(params string[] texts)
		{
			var tree = new TestTree();
			tree.Columns.Add(new TreeColumn("Name", 200));
			tree.NodeControls.Add(new NodePlusMinus { ColumnId = 0 });
			tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
			foreach (string text in texts) tree.Nodes.Add(new Node(text));
			tree.Nodes[0].Nodes.Add(new Node("Child"));
			return tree;
		}

		[Fact]
		public void Probe2()
		{
			using (var tree = CreateTree("Alpha", "Beta", "Gamma", "Delta"))
			{
				tree.Options.Selection.SelectionMode = QuataVik.FlexibleTreeView.Nodes.eNodeSelectionMode.Multi;
				tree.FocusedNodeStyle.BackgroundEnabledColor = new ColorGradient(Color.Red);
				tree.FocusedNodeStyle.BackgroundEnabledInactiveColor = new ColorGradient(Color.DarkRed);
				tree.SelectedNodeStyle.BackgroundEnabledColor = new ColorGradient(Color.Lime);
				tree.SelectedNodeStyle.BackgroundEnabledInactiveColor = new ColorGradient(Color.DarkGreen);
				tree.HotNodeStyle.BackgroundEnabledColor = new ColorGradient(Color.Blue);
				tree.HotNodeStyle.BackgroundEnabledInactiveColor = new ColorGradient(Color.DarkBlue);
				tree.SoftSelectedNodeStyle.BackgroundEnabledColor = new ColorGradient(Color.Yellow);
				tree.SoftSelectedNodeStyle.BackgroundEnabledInactiveColor = new ColorGradient(Color.Olive);
				tree.Focus();
				tree.SelectNodes(new[] { tree.Nodes[1], tree.Nodes[0] });
				tree.FocusedNode = tree.Nodes[0];
				output.WriteLine("focused " + tree.Focused + " fn " + tree.FocusedNode + " sel " + tree.SelectedNodesCount);
				Hover(tree, new Point(30, Mid(tree, tree.Nodes[2]).Y));
				output.WriteLine("hot " + tree.HotNode?.Text + " cur " + Cursor.Position + " " + tree.PointToScreen(Point.Empty));
				using (var b = tree.Snapshot()) { b.Save("/tmp/j13a/styles.png"); foreach (Node n in tree.Nodes) output.WriteLine(n.Text + " " + b.GetPixel(150, Mid(tree, n).Y)); }
				tree.Options.Selection.HoverStyle = QuataVik.FlexibleTreeView.Enums.eHoverStyle.SoftSelect;
				Hover(tree, new Point(30, Mid(tree, tree.Nodes[3]).Y));
				output.WriteLine("hot " + tree.HotNode?.Text + " cur " + Cursor.Position + " " + tree.PointToScreen(Point.Empty));
				using (var b = tree.Snapshot()) { b.Save("/tmp/j13a/styles2.png"); foreach (Node n in tree.Nodes) output.WriteLine(n.Text + " " + b.GetPixel(150, Mid(tree, n).Y)); }
			}
		}

[Fact]
		public void Probe3()
		{
			using (var tree = CreateTree("Alpha", "Beta", "Gamma", "Delta"))
			{
				var ids = new System.Collections.Generic.List<int>();
				tree.Colors.ColorChanged += (s, id) => ids.Add(id);
				tree.Colors[eColor.TextEnabled] = Color.Red;
				tree.Background.Color = new ColorGradient(Color.Yellow);
				output.WriteLine("ids " + string.Join(",", ids));
				var img = new Bitmap(16, 16); using (var g = Graphics.FromImage(img)) g.Clear(Color.Blue);
				tree.Background.Wallpaper.Image = img;
				tree.Background.Wallpaper.Layout = QuataVik.FlexibleTreeView.Enums.eImageLayout.Normal;
				tree.Background.Wallpaper.Align = ContentAlignment.BottomRight;
				var wm = new Bitmap(16, 16); using (var g = Graphics.FromImage(wm)) g.Clear(Color.Magenta);
				tree.Background.Watermark.Image = wm;
				tree.Background.Watermark.Layout = QuataVik.FlexibleTreeView.Enums.eImageLayout.Normal;
				tree.Background.Watermark.Align = ContentAlignment.MiddleCenter;
				tree.Nodes[3].Style.BgndEnabledColor = new ColorGradient(Color.Cyan);
				tree.Nodes[3].Style.BgndEnabledInactiveColor = new ColorGradient(Color.Teal);
				tree.Focus();
				output.WriteLine("focused " + tree.Focused + " ndr " + tree.NodeDisplayRectangle);
				using (var b = tree.Snapshot()) { b.Save("/tmp/j13a/colors.png"); foreach (Node n in tree.Nodes) output.WriteLine(n.Text + " " + b.GetPixel(150, Mid(tree, n).Y));
					output.WriteLine("corner " + b.GetPixel(tree.NodeDisplayRectangle.Right - 3, tree.NodeDisplayRectangle.Bottom - 3) + " centre " + b.GetPixel(tree.NodeDisplayRectangle.X + tree.NodeDisplayRectangle.Width / 2, tree.NodeDisplayRectangle.Y + tree.NodeDisplayRectangle.Height / 2) + " below " + b.GetPixel(150, 200)); }
			}
		}

		[Fact]
		public void Probe4()
		{
			var tree = new TestTree();
			using (tree)
			{
				tree.Columns.Add(new TreeColumn("Name", 380));
				tree.NodeControls.Add(new NodePlusMinus { ColumnId = 0 });
				tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text", SupportHtml = true });
				tree.Options.Node.AutoNodeHeight = true;
				tree.Nodes.Add(new Node("plain text"));
				tree.Nodes.Add(new Node("<b>bold text</b>"));
				tree.Nodes.Add(new Node("<i>italic</i>"));
				tree.Nodes.Add(new Node("<u>under</u>"));
				tree.Nodes.Add(new Node("<s>strike</s>"));
				tree.Nodes.Add(new Node("a <b>b</b> c"));
				tree.Nodes.Add(new Node("<font color=\"red\">red</font> <span bgcolor=\"lime\">lime</span>"));
				tree.Nodes.Add(new Node("one<br/>two"));
				tree.Nodes.Add(new Node("x<img src=\"treeview:box\"/>y"));
				tree.Nodes.Add(new Node("go <a href=\"http://example.org/\">link</a> now"));
				tree.Nodes.Add(new Node("<b>unclosed"));
				var box = new Bitmap(12, 12); using (var g = Graphics.FromImage(box)) g.Clear(Color.Blue);
				tree.GetDynamicImage += (s, e) => { output.WriteLine("image " + e.ImageName); e.Image = e.ImageName == "box" ? box : null; };
				string clicked = null;
				tree.LinkClicked += (s, e) => clicked = e.Link;
				tree.Focus();
				using (var b = tree.Snapshot()) { b.Save("/tmp/j13a/html.png"); }
				foreach (Node n in tree.Nodes) output.WriteLine(n.Text + " " + tree.GetNodeBounds(n) + " " + tree.GetNodeAt(new Point(30, Mid(tree, n).Y))?.Text);
				Node ln = tree.Nodes[9];
				string hot = "";
				for (int x = 20; x < 120; x += 1) {
					Hover(tree, new Point(x, Mid(tree, ln).Y));
					if (tree.Cursor == Cursors.Hand) hot += x + ",";
				}
				output.WriteLine("hot xs " + hot);
				using (var b = tree.Snapshot()) { string blue = ""; for (int x = 0; x < 200; x++) for (int y = tree.GetNodeBounds(ln).Top; y < tree.GetNodeBounds(ln).Bottom; y++) { var c = b.GetPixel(x, y); if (c.B > 150 && c.R < 120 && c.G < 120) { blue += x + ","; break; } } output.WriteLine("blue xs " + blue); }
				Hover(tree, new Point(45, Mid(tree, ln).Y));
				using (var b = tree.Snapshot()) { b.Save("/tmp/j13a/html2.png"); }
				tree.ClickAt(new Point(45, Mid(tree, ln).Y));
				output.WriteLine("clicked " + clicked);
			}
		}

		[Fact]
		public void Probe5()
		{
			using (var f = new Font(SystemFonts.DefaultFont, FontStyle.Italic))
			using (var pf = new Font(SystemFonts.DefaultFont, FontStyle.Regular))
			{
				output.WriteLine("italic c width " + TextHelper.MeasureTextWidth("c", f) + " plain " + TextRenderer.MeasureText("c", pf, Size.Empty, TextFormatFlags.NoPadding).Width + " italic tr " + TextRenderer.MeasureText("c", f, Size.Empty, TextFormatFlags.NoPadding).Width + " font " + f.Name);
				using (var u = new Font(SystemFonts.DefaultFont, FontStyle.Underline | FontStyle.Strikeout))
				using (var bm = new Bitmap(60, 20)) { using (var g = Graphics.FromImage(bm)) { g.Clear(Color.White); TextRenderer.DrawText(g, "under", u, new Rectangle(0, 0, 60, 20), Color.Black, TextFormatFlags.NoPadding); } bm.Save("/tmp/j13a/under.png"); }
				output.WriteLine("a_ " + TextRenderer.MeasureText("a ", pf, Size.Empty, TextFormatFlags.NoPadding) + " a " + TextRenderer.MeasureText("a", pf, Size.Empty, TextFormatFlags.NoPadding));
				output.WriteLine("italic word " + TextRenderer.MeasureText("italic", f, Size.Empty, TextFormatFlags.NoPadding) + " plain " + TextRenderer.MeasureText("italic", pf, Size.Empty, TextFormatFlags.NoPadding));
			}
		}

				// The pointer over the given point of the tree, as the user moves it (the tree checks the real cursor position).
		private static void Hover(TestTree tree, Point point)
		{
			Cursor.Position = tree.PointToScreen(point);
			tree.MoveTo(point);
		}

		private static Point Mid(FlexibleTreeView tree, Node node)
		{
			Rectangle r = tree.GetNodeBounds(node);
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		[Fact]
		public void Probe()
		{
			using (var tree = CreateTree("Alpha", "Beta"))
			{
				tree.SelectedNode = tree.Nodes[0];
				Rectangle row = tree.GetNodeBounds(tree.Nodes[0]);
				output.WriteLine("row " + row + " theme " + tree.Theme + " global " + ThemeManager.ActiveTheme);
				using (var b = tree.Snapshot()) { b.Save("/tmp/j13a/sys.png"); output.WriteLine("pix " + b.GetPixel(150, row.Y + row.Height / 2) + " hdr " + b.GetPixel(100, 5)); }
				int changing = 0, changed = 0;
				tree.ThemeManagerChanging += s => changing++;
				tree.ThemeManagerChanged += s => changed++;
				tree.Theme = eVisualTheme.Office2007Blue;
				output.WriteLine("events " + changing + " " + changed);
				using (var b = tree.Snapshot()) { b.Save("/tmp/j13a/office.png"); output.WriteLine("pix " + b.GetPixel(150, row.Y + row.Height / 2) + " hdr " + b.GetPixel(100, 5)); }
			}
		}
	}
}
