/*
 * Resizes a column by dragging its header edge. BeginResize records the column, its width and a
 * start point shifted by the horizontal scroll, and BeginCapture takes the mouse. Each mouse move
 * then sets the width from how far the mouse has travelled, and mouse-up ends the drag. Escape, or
 * losing focus during a drag, puts the starting width back.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Columns.Controls;
using QuataVik.FlexibleTreeView.Events.Treeviews;

#region behaviors

sealed class ColumnResizeBehavior : TreeColumnHeader
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Point startPoint;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int initialColWidth;

    public ColumnResizeBehavior(QuataVik.FlexibleTreeView.FlexibleTreeView treeview) : base(treeview, null)
    {
    }

    public override bool DragActive()
    {
        // A drag counts as active for as long as the host holds mouse capture.
        return TreeViewHost.Capture;
    }

    public void BeginResize(TreeColumn column, Point mousePoint)
    {
        Column = column;
        ColumnControl = null;

        initialColWidth = column.Width;
        startPoint = mousePoint;
        // Shifting by the scroll offset keeps the start point in content coordinates, so scrolling
        // during the drag does not skew the width.
        startPoint.X += TreeViewHost.ScrollXShift;
    }

    public override void Dispose()
    {
        TreeViewHost.Capture = false;
        GC.SuppressFinalize(this);
    }

    internal override void BeginCapture()
    {
        TreeViewHost.Capture = true;
    }

    internal override void HandleFocusLost(Boolean actionDone)
    {
        if (initialColWidth != -1)
            ActionResizeColumn(initialColWidth);
    }

    internal override void HandleMouseDown(MouseActionArgs e, DrawContext context1)
    { }

    internal override void HandleMouseUp(MouseActionArgs e, DrawContext context1)
    {
        initialColWidth = -1;
        TreeViewHost.Capture = false;
    }

    internal override bool HandleMouseMove(MouseEventArgs e, DrawContext context1)
    {
        if (initialColWidth != -1)
        {
            // The new width is the starting width plus the mouse's travel in content coordinates,
            // e.g. 100 + (80 + 0 - 50) = 130.
            int w = initialColWidth + e.Location.X + TreeViewHost.ScrollXShift - startPoint.X;

            ActionResizeColumn(w);
        }

        return true;
    }

    private void ActionResizeColumn(int width)
    {
        // Without auto-fit the width is assigned as is; with it, the width is clamped to MinWidth
        // and, when nonzero, MaxWidth, so 30 with MinWidth 40 becomes 40.
        if (TreeViewHost.Options.Column.AutoFitColumns == false)
            Column.Width = width;
        else
        {
            int oldMinW = Column.MinWidth;
            int oldMaxW = Column.MaxWidth;

            if (width < Column.MinWidth)
                width = Column.MinWidth;

            if (Column.MaxWidth != 0 && width > Column.MaxWidth)
                width = Column.MaxWidth;

            // Both limits are set to the target width only for this assignment, then the previous
            // limits are restored.
            Column.SetWidthLimits(width, width);
            Column.Width = width;

            // RESET
            Column.SetWidthLimits(oldMinW, oldMaxW);
        }
    }

    internal override void HandleKeyDown(KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
            ActionResizeColumn(initialColWidth);
            TreeViewHost.ApplyFocusOrMouseState(true);
            TreeViewHost.FullRepaint();

            e.Handled = true;
            return;
        }
        else
            base.HandleKeyDown(e);
    }
}

#endregion
