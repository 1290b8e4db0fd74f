/*
 * Handles a press on a column header: a click sorts the column, and a move past the system drag
 * threshold turns the press into a drag that reorders columns. BeginColumnDrag must run first to
 * record the pressed column and the press point. HandleMouseMove then either tracks hovering or,
 * once dragging, works out the drop index. OnRender draws a translucent snapshot of the header
 * under the cursor plus an insertion mark, and HandleMouseUp applies the move or the sort. The
 * snapshot bitmap is built when the drag starts and freed by OutMenuCloseEvent on dispose, focus
 * loss or Escape.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Exceptions;
using QuataVik.FlexibleTreeView.Themes;

internal sealed class ColumnDragController : BaseRenderer
{
	/// <summary>
	/// The column the press began on; it stays fixed for the whole gesture, while Column is cleared
	/// whenever the pointer leaves it.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private TreeColumn outColumn;

	/// <summary>
	/// True after BeginColumnDrag until the pointer first moves past SystemInformation.DragSize on
	/// either axis.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool dragPending;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool dragStarted;

	/// <summary>
	/// Client point of the press, used for the drag threshold and for the grab offset in
	/// bitmapSpare.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Point dragStartedPosition;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Bitmap OutMenuColumnBitmap;

	/// <summary>
	/// Horizontal distance from the column's start to the press point, so the snapshot keeps the
	/// same spot under the cursor.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int bitmapSpare;

	/// <summary>
	/// -1 means no valid drop; otherwise the index of the column the dragged one would be placed
	/// before, and Columns.Count means after the last one.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int toIndex;

	/// <summary>
	/// Result of RaiseColumnIndexChanging for the current target; it blocks the move on mouse up
	/// and switches the mark to the denied image.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool moveCancelled;

	public ColumnDragController(FlexibleTreeView treeview)
		: base(treeview)
	{
	}

	public override bool DragActive()
	{
		return dragStarted;
	}

	public override void Dispose()
	{
		// Releases mouse capture and the snapshot bitmap.
		OutMenuCloseEvent();
		GC.SuppressFinalize(this);
	}

	private void OutMenuCloseEvent()
	{
		TreeViewHost.Capture = false;

		if (OutMenuColumnBitmap != null)
		{
			OutMenuColumnBitmap.Dispose();
			OutMenuColumnBitmap = null;
		}
	}

	internal override void BeginCapture()
	{
		TreeViewHost.Capture = true;
	}

	public void BeginColumnDrag(TreeColumn column, MouseEventArgs e)
	{
		Column = column;
		outColumn = column;
		base.ColumnControl = null;

		dragPending = true;
		dragStarted = false;

		dragStartedPosition = e.Location;

		// Clears any drop target left over from an earlier drag.
		toIndex = -1;
	}

	internal override void HandleFocusLost(bool Reset)
	{
		OutMenuCloseEvent();
	}

	internal override void HandleMouseDown(MouseActionArgs e, DrawContext drawContext)
	{
	}

	internal override void HandleMouseUp(MouseActionArgs e, DrawContext drawContext)
	{
		e.Handled = true;

		TreeViewHost.ResetCursor();

		// Moving
		if (dragStarted)
		{
			if (toIndex != -1 && !moveCancelled)
				outColumn.Index = toIndex > outColumn.Index ? toIndex - 1 : toIndex; // toIndex: the column it goes before

			dragStarted = false;
			return;
		}

		// Column is null when the button was released off the pressed column, so only a repaint
		// happens and nothing is sorted.
		if (Column == null || Column != outColumn)
		{
			TreeViewHost.ViewUpdate();
			return;
		}

		if (!Column.Sortable)
			return;

		TreeColumn SortedColumn = null; // A sorted column ignoring CTRL KEY
		SortOrder previousOrder;

		// Without Ctrl, or when multi-column sort is off, every other column's order is cleared
		// before this one is advanced.
		if ((e.ModifierKeys & Keys.Control) == Keys.None || !TreeViewHost.Options.Sorting.AllowMultiColumnSort)
		{
			// Clear sorting of all columns but the column being sorted
			TreeViewHost.AddStateFlags(UpdateFlags.Summaries);
			foreach (TreeColumn column in TreeViewHost.Columns)
			{
				if (column != Column)
				{
					previousOrder = column.SortOrder;
					column.SortOrder = SortOrder.None;
					// Remembers the last column whose order really changed when cleared.
					if (column.SortOrder != previousOrder)
						SortedColumn = column;
				}
			}

			TreeViewHost.RemoveStateFlags(UpdateFlags.Summaries);
		}

		// Sort my column
		previousOrder = Column.SortOrder;
		Column.SortOrder = NextSortOrder();

		// If the clicked column's SortOrder reads back unchanged but another column was cleared,
		// the change event is raised for that cleared column.
		if (Column.SortOrder == previousOrder && SortedColumn != null)
			TreeViewHost.RaiseColumnSortOrderChanged(SortedColumn, true);
	}

	internal override bool HandleMouseMove(MouseEventArgs e, DrawContext drawContext)
	{
		if (dragPending)
		{
			if (Math.Abs(e.X - dragStartedPosition.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - dragStartedPosition.Y) > SystemInformation.DragSize.Height)
			{
				dragPending = false;
				// A column that isn't draggable shows the No cursor; dragPending is already
				// cleared, so the threshold isn't tested again.
				if (outColumn.Draggable)
				{
					Column = outColumn;
					OutEvent_Set();
					dragStarted = true;
				}
				else
				{
					TreeViewHost.SetCursorSafely(Cursors.No);
				}
			}
		}

		bool Changed;

		if (!dragStarted)
		{
			// While not dragging, Column stays set only while the pointer is over the pressed
			// column, and a repaint happens only when that changes.
			TreeColumn SelectedColumn = FindColumn(e, false);
			if (SelectedColumn != outColumn)
				SelectedColumn = null;

			Changed = Column != SelectedColumn;

			Column = SelectedColumn;
		}
		else
		{
			toIndex = -1;

			// Y is 0, so only the horizontal position picks the column.
			var clData = TreeViewHost.Columns.Find(new Point(e.X, 0));
			if (clData.Column != outColumn)
			{
				ObjectBounds Bounds;
				if (clData.Column != null)
				{
					// On a column
					Bounds = clData.Column.Bounds;
					// Bounds are moved by the scroll shift so they compare with client X.
					Bounds.StartPos -= TreeViewHost.ScrollXShift;

					// The left half of a column targets that column; the right half targets the
					// next visible column, or Count for the last one. For example, a column at 100
					// with size 80 has its middle at 140, so X 130 targets that column.
					if (e.X < Bounds.StartPos + Bounds.Size / 2)
						toIndex = clData.Column.Index;
					else if (clData.Column.NextVisible != null)
						toIndex = clData.Column.NextVisible.Index;
					else
						toIndex = TreeViewHost.Columns.Count;
				}
				else
				{
					// At right or left
					Bounds = TreeViewHost.Columns.LastVisible.Bounds;
					Bounds.StartPos -= TreeViewHost.ScrollXShift;
					if (e.X > Bounds.EndPos) // At right
						toIndex = TreeViewHost.Columns.Count;
				}

				if (toIndex != -1)
				{
					// Drops that would leave the column where it is are dropped: before itself,
					// before the next index, before its next visible column when hidden columns
					// lie between, or any spot to its right when it is the last visible column.
					if (toIndex == outColumn.Index || toIndex == outColumn.Index + 1)
					{
						toIndex = -1;
					}
					else if (outColumn.NextVisible != null)
					{
						if (outColumn.NextVisible.Index == toIndex)
							toIndex = -1;
					}
					else if (toIndex > outColumn.Index)
					{
						toIndex = -1;
					}

					if (toIndex != -1)
						moveCancelled = TreeViewHost.RaiseColumnIndexChanging(outColumn, toIndex > outColumn.Index ? toIndex - 1 : toIndex);
				}
			}

			// During a drag every move repaints, so the snapshot follows the cursor.
			Changed = true;
		}

		if (Changed)
			TreeViewHost.ViewUpdate();

		return true;
	}

	internal override void HandleKeyDown(KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Escape)
		{
			// Escape releases capture and the bitmap and marks the key handled, so the base
			// handler isn't called.
			TreeViewHost.ApplyFocusOrMouseState(true);
			OutMenuCloseEvent();
			e.Handled = true;
			return;
		}

		base.HandleKeyDown(e);
	}

	internal override void OnRender(DrawContext drawContext)
	{
		if (!dragStarted)
			return;

		// The clip is reset so the mark and snapshot can paint outside the current clip.
		drawContext.Graphics.ResetClip();

		// From Here
		int X;
		if (toIndex != -1)
		{
			int PosX;

			// A target of Count or more puts the mark at the end of the last visible column.
			if (toIndex >= TreeViewHost.Columns.Count)
				PosX = TreeViewHost.Columns.LastVisible.Bounds.EndPos;
			else
				PosX = TreeViewHost.Columns[toIndex].Bounds.StartPos;

			var Image = TreeViewHost.GetImage(moveCancelled ? eVisualElement.ColumnDragPositionMarkDenied : eVisualElement.ColumnDragPositionMark);
			if (Image == null)
				throw new ImageNotDefinedException(eVisualElement.ColumnDragPositionMark);

			// The mark is centred on PosX and drawn just below the header row.
			drawContext.Graphics.DrawImage(Image, PosX - Image.Width / 2, TreeViewHost.ColumnHeaderHeight, Image.Width, Image.Height);
		}

		// From Bitmap
		X = TreeViewHost.PointToClient(Cursor.Position).X - bitmapSpare;

		drawContext.Bounds.X += TreeViewHost.ScrollXShift;
		drawContext.Graphics.DrawImage(OutMenuColumnBitmap, X, 0, OutMenuColumnBitmap.Width, OutMenuColumnBitmap.Height);
		// Restores the bounds shift made before the draw.
		drawContext.Bounds.X -= TreeViewHost.ScrollXShift;
	}

	private void OutEvent_Set()
	{
		ObjectBounds columnBounds = Column.Bounds;

		// The bitmap is one header high and as wide as the column, in an ARGB format so alpha can
		// be scaled.
		OutMenuColumnBitmap = new Bitmap(columnBounds.Size, TreeViewHost.ColumnHeaderHeight, PixelFormat.Format32bppArgb);
		var imageContext = new DrawContext(TreeViewHost, OutMenuColumnBitmap);
		try
		{
			imageContext.Bounds = new Rectangle(0, 0, OutMenuColumnBitmap.Width, OutMenuColumnBitmap.Height);
			imageContext.SetClipFromBounds(false);
			// Draw Header in Image 
			var treeColumnContext = new ColumnContext(eColumnVisualState.Normal, false);
			imageContext.drawState |= DrawFlags.TreeColumnOUT;
			outColumn.Draw(treeColumnContext, imageContext);
			// Set transparency on it
			BitmapExtensions.ScaleAlpha(OutMenuColumnBitmap, 150);

			// For example, a press at X 130 on a column starting at 100 gives 30.
			bitmapSpare = dragStartedPosition.X - columnBounds.StartPos;

			// Draw Bitmap border
			var borderPen = new Pen(Color.FromArgb(150, Color.Red));
			try
			{
				borderPen.DashStyle = DashStyle.Dot;
				// Shrinking by one pixel keeps the right and bottom edges of DrawRectangle inside
				// the bitmap.
				imageContext.Bounds.Width -= 1;
				imageContext.Bounds.Height -= 1;
				imageContext.Graphics.DrawRectangle(borderPen, imageContext.Bounds);
			}
			finally
			{
				borderPen.Dispose();
			}
		}
		finally
		{
			imageContext.Dispose();
		}
	}

	/// <summary>
	/// Cycles Ascending to Descending, then Descending to None when ThreeStateSortOrder is set and
	/// to Ascending otherwise; None and any other value go to Ascending.
	/// </summary>
	private SortOrder NextSortOrder()
	{
		switch (Column.SortOrder)
		{
			case SortOrder.Ascending:
				return SortOrder.Descending;

			case SortOrder.Descending:
				if (Column.ThreeStateSortOrder)
					return SortOrder.None;
				else
					return SortOrder.Ascending;
			default:
				return SortOrder.Ascending;
		}
	}
}
