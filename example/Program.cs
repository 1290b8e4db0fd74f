/*
 * Builds a small demo window with a tree view of task nodes and runs it. Main creates a form and
 * adds the tree from CreateTree. CreateTree adds three columns, then four node controls that pick
 * a column by ColumnId and a node property by name. It then fills two top-level nodes, one with
 * nested children. The field names Quantity and Progress match the properties that TaskNode
 * declares next to the base Text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.Example
{
	// A node with the values the node controls below show: Text (NodeTextBox), CheckState (NodeCheckBox),
	// Quantity (NodeNumeric) and Progress (NodeProgressBar).
	public class TaskNode : Node
	{
		public TaskNode(string text, decimal quantity, int progress) : base(text)
		{
			Quantity = quantity;
			Progress = progress;
		}

		public decimal Quantity { get; set; }

		public int Progress { get; set; }
	}

	public static class Program
	{
		// Builds the example tree: three columns, four node controls and a few nested nodes.
		public static FlexibleTreeView CreateTree()
		{
			var tree = new FlexibleTreeView { Dock = DockStyle.Fill };
			tree.Columns.Add(new TreeColumn("Task", 220));
			tree.Columns.Add(new TreeColumn("Quantity", 90));
			tree.Columns.Add(new TreeColumn("Progress", 140));
			// The check box and the text box both take ColumnId 0, so they go with the same
			// column, while the numeric and progress controls take 1 and 2.
			tree.NodeControls.Add(new NodeCheckBox { ColumnId = 0 });
			tree.NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
			tree.NodeControls.Add(new NodeNumeric { ColumnId = 1, DataFieldName = "Quantity" });
			tree.NodeControls.Add(new NodeProgressBar { ColumnId = 2, ValueDataFieldName = "Progress" });

			var project = new TaskNode("Project", 3, 40);
			var design = new TaskNode("Design", 1, 100);
			design.Nodes.Add(new TaskNode("Sketches", 12, 100));
			design.Nodes.Add(new TaskNode("Review", 2, 100));
			project.Nodes.Add(design);
			var build = new TaskNode("Build", 5, 30);
			build.Nodes.Add(new TaskNode("Parts", 40, 55));
			build.Nodes.Add(new TaskNode("Assembly", 1, 0));
			project.Nodes.Add(build);
			tree.Nodes.Add(project);
			tree.Nodes.Add(new TaskNode("Holidays", 2, 0));
			// Expanded is set after all children are added; Project opens to show Design and
			// Build, while Design stays closed over Sketches and Review.
			project.Expanded = true;
			design.Expanded = false;
			return tree;
		}

		/// <summary>
		/// Windows Forms needs the UI thread in a single-threaded apartment, so Main carries
		/// STAThread.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			var form = new Form { Text = "FlexibleTreeView example", ClientSize = new Size(480, 300) };
			form.Controls.Add(CreateTree());
			Application.Run(form);
		}
	}
}
