/*
 * Puts a three-column tree on a shown form, with a text box in the first column and a check box in
 * the second, and gives it a parent with one child. It checks that expanding and collapsing the
 * parent moves the child into and out of the rows, and that the painted child row holds text.
 */
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	public class ControlTests
	{
		[Fact]
		public void TreeWithColumnsAndNestedNodesPaintsItsText()
		{
			using (var form = new Form { ClientSize = new Size(400, 200) })
			{
				var tree = new FlexibleTreeView { Dock = DockStyle.Fill };
				form.Controls.Add(tree);
				tree.Columns.Add(new TreeColumn("Name", 200));
				tree.Columns.Add(new TreeColumn("Check", 60));
				tree.Columns.Add(new TreeColumn("Other", 100));
				tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
				tree.NodeControls.Add(new NodeCheckBox { ColumnId = 1 });
				var parent = new Node("Parent");
				parent.Nodes.Add(new Node("Child"));
				tree.Nodes.Add(parent);
				tree.Nodes.Add(new Node("Second"));
				form.Show();

				parent.Expanded = true;
				// Row 0 is the parent, so its expanded child takes row 1; a collapsed child has no
				// row and reads -1.
				Assert.Equal(1, parent.Nodes[0].Row);
				parent.Expanded = false;
				Assert.Equal(-1, parent.Nodes[0].Row);
				parent.Expanded = true;

				using (var bitmap = new Bitmap(tree.Width, tree.Height))
				{
					tree.DrawToBitmap(bitmap, new Rectangle(Point.Empty, tree.Size));
					Rectangle row = tree.GetNodeBounds(parent.Nodes[0]);
					// The cell is the first column's 200 pixels at the child row's height; more
					// than ten dark pixels there count as drawn text.
					var cell = new Rectangle(0, row.Y, 200, row.Height);
					Assert.True(Pixels.CountDark(bitmap, cell) > 10, "no text drawn in the child's cell " + cell);
				}
			}
		}
	}
}
