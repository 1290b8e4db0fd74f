/*
 * One summary cell, bound to a tree, an operation, a bindable node control and a column, with
 * layout options (wrap, stretch, width, alignments, image) and colors; it draws itself for a node
 * into a draw context. Its ICloneable Clone returns object, so callers cast the copy back to
 * ISummaryItem.
 */
using System;
using System.Drawing;

using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.Summaries.Items
{
	public interface ISummaryItem : ICloneable
	{
		FlexibleTreeView Treeview { get; }

		eSummaryOperation Operation { get; set; }

		BindableControl NodeControl { get; set; }

		TreeColumn Column { get; set; }

		bool Wrap { get; set; }

		bool IncludeChildrenNodes { get; set; }

		bool Stretch { get; set; }

		bool Visible { get; set; }

		int Width { get; set; }

		DisplayFormat DisplayFormat { get; }

		eHorizontalAlignment Alignment { get; set; }

		StringAlignment TextAlignment { get; set; }

		Image Image { get; set; }

		eImageAlign ImageAlign { get; set; }

		Color BorderColor { get; set; }

		ColorGradient BackgroundColor { get; set; }

		void Draw(Node node, DrawContext context);
	}
}
