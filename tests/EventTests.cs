/*
 * Checks events subscribed and raised under differently named keys: scrolling either scroll bar
 * and hiding a column reach their handlers. A FilterDragNodeControl handler is asked once for each
 * node control of each dragged node.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	// Events whose subscribing accessor and raising code name the EventKey differently (aliases in the enum)
	// or whose raise named it by number in the first commit.
	public class EventTests
	{
		[Fact]
		public void ScrollingAndHidingAColumnReachTheSubscribersOfTheirEvents()
		{
			using (var tree = new TestTree())
			{
				tree.Columns.Add(new TreeColumn("Name", 120));
				tree.Columns.Add(new TreeColumn("Other", 600));
				tree.NodeControls.Add(new NodeTextBox { ColumnId = 0 });
				// Forty rows and columns 720 pixels wide overflow the tree, so both scroll bars
				// can move.
				for (int i = 0; i < 40; i++) tree.Nodes.Add(new Node("N" + i));
				Application.DoEvents();
				var log = new List<string>();
				tree.VertScrollPosChanged += t => log.Add("vert");
				tree.HorzScrollPosChanged += t => log.Add("horz");
				tree.ColumnVisibilityChanged += (t, c) => log.Add("visible " + c.Text + " " + c.Visible);

				tree.VertScrollBar.Value = 5;
				// Setting Value raises the matching event once, in the order the bars are set.
				Assert.Equal(new[] { "vert" }, log);
				tree.HorzScrollBar.Value = 50;
				Assert.Equal(new[] { "vert", "horz" }, log);
				log.Clear();
				tree.Columns[1].Visible = false;
				Assert.Contains("visible Other False", log);
			}
		}

		[Fact]
		public void FilterDragNodeControlLeavesOutOfTheDragImageTheControlsItRefuses()
		{
			using (var tree = new TestTree())
			{
				tree.NodeControls.Add(new NodeCheckBox());
				tree.NodeControls.Add(new NodeTextBox());
				tree.Nodes.Add(new Node("A"));
				tree.Nodes.Add(new Node("B"));
				var asked = new List<string>();
				tree.FilterDragNodeControl += (t, e) => { asked.Add(e.Node.Text + " " + e.NodeControl.GetType().Name); return false; };
				// Drags take only selected nodes, and the queued button release lets the drag
				// started below return.
				tree.Nodes[1].Select(false);
				Input.Post(tree, Input.WM_LBUTTONUP, 0, Point.Empty);
				tree.DoDragDropNodes(new[] { tree.Nodes[1] }, DragDropEffects.Move);
				// The handler is asked about each node control in NodeControls order; it returns
				// false each time.
				Assert.Equal(new[] { "B NodeCheckBox", "B NodeTextBox" }, asked);
			}
		}
	}
}
