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
				for (int x = 25; x < 120; x += 8) {
					Hover(tree, new Point(x, Mid(tree, ln).Y));
					output.WriteLine("x " + x + " cursor " + tree.Cursor);
				}
				Hover(tree, new Point(60, Mid(tree, ln).Y));
				using (var b = tree.Snapshot()) { b.Save("/tmp/j13a/html2.png"); }
				tree.ClickAt(new Point(60, Mid(tree, ln).Y));
				output.WriteLine("clicked " + clicked);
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
