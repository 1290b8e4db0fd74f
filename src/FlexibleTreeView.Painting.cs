/*
 * Painting routines for the tree control: the window border, column and image backgrounds, the
 * rubber-band selection rectangle, each node row with its highlight frame, tree lines and node
 * controls, the focus rectangle and the drag-and-drop mark. Most helpers draw through a shared
 * DrawContext whose bounds and clip they save and restore around their own changes. DrawNodeFrame
 * stores the inner focus rectangle in clipBounds. PaintNodeRow calls DrawNodeFrame before
 * DrawNode, so DrawNode can be clipped to that rectangle, and DrawFocusRectangle later outlines
 * it.
 */
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Themes;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace QuataVik.FlexibleTreeView
{
	public partial class FlexibleTreeView : Control, IMessageFilter
	{
		/// <summary>
		/// Draws the border into the window DC, which covers the whole window including the
		/// non-client area, so coordinates start at the window's top-left corner rather than the
		/// client area's. A zero DC skips drawing, and the finally block releases any DC that was
		/// obtained, even if drawing throws.
		/// </summary>
		private void PaintBorder(ref Message m)
		{
			IntPtr hdc = MessageHelper.NativeMethods.GetWindowDC(m.HWnd);
			if (hdc.ToInt32() == 0)
			{
				return;
			}

			try
			{
				using (Graphics g = Graphics.FromHdc(hdc))
				{
					// The window rectangle is in screen coordinates; only its width and height are
					// used here.
					MessageHelper.NativeMethods.GetWindowRect(Handle, out var r);

					g.ResetTransform();
					using (Pen p = new Pen(GetColor(eColor.TreeBorder)))
					{
						p.DashStyle = DashStyle.Solid;
						if (Border == eBorder.All)
						{
							// DrawRectangle outlines one pixel past width and height, hence the
							// minus one: a 200x100 window gives a 199x99 rectangle covering pixels
							// 0..199 and 0..99.
							g.DrawRectangle(p, new Rectangle(0, 0, r.GetWidth() - 1, r.GetHeight() - 1));
						}
						else
						{
							// Each flagged side is drawn separately, so for example Left plus Top
							// draws only those two edges.
							if ((Border & eBorder.Left) != 0)
								g.DrawLine(p, 0, 0, 0, r.GetHeight());
							if ((Border & eBorder.Right) != 0)
								g.DrawLine(p, r.GetWidth() - 1, 0, r.GetWidth() - 1, r.GetHeight());
							if ((Border & eBorder.Top) != 0)
								g.DrawLine(p, 0, 0, r.GetWidth(), 0);
							if ((Border & eBorder.Bottom) != 0)
								g.DrawLine(p, 0, r.GetHeight() - 1, r.GetWidth(), r.GetHeight() - 1);
						}
					}
				}
			}
			finally
			{
				MessageHelper.NativeMethods.ReleaseDC(m.HWnd, hdc);
			}
		}

		/// <summary>
		/// Fills the node background of every visible column that has its own background color.
		/// </summary>
		private void FillColumnBackgrounds(ref Rectangle targetBounds)
		{
			TreeColumn lastColumn = null;
			// X and Width are placeholders that are overwritten for each column; only Y and Height
			// carry through from the target.
			drawContext2.Bounds = new Rectangle(0, targetBounds.Y, 0, targetBounds.Height);
			foreach (TreeColumn column in Columns.VisibleColumns)
			{
				lastColumn = column;
				if (lastColumn.Style.NodesBackgroundColor.IsEmpty)
					continue;

				ObjectBounds OB = Columns.GetBounds(lastColumn);
				// Skips columns that do not overlap the target horizontally, then trims the column
				// span to it. For a column starting at 50 with size 100 and a target starting at
				// 80, the left overhang of 30 comes off Size (giving 70) and StartPos becomes 80.
				if (OB.StartPos < targetBounds.Right && OB.EndPos > targetBounds.X)
				{
					if (OB.StartPos < targetBounds.X)
					{
						OB.Size -= targetBounds.X - OB.StartPos;
						OB.StartPos = targetBounds.X;
					}
					if (OB.EndPos > targetBounds.Right)
						OB.EndPos = targetBounds.Right;

					// A column trimmed to zero or negative width is not filled.
					if (OB.Size > 0)
					{
						drawContext2.Bounds.X = OB.StartPos;
						drawContext2.Bounds.Width = OB.Size;
						GraphicsHelper.DrawRectangleGradient(drawContext2, lastColumn.Style.NodesBackgroundColor);
					}
				}
			}
		}

		/// <summary>
		/// Draws the rubber-band rectangle from the drag origin to the current mouse position, with
		/// the mouse point clamped into bounds.
		/// </summary>
		private void DrawSelectionRectangle(ref Rectangle bounds)
		{
			// A pending drop index takes precedence over LastRow when choosing the row that
			// anchors the rectangle's vertical start.
			int lastRow = dropIndex != -1 ? dropIndex : LastRow;
			int y;
			// Rows outside the displayed range anchor the rectangle just above or just below the
			// node display area, so it extends past the visible edge.
			if (lastRow < DisplayRevision)
				y = NodeDisplayRectangle.Y - 1;
			else if (lastRow > GetVisibleRowCount())
				y = NodeDisplayRectangle.Bottom + 1;
			else
			{
				y = NodeDisplayRectangle.Y + boundsCalculator.GetObjectBounds(null, lastRow).StartPos + focusedIndex;
			}

			// The drag origin and the mouse point are both shifted by the horizontal scroll
			// offset, so the two corners share one coordinate space.
			Point p1 = new Point(DragOrigin.X + ScrollXShift, y);
			var p2 = OffsetPointForScroll(PointToClient(MousePosition), false);
			GraphicsHelper.NormalizePointInRectangle(ref p2, ref bounds);
			GraphicsHelper.GetRectangle(out Rectangle r, ref p1, ref p2);

			// A zero-width or zero-height rectangle draws nothing.
			if (r.Width != 0 && r.Height != 0)
			{
				using (Pen p = new Pen(GetColor(eColor.NodeSelectionRectBorder)))
				{
					drawContext2.Graphics.DrawRectangle(p, r);
				}
				// The fill is moved in by one pixel at the top-left and shrunk by one so it stays
				// inside the outline. For r = (10,10,20,20) the outline covers 10..30 and the fill
				// covers 11..29.
				r.Offset(1, 1);
				r.Width--;
				r.Height--;

				// Rechecked because a rectangle one pixel wide or high has no interior left after
				// shrinking.
				if (r.Width != 0 && r.Height != 0)
				{
					drawContext2.Graphics.FillRectangle(ThemeManager.GetResourceTracker().GetSolidBrush(GetColor(eColor.NodeSelectionRectBkgnd)), r);
				}
			}
		}

		private void PaintBackground(DrawContext context)
		{
			if (NodeDisplayRectangle.Width != 0 && NodeDisplayRectangle.Height != 0)
			{
				// The tree background gradient is drawn first and the wallpaper image on top of
				// it, both within the node display rectangle.
				context.Bounds = NodeDisplayRectangle;
				context.SetClipFromBounds(false);

				ColorGradient cg = GetColorGradient(eColorGradient.TreeviewBackground);
				GraphicsHelper.DrawRectangleGradient(context, cg);
				DrawImageHolder(context, Background.Wallpaper);
			}
		}

		private void PaintWatermark(DrawContext context)
		{
			Rectangle r = NodeDisplayRectangle;
			if (r.Width != 0 && r.Height != 0)
			{
				context.Bounds = r;
				// Unlike the background, the watermark's clip is restored afterwards, so later
				// drawing is not limited by it.
				context.SetClip2(ref r, true);
				DrawImageHolder(context, Background.Watermark);
				context.RestoreClip();
			}
		}

		/// <summary>
		/// Places the holder's image in context.Bounds according to its layout. A null image draws
		/// nothing, and any layout other than Normal, Stretch or Tile also draws nothing.
		/// </summary>
		private static void DrawImageHolder(DrawContext context, ImageHolder ih)
		{
			if (ih.Image == null)
				return;

			int columnId, y;
			int imageWidth = ih.Image.Width;
			int imageHeight = ih.Image.Height;
			Rectangle bounds = context.Bounds;

			if (ih.Layout == eImageLayout.Normal)
			{
				// In Normal layout, columnId holds the image's horizontal position. Centering uses
				// (width - imageWidth) / 2, so a 100-pixel image in 300-pixel bounds starts 100
				// pixels in; an image wider than the bounds gets a negative offset and overhangs
				// both sides equally.
				GraphicsHelper.SplitContentAlignment(ih.Align, out var halign, out var valign);

				switch (halign)
				{
					case HorizontalAlignment.Left:
						columnId = context.Bounds.X;
						break;
					case HorizontalAlignment.Right:
						columnId = context.Bounds.Right - imageWidth;
						break;
					default:
						columnId = context.Bounds.X + (bounds.Width - imageWidth) / 2;
						break;
				}
				switch (valign)
				{
					case VerticalAlignment.Bottom:
						y = context.Bounds.Bottom - imageHeight;
						break;
					case VerticalAlignment.Top:
						y = context.Bounds.Y;
						break;
					default:
						y = context.Bounds.Y + (bounds.Height - imageHeight) / 2;
						break;
				}
				context.Graphics.DrawImage(ih.GetRenderedImage(), columnId, y, imageWidth, imageHeight);
				return;
			}

			switch (ih.Layout)
			{
				case eImageLayout.Stretch:
					context.Graphics.DrawImage(ih.GetRenderedImage(), context.Bounds);
					break;

				case eImageLayout.Tile:
					// Tiles start at the bounds' top-left corner and only whole images are drawn,
					// so the last row and column can extend past the bounds.
					for (y = 0; y < bounds.Height; y += imageHeight)
					{
						for (columnId = 0; columnId < bounds.Width; columnId += imageWidth)
						{
							context.Graphics.DrawImage(ih.GetRenderedImage(), bounds.X + columnId, bounds.Y + y, imageWidth, imageHeight);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Draws tree node highlight states.
		/// </summary>
		private void PaintNodeRow(Node node, int row, DrawContext context, ObjectBounds bounds)
		{
			Rectangle realBounds;
			// full is true when the node has its own non-weak style; such nodes keep their own
			// background even while selected, and their frame gets no selection fill.
			context.PrepareForNode(node, row);
			bool full = node.HasStyle() && !node.Style.IsWeak;
			// When RaisePaintRowBackground returns false, the stripes and the node's own back
			// color are painted here.
			if (!RaisePaintRowBackground(node, context))
			{
				//draw selection stripes
				if (EnumExtensions.Contains(stateFlags, OptionFlags.SelectionStripes))
					DrawRowBackground(row, context);

				// The node's own background is drawn when the node has a full style, is not
				// selected, highlighting is ContentOnly, or highlighting is Partial and the node's
				// style fills the entire row.
				if (full || context.SelectionState == eNodeSelectionState.None ||
					GetHighlightMode() == eNodeHighlightMode.ContentOnly ||
					GetHighlightMode() == eNodeHighlightMode.Partial && node.HasStyle() && node.Style.FillEntireRow)
				{
					ColorGradient cg = node.GetBackColor(context);
					if (cg != null)
					{
						if (node.HasStyle() && node.Style.FillEntireRow)
						{
							realBounds = context.Bounds;
						}
						else
						{
							// Without FillEntireRow the fill runs from the node's content start to
							// the right edge of the display area; ScrollXShift is added because
							// the content bounds are scroll-shifted.
							realBounds = CalculateNodeBounds(node, HitPart.ContentArea);
							realBounds.Width = NodeDisplayRectangle.Right - realBounds.X + ScrollXShift;
						}

						if (realBounds.Width > 0 && realBounds.Height > 0)
						{
							context.SaveAndSetBounds2(ref realBounds);
							GraphicsHelper.DrawRectangleGradient(context, cg);
							context.RestoreBounds();
						}
					}
				}
			}

			// Prioritized column controls are drawn before the selection frame, so the frame is
			// painted over them.
			if (HasExtendedColumnControls())
				DrawNodeControls(node, context);

			//draw hot/selected rect
			if (context.SelectionState != eNodeSelectionState.None)
			{
				Rectangle bnds = CalculateNodeBounds(node, HitPart.WholeRow);
				context.SaveAndSetBounds(bnds);
				DrawNodeFrame(context, full);
				context.RestoreBounds();
			}

			// Tree lines are drawn only while the HotInternalColumnSplitter flag is set.
			if (stateFlags[(ulong)OptionFlags.HotInternalColumnSplitter])
				DrawTreeLines(node, context, bounds);

			// For the focused node with a selected-node border and no plus-minus control, content
			// is clipped to the inner rectangle that DrawNodeFrame has just stored in clipBounds,
			// keeping it inside the focus border.
			if ((context.SelectionState & eNodeSelectionState.IsFocused) != 0 && stateFlags[(ulong)OptionFlags.SelectedNodeBorder] && NodeControls.GetPlusMinus() == null)
			{
				realBounds = Rectangle.Intersect(context.GetCurrentClip(), clipBounds);
				DrawNode(node, context, realBounds);
			}
			else
			{
				DrawNode(node, context, context.GetCurrentClip());
			}

			// The separator is drawn on the row's last pixel line; DrawNodeFrame shortens the
			// frame by one pixel under the same flag so the frame does not cover it.
			if (stateFlags[(ulong)OptionFlags.Lines])
				using (Pen p = new Pen(GetColor(eColor.RowHorzSeparator)))
				{
					context.Graphics.DrawLine(p, context.Bounds.X, context.Bounds.Bottom - 1, context.Bounds.Right - 1, context.Bounds.Bottom - 1);
				}
		}

		private void DrawNodeControls(Node node, DrawContext context)
		{
			context.Node = node;
			for (int index = 0; index < NodeControls.Count; index++)
			{
				NodeControl nc = NodeControls[index];
				// Only controls implementing IDrawPrioritizedControl are drawn here, and only when
				// they are visible and visible for this node.
				if (nc is IDrawPrioritizedControl)
				{
					if (nc.Visible && IsNodeControlVisible(node, nc))
						nc.Draw(node, context);
				}
			}
		}

		protected virtual void DrawNode(Node node, DrawContext context, Rectangle bounds)
		{
			NodeControlData ndata;
			Rectangle realBounds;
			// prevClip is the clip that was active on entry; internal and selection-excluded
			// controls are clipped against it instead of the narrower bounds argument.
			Rectangle prevClip = context.GetCurrentClip();

			context.SaveCurrentClip();
			context.SaveCurrentBounds();
			foreach (NodeControlData data in Selector(node, ControlPartFilter.ContentBase))
			{
				ndata = data;
				// The focused node's control that is currently being edited is skipped, because
				// its editor is showing in its place.
				if (node == FocusedNode)
				{
					if (ndata.Control == CurrentEditor)
						continue;
				}

				realBounds = ndata.ContentBounds;
				// Controls with an empty width or height are skipped before any clip is set.
				if (realBounds.Width <= 0)
					continue;

				realBounds = ndata.ContentBounds;
				if (realBounds.Height <= 0)
					continue;

				if (ndata.Control.IsInternal || ndata.Control.ExcludeFromSelection)
					realBounds = Rectangle.Intersect(ndata.ContentBounds, prevClip);
				else
					realBounds = Rectangle.Intersect(ndata.ContentBounds, bounds);

				if (realBounds.Width == 0 || realBounds.Height == 0)
					continue;

				context.SetClip2(ref realBounds, false);
				context.Bounds = ndata.ContentBounds;
				// The full content bounds take the control's own measured size, which can differ
				// from the size of the allotted ContentBounds.
				context.ObjectContentFullBounds.Location = ndata.ContentBounds.Location;
				context.ObjectContentFullBounds.Size = ndata.ControlSize;
				context.contentSize = ndata.ControlSize;

				// For a selected node, controls excluded from selection are drawn with default
				// colors. When a plus-minus control exists, the other controls use default colors
				// only if IsDrawnBeforeEditor returns true for them.
				if (context.IsSelected
							&& !ndata.Control.IsInternal)
				{
					if (ndata.Control.ExcludeFromSelection)
						context.useDefaultColors = true;
					else if (NodeControls.GetPlusMinus() != null)
						context.useDefaultColors = IsDrawnBeforeEditor(ndata.Control);
				}

				context.Node = node;

				ndata.Control.Draw(node, context);
			}
			context.RestoreBounds();
			context.RestoreClip();
		}

		/// <summary>
		/// Determines if a control associated with node editor should be also (besides an editor) drawn
		/// </summary>
		private bool IsDrawnBeforeEditor(NodeControl nodeControl)
		{
			// The default answer is whether this control comes before the plus-minus control in
			// the NodeControls list; it is used when there are no columns or when both controls
			// share a column.
			bool result = NodeControls.IndexOf(nodeControl) < NodeControls.IndexOf(NodeControls.GetPlusMinus());
			if (Columns.Count == 0)
				return result;

			int focColumnId = NodeControls.GetPlusMinus().ColumnId;
			int columnId = nodeControl.ColumnId;

			if (columnId == focColumnId)
				return result;

			TreeColumn fc = NodeControls.GetPlusMinus().Column;
			// When the plus-minus column is missing or hidden, no other column's control is
			// treated as drawn before it.
			if (fc == null || !fc.Visible)			// column of the editor is not visible
				return false;

			TreeColumn tc = Columns.Find(columnId);
			// Otherwise column order decides: a control in the column at index 0 is drawn before a
			// plus-minus control in the column at index 1.
			return Columns.IndexOf(tc) < Columns.IndexOf(fc);
		}

		/// <summary>
		/// Fills the row background with alternating stripe colors for even and odd rows.
		/// </summary>
		private void DrawRowBackground(int row, DrawContext context)
		{
			// Row 0 takes the even gradient and row 1 the odd one, alternating from there.
			ColorGradient cg = GetColorGradient(row % 2 == 0 ? eColorGradient.EvenRowBkgnd : eColorGradient.OddRowBkgnd);
			GraphicsHelper.DrawRectangleGradient(context, cg);
		}

		/// <summary>
		/// Draws a rectangle arount tree node.
		/// </summary>
		private void DrawNodeFrame(DrawContext context, bool full)
		{
			int index;
			ColorGradient cg = null;
			Rectangle r;
			GraphicsPath p = null;
			r = context.Bounds;

			// With row separators on, the frame loses its bottom pixel so the separator drawn
			// afterwards stays visible.
			if (stateFlags[(ulong)OptionFlags.Lines])
			{
				index = r.Height;
				r.Height = index - 1;
			}

			if (!full)
			{
				// States that GetSelectionColors does not map leave the frame undrawn, and
				// clipBounds keeps its previous value.
				if (!GetSelectionColors(context, out var index1, out var colors1))
					return;

				Color boundColor = GetColor(index1);
				ColorGradient bounds = GetColorGradient(colors1);

				cg = bounds;

				// Rounded corners are used only when the frame is wider than three pixels.
				int cornerRadius = r.Width > 3 ? ThemeManager.SelectionRectCornerRadius : 0;
				if (cornerRadius > 0)
				{
					// The path is built one pixel smaller so its outline stays inside the row; the
					// same shrunk path is used both to fill and to stroke.
					index = r.Width;
					r.Width = index - 1;

					index = r.Height;
					r.Height = index - 1;

					p = GraphicsHelper.CreatePath(r, cornerRadius);
					GraphicsHelper.DrawPathGradient(context.Graphics, ref r, p, cg);
				}
				else
				{
					// The square case fills the full rectangle first, then shrinks it by one so
					// that DrawRectangle's outline falls on the last row and column of pixels.
					GraphicsHelper.DrawRectangleGradient(context.Graphics, r, cg);
					index = r.Width;
					r.Width = index - 1;
					index = r.Height;
					r.Height = index - 1;
				}

				// Antialiasing is switched on only for the outline, and the previous mode is
				// restored afterwards.
				SmoothingMode sm = context.Graphics.SmoothingMode;
				context.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
				using (Pen p1 = new Pen(boundColor))
				{
					if (cornerRadius > 0)
						context.Graphics.DrawPath(p1, p);
					else
						context.Graphics.DrawRectangle(p1, r);
				}
				context.Graphics.SmoothingMode = sm;
			}
			else
			{
				// A node with a full style gets no selection fill or outline, but the rectangle is
				// still shrunk so the focus rectangle below lines up the same way.
				index = r.Width;
				r.Width = index - 1;
				index = r.Height;
				r.Height = index - 1;
			}

			if (stateFlags[(ulong)OptionFlags.SelectedNodeBorder] && (context.SelectionState & eNodeSelectionState.IsFocused) != 0)
			{
				// Stores the inset focus rectangle for PaintNodeRow and DrawFocusRectangle. For
				// example, a 100x20 row at the origin shrinks to 99x19, and a shift of 2 gives
				// (2,2,95,15).
				index = FocusedNodeStyle.FocusRectShift;
				r.Inflate(-index, -index);
				clipBounds = r;
			}
		}

		private static bool GetSelectionColors(DrawContext context, out eColor borderColor, out eColorGradient backgroundColorGradient)
		{
			// Maps the selection state and enabled state to a border color and background
			// gradient. Inactive states share the disabled pair of their active state when the
			// control is disabled.
			switch (context.SelectionState)
			{
				case eNodeSelectionState.Focused:
					if (context.IsEnabled)
					{
						backgroundColorGradient = eColorGradient.FocusedNodeBkgnd;
						borderColor = eColor.FocusedNodeBorder;
					}
					else
					{
						backgroundColorGradient = eColorGradient.FocusedDisabledNodeBkgnd;
						borderColor = eColor.FocusedDisabledNodeBorder;
					}
					break;

				case eNodeSelectionState.FocusedInactive:
					if (context.IsEnabled)
					{
						backgroundColorGradient = eColorGradient.FocusedNodeBkgndInactive;
						borderColor = eColor.FocusedNodeBorderInactive;
					}
					else
					{
						backgroundColorGradient = eColorGradient.FocusedDisabledNodeBkgnd;
						borderColor = eColor.FocusedDisabledNodeBorder;
					}
					break;

				case eNodeSelectionState.Hot:
					if (context.IsEnabled)
					{
						backgroundColorGradient = eColorGradient.HotNodeBkgnd;
						borderColor = eColor.HotNodeBorder;
					}
					else
					{
						backgroundColorGradient = eColorGradient.HotDisabledNodeBkgnd;
						borderColor = eColor.HotDisabledNodeBorder;
					}
					break;

				case eNodeSelectionState.HotInactive:
					if (context.IsEnabled)
					{
						backgroundColorGradient = eColorGradient.HotNodeBkgndInactive;
						borderColor = eColor.HotNodeBorderInactive;
					}
					else
					{
						backgroundColorGradient = eColorGradient.HotDisabledNodeBkgnd;
						borderColor = eColor.HotDisabledNodeBorder;
					}
					break;

				case eNodeSelectionState.Selected:
					if (context.IsEnabled)
					{
						backgroundColorGradient = eColorGradient.SelectedNodeBkgnd;
						borderColor = eColor.SelectedNodeBorder;
					}
					else
					{
						backgroundColorGradient = eColorGradient.SelectedDisabledNodeBkgnd;
						borderColor = eColor.SelectedDisabledNodeBorder;
					}
					break;

				case eNodeSelectionState.SelectedInactive:
					if (context.IsEnabled)
					{
						backgroundColorGradient = eColorGradient.SelectedNodeBkgndInactive;
						borderColor = eColor.SelectedNodeBorderInactive;
					}
					else
					{
						backgroundColorGradient = eColorGradient.SelectedDisabledNodeBkgnd;
						borderColor = eColor.SelectedDisabledNodeBorder;
					}
					break;

				case eNodeSelectionState.SoftSelect:
					if (context.IsEnabled)
					{
						backgroundColorGradient = eColorGradient.SoftSelectedNodeBkgnd;
						borderColor = eColor.SoftSelectedNodeBorder;
					}
					else
					{
						backgroundColorGradient = eColorGradient.SoftSelectedDisabledNodeBkgnd;
						borderColor = eColor.SoftSelectedDisabledNodeBorder;
					}
					break;

				case eNodeSelectionState.SoftSelectInactive:
					if (context.IsEnabled)
					{
						backgroundColorGradient = eColorGradient.SoftSelectedNodeBkgndInactive;
						borderColor = eColor.SoftSelectedNodeBorderInactive;
					}
					else
					{
						backgroundColorGradient = eColorGradient.SoftSelectedDisabledNodeBkgnd;
						borderColor = eColor.SoftSelectedDisabledNodeBorder;
					}
					break;

				// Any other state, including None, returns false; the out values are placeholders
				// that callers should not use.
				default:
					backgroundColorGradient = 0;
					borderColor = eColor.TextEnabled;
					return false;
			}
			return true;
		}

		private void DrawFocusRectangle(DrawContext context)
		{
			// Draws nothing until a non-empty focus rectangle has been stored.
			if (clipBounds.Width == 0 || clipBounds.Height == 0)
				return;

			using (Pen p = new Pen(context.GetColor(eColor.FocusRectBkgnd)))
			{
				// A solid background pass under a dotted foreground pass gives a two-color dotted
				// outline.
				p.DashStyle = DashStyle.Solid;
				context.Graphics.DrawRectangle(p, clipBounds);
				p.Color = context.GetColor(eColor.FocusRectForeground);
				p.DashStyle = DashStyle.Dot;
				context.Graphics.DrawRectangle(p, clipBounds);
			}
		}

		/// <summary>
		/// Fills the part of the client area that lies beyond the node area.
		/// </summary>
		private void FillEmptyArea(Graphics g)
		{
			Rectangle bounds = ClientRectangle;
			// Fills the block whose top-left corner is dirtyRect's bottom-right corner and whose
			// size is the client size minus dirtyRect's size. With a 500x400 client area and a
			// dirtyRect of (0,0,450,380), it fills (450,380,50,20).
			g.FillRectangle(SystemBrushes.Control, new Rectangle(dirtyRect.Right, dirtyRect.Bottom, bounds.Width - dirtyRect.Width, bounds.Height - dirtyRect.Height));
		}

		private void DrawDropMark(Graphics g, ref Rectangle innerBounds)
		{
			int y;
			GraphicsPath p;
			Brush b;

			// The mark is limited to the part of the target row that lies inside innerBounds; if
			// nothing remains, nothing is drawn.
			Rectangle lr = CalculateNodeBounds(DragDropState.TargetNode, HitPart.WholeRow);
			lr.Intersect(innerBounds);
			if (lr.Width == 0 || lr.Height == 0)
				return;

			// Before places the mark at the row's top; every other position places it at the row's
			// bottom.
			y = DragDropState.Position == eDropPosition.Before ? lr.Y : lr.Bottom;
			using (Pen p1 = new Pen(GetColor(eColor.DropMark), 2f))
			{
				g.DrawLine(p1, lr.X, y + 1, lr.Right, y + 1);
			}

			// Each end of the two-pixel line gets a small filled wedge four pixels long: the left
			// wedge starts two pixels left of the row and points right.
			int step = 4;
			int x = lr.X - 2;
			p = new GraphicsPath(FillMode.Winding);
			p.AddLines(new[] { new Point(x + step, y), new Point(x, y - step - 1 + 1), new Point(x, y + step + 1), new Point(x + step, y + 2 - 1) });
			b = new SolidBrush(GetColor(eColor.DropMark));
			try
			{
				g.FillPath(b, p);
				p.Reset();

				// The right wedge is the mirror image, placed two pixels left of the row's right
				// edge.
				x += lr.Width;
				p.AddLines(new[] { new Point(x, y), new Point(x + step, y - step - 1 + 1), new Point(x + step, y + step + 1), new Point(x, y + 2 - 1) });
				g.FillPath(b, p);
			}
			finally
			{
				b.Dispose();
			}
		}

		/// <summary>
		/// Draws connecting lines from the current tree node to its root.
		/// </summary>
		private void DrawTreeLines(Node node, DrawContext context, ObjectBounds bounds)
		{
			Node parent;
			int column, yTop, yBottom, yMiddle;
			TreeColumn c;
			int x2, w;
			bool visible;
			int h;
			Rectangle r;
			bool isFirstInParent;

			// With columns, lines are drawn only inside the column holding the plus-minus control,
			// or the first visible column when there is none. The early returns happen before any
			// bounds or clip are saved, so there is nothing to restore.
			if (Columns.Count > 0)
			{
				c = NodeControls.GetPlusMinus() == null ? Columns.FirstVisible : Columns.Find(NodeControls.GetPlusMinus().ColumnId);
				if (c == null || !c.Visible)
					return;
				ObjectBounds columnBounds = c.Bounds;
				Rectangle b = context.Bounds;
				b.X = columnBounds.StartPos;
				b.Width = columnBounds.Size;
				r = Rectangle.Intersect(context.GetCurrentClip(), b);
				if (r.Width == 0 || r.Height == 0)
					return;
				context.SaveAndSetBounds2(ref b);
				x2 = b.X;
			}
			else
			{
				context.SaveCurrentBounds();
				r = context.GetCurrentClip();
				x2 = context.Bounds.X - ScrollXShift;
			}

			// For a node whose real height differs from its row size, the clip height becomes the
			// real size, limited to the display area.
			if (bounds.Size != bounds.RealSize)// node with multiple heights
			{
				r.Height = bounds.RealSize;
				r.Intersect(NodeDisplayRectangle);
			}

			context.SetClip2(ref r, true);
			h = context.Bounds.Height / 2;

			parent = node;
			w = (NodeControls.GetPlusMinus() ?? plusMinusControl).MeasurePaddedSize(node, context).Width;
			// Gives the x of this node's vertical line, centered under the expander. For x2 0,
			// RootIndent 10, level 2, NodeIndent 16 and an expander width of 9, this is 10 + 36 +
			// 4 = 50.
			column = (x2 + RootIndent) + (node.Level * (NodeIndent + 5)) + w / 2;

			visible = stateFlags[(ulong)OptionFlags.RootLines];
			// Without root lines, nodes below the top level move left by one indent because the
			// root level gets no line.
			if ((node.Level > 0) && (!visible))
			{
				column -= NodeIndent;
			}

			isFirstInParent = node.Row == 0;

			// Walks from the node up through its ancestors, drawing one vertical segment per level
			// and stepping left by NodeIndent + 5 each time.
			while (parent != null)
			{
				// Without root lines, the walk stops before reaching the level directly under
				// Root.
				if (ReferenceEquals(parent.RealParent, Root) && !visible)
					break;

				yTop = context.Bounds.Y;
				yBottom = yTop + bounds.RealSize;
				yMiddle = yTop + h;

				// The node itself gets a horizontal stub to its content. As the last sibling, its
				// vertical line stops at the middle, giving a corner shape.
				if (ReferenceEquals(parent, node))
				{
					context.Graphics.DrawLine(focusPen, column, yMiddle, (column + NodeIndent) - (w / 2), yMiddle);
					if (parent.NextSiblingNode == null)
					{
						yBottom = yMiddle;
					}
				}

				// Ancestors that have a later sibling get a full-height vertical line through this
				// row; ancestors without one draw nothing at their level.
				if (parent.NextSiblingNode != null || ReferenceEquals(parent, node))
				{
					// isFirstInParent is fixed before the loop from node.Row, so when it is true
					// every vertical segment in this row starts at the middle.
					if (isFirstInParent)
						yTop = yMiddle;
					context.Graphics.DrawLine(focusPen, column, yTop, column, yBottom);
				}

				parent = parent.Parent;
				column -= NodeIndent + 5;
			}

			context.RestoreBounds();
			context.RestoreClip();
		}
	}
}
