/*
 * Draws the column headers, column separator lines and per-node summary items, and routes keyboard
 * and mouse input. The input overrides follow one pattern: raise the registered tree event as a
 * before-action (stopping if a handler marks it handled), let the current node editor from
 * GetNodeEditor act, then node controls, then the built-in expand/collapse behaviour, and finally
 * raise the same event object again as an after-action. The active editor is swapped with
 * SetNodeEditor among the scrolling, mouseHandler, keyHandler, defaultMouseHandler, animator,
 * hotkeys and autoScroller objects, depending on where the cursor is and which modifier keys are
 * held. The columnContext and drawContext fields, HotNode, DragOrigin and the hover timers are
 * shared by these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Summaries.Items;
using QuataVik.FlexibleTreeView.Text.Html;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView
{
public partial class FlexibleTreeView : Control, IMessageFilter
{
    /// <summary>
    /// Sets the enabled, focus and selection state of the draw context for a node.
    /// </summary>
    internal void UpdateNodeSelectionState(Node n, int row, DrawContext context)
    {
        // A node counts as enabled only when both the control and the node itself are enabled.
        context.IsEnabled = Enabled && n.Enabled;
        // Focus is assumed while the layout is dirty; with no current editor the null-conditional
        // call yields null, which compares as not focused.
        context.IsFocused = IsLayoutDirty() || CurrentEditor?.HasEditorFocus() == true;

        // With selection suppressed only the enabled and focus flags are refreshed, and
        // SelectionState keeps whatever value the context already held.
        if (HasStateFlag(UpdateFlags.SelectionSuppressed))
        {
            return;
        }

        // A row of -1 means the caller has no row, so the node's own Row is tested. Selection
        // takes precedence over drag-target and hover states.
        if (IsRowSelected(row != -1 ? row : n.Row))
        {
            if (n == FocusedNode)
            {
                // The focused node is drawn as Focused or FocusedInactive depending on whether the
                // control has focus.
                context.SelectionState = context.IsFocused ? eNodeSelectionState.Focused : eNodeSelectionState.FocusedInactive;
            }
            else if (context.IsFocused)
            {
                context.SelectionState = eNodeSelectionState.Selected;
            }
            else if (!stateFlags[2048ul])
            {
                context.SelectionState = eNodeSelectionState.SelectedInactive;
            }
        }
        else if (DragDropState.IsDragging && DragDropState.TargetNode == n)
        {
            // During a drag the target node gets the Hot state regardless of focus, provided it is
            // hoverable.
            if (DragDropState.TargetNode.Hoverable)
            {
                context.SelectionState = eNodeSelectionState.Hot;
            }
        }
        else if (HotNode == n)
        {
            // Any hover style other than Standard and SoftSelect leaves the hot node's state
            // untouched.
            if (hoverStyle == eHoverStyle.Standard)
            {
                context.SelectionState = context.IsFocused ? eNodeSelectionState.Hot : eNodeSelectionState.HotInactive;
            }
            else if (hoverStyle == eHoverStyle.SoftSelect)
            {
                // Until the soft-select style is ready, the hot node falls back to the ordinary
                // Hot or HotInactive look.
                if (SoftSelectedNodeStyle.IsSoftSelectReady)
                {
                    context.SelectionState = context.IsFocused ? eNodeSelectionState.SoftSelect : eNodeSelectionState.SoftSelectInactive;
                }
                else
                {
                    context.SelectionState = context.IsFocused ? eNodeSelectionState.Hot : eNodeSelectionState.HotInactive;
                }
            }
        }
    }

    /// <summary>
    /// Renders columns over optional states of visible nodes.
    /// </summary>
    private void DrawColumns(DrawContext context)
    {
        // Height of the header band; every header cell and the filler cell use it.
        var actualRowHeigth = GetColumnHeaderSpace();

        // The clip is saved here and restored at the end, so later drawing is not confined to the
        // last header cell.
        context.SaveCurrentClip();

        // Header cells are laid out left to right from x = 0. With widths 100 and 80, the cells
        // start at 0 and 100 and the offset ends at 180.
        int columnOffset = 0;
        foreach (TreeColumn column in Columns.VisibleColumns)
        {
            // The one shared columnContext is refreshed for each column, because hover and press
            // state differ per column.
            UpdateColumnVisualState(column, columnContext);
            context.Bounds = new Rectangle(columnOffset, dirtyRect.Y, column.Width, actualRowHeigth);
            context.SetClipFromBounds(false);

            column.Draw(columnContext, context);
            columnOffset += column.Width;
        }

        // Space left to the right of the last column. Example: dirty width 500, offset 180 and
        // ScrollXShift 20 give 340 pixels.
        int rowWidth = dirtyRect.Width - columnOffset + ScrollXShift;

        if (rowWidth > 0)
        {
            // The remaining space is filled with an empty header drawn with a null column, 10
            // pixels wider than the gap.
            context.Bounds = new Rectangle(columnOffset, dirtyRect.Y, rowWidth + 10, actualRowHeigth);
            context.SetClipFromBounds(false);

            // The visual state is reset because the last column may have left the shared context
            // as Hot or Pressed.
            columnContext.VisualState = eColumnVisualState.Normal;
            TreeColumn.DrawColumn(null, columnContext, context);
        }

        context.RestoreClip();
    }

    /// <summary>
    /// Renders column separators over optional states of visible nodes.
    /// </summary>
    private void DrawColumnSeparators(DrawContext context)
    {
        Rectangle nodeRect = NodeDisplayRectangle;

        // With no visible node area there is nothing to separate.
        if (nodeRect.Height <= 0)
        {
            return;
        }

        // The width is extended by the horizontal scroll shift so the right-edge test below covers
        // scrolled-off columns as well.
        nodeRect.Width += ScrollXShift;
        int columnOffset = 0;

        using (Pen pen = new Pen(GetColor(eColor.ColumnNodeSeparatorLine)))
        {
            foreach (TreeColumn column in Columns.VisibleColumns)
            {
                // Each line sits on a column's last pixel; the increment below moves the offset to
                // the next column's start. With widths 100 and 80, lines are drawn at x = 99 and x
                // = 179.
                columnOffset += column.Width - 1;
                // The loop ends at the first separator past the node area's right edge.
                if (columnOffset > nodeRect.Right)
                {
                    return;
                }

                // Separators left of the node area are skipped, but the loop keeps accumulating
                // widths.
                if (columnOffset >= nodeRect.X)
                {
                    context.Graphics.DrawLine(pen, columnOffset, nodeRect.Y, columnOffset, nodeRect.Bottom - 1);
                }

                columnOffset++;
            }
        }
    }

    /// <summary>
    /// Draws half-transparent (alpha 150) vertical lines at one column's start and end positions
    /// across the node area. When both positions coincide, only a single line is drawn.
    /// </summary>
    private void DrawColumnSeparator(DrawContext context, TreeColumn column)
    {
        Rectangle nodeRect = NodeDisplayRectangle;
        if (nodeRect.Height <= 0)
        {
            return;
        }

        ObjectBounds columnBound = Columns.GetBounds(column);

        using (Pen pen = new Pen(Color.FromArgb(150, GetColor(eColor.ColumnNodeSeparatorLine))))
        {
            context.Graphics.DrawLine(pen, columnBound.StartPos, nodeRect.Y, columnBound.StartPos, nodeRect.Bottom - 1);
            if (columnBound.StartPos != columnBound.EndPos)
            {
                context.Graphics.DrawLine(pen, columnBound.EndPos, nodeRect.Y, columnBound.EndPos, nodeRect.Bottom - 1);
            }
        }
    }

    internal void UpdateColumnVisualState(TreeColumn column, ColumnContext context)
    {
        // Every call first resets the shared context, so no hover, press or control state carries
        // over from the previously drawn column. The sort mark visibility is read from state flag
        // 1.
        context.ShowSortMark = stateFlags[1ul];
        context.VisualState = eColumnVisualState.Normal;
        context.HoverColumnControl = null;

        // Only the column being dragged by a ColumnDragController editor is shown Pressed.
        if (GetNodeEditor() is ColumnDragController columnDragController)
        {
            if (columnDragController.Column == column)
            {
                context.VisualState = eColumnVisualState.Pressed;
            }
        }
        else if (GetNodeEditor() is TreeColumnHeader columnHeader)
        {
            // When the header editor is over a column control, that control is recorded for every
            // column and no column becomes Hot.
            if (columnHeader.ColumnControl != null)
            {
                context.HoverColumnControl = columnHeader.ColumnControl;
            }
            else
            {
                if (columnHeader.Column == column && column.Hoverable)
                {
                    context.VisualState = eColumnVisualState.Hot;
                }
            }
        }
    }

    /// <summary>
    /// Returns the shared columnContext instance, so its contents are overwritten by the next call
    /// or by DrawColumns; callers should read it at once rather than keep it.
    /// </summary>
    internal ColumnContext GetColumnContext(TreeColumn column)
    {
        UpdateColumnVisualState(column, columnContext);
        return columnContext;
    }

    #region Node rendering

    /// <summary>
    /// The pen is created once and afterwards only recoloured. The dash style is reapplied on every
    /// call so that changes to gridDashStyle take effect.
    /// </summary>
    private void UpdateNodeLinePen()
    {
        if (focusPen == null)
        {
            focusPen = new Pen(GetColor(eColor.NodeLine));
        }
        else
        {
            focusPen.Color = GetColor(eColor.NodeLine);
        }
        focusPen.DashStyle = gridDashStyle;
    }

    /// <summary>
    /// For each node laid out within the given bounds, the node's summary items are looked up and
    /// drawn together with its background.
    /// </summary>
    private void DrawSummaries(ObjectBounds ob, DrawContext context)
    {
        foreach (NodeLayoutInfo source in EnumerateObjectBounds(ob))
        {
            Node node = source.Node;

            IList<ISummaryItem> summaryItems = GetNodeSummaryItems(node);
            DrawNodeWithSummaries(node, summaryItems, context, source.NodeBounds, source.ContentBounds);
        }
    }

    /// <summary>
    /// Outer rectangle is the max node rectangle possible (whole row); inner (optional) is node rectangle visible without summaries.
    /// </summary>
    private void DrawNodeWithSummaries(Node node, IEnumerable summaryItems, DrawContext context, Rectangle outerNodeRect, Rectangle innerNodeRect)
    {
        // Bounds cover the whole row while the clip is limited to the inner rectangle, so the
        // border spans the row but is cut to the visible node area.
        context.Bounds = outerNodeRect;
        context.SetClip(innerNodeRect, false);
        // The border and background are drawn even when the node has no summary items.
        DrawSummaryBorder(node, context);

        if (summaryItems == null)
        {
            return;
        }

        // Items are laid out inside a one-pixel inset so they do not cover the border.
        context.Bounds.Inflate(-1, -1);

        // The layout seed is taken from the inset bounds; GetOrderedItems yields one entry per
        // item with its own outer and content rectangles.
        SummaryEntry createInfo = SummaryEntry.FromDrawContext(context);
        IEnumerable<SummaryEntry> spitPrintInfoEnumer = GetOrderedItems(summaryItems, createInfo);
        foreach (SummaryEntry printInfo in spitPrintInfoEnumer)
        {
            // Each item is drawn with its own bounds and clipped to its content rectangle.
            context.Bounds = printInfo.itemBounds;
            context.SetClip(printInfo.contentBounds, false);
            printInfo.item.Draw(node, context);
        }
    }

    private void DrawSummaryBorder(Node node, DrawContext context)
    {
        // When a paint-summary-background handler reports that it painted, the default background
        // is skipped.
        if (RaisePaintSummaryBackground(null, node, context))
        {
            return;
        }
        SummaryItem.DrawBackground(this, context, eColor.SummariesBorder, eColorGradient.SummariesBkgnd);
    }

    #endregion

    #region Actions

    /// <summary>
    /// Replaces the target tree's contents with clones of this tree's root-level nodes, inside a
    /// BeginUpdate/EndUpdate pair so the target refreshes once.
    /// </summary>
    public void CopyTo(FlexibleTreeView targetTree)
    {
        ArgumentChecks.RequireNotNull(targetTree, "targetTree");

        targetTree.BeginUpdate();
        targetTree.Clear();

        foreach (Node rootNode in Root.Nodes)
        {
            Node newNode = (Node)rootNode.Clone();
            targetTree.Root.Add(newNode);
        }

        targetTree.EndUpdate();
    }

    /// <summary>
    /// With true, switches the editor to the scrolling one and refreshes the hot node, returning
    /// true only when the editor actually changed. With false, it re-chooses the editor from the
    /// cursor position and the modifier keys.
    /// </summary>
    internal bool ApplyFocusOrMouseState(bool pEnabled)
    {
        if (pEnabled)
        {
            if (GetNodeEditor() != scrolling)
            {
                SetNodeEditor(scrolling);
                RefreshHotNode();
                return true;
            }
            return false;
        }
        return ProcessCursorMouse();
    }

    internal bool ProcessCursorMouse()
    {
        // Builds a synthetic mouse event from the current cursor position and buttons, with a
        // click count of 1 and no wheel delta.
        Point mousePosition = PointToClient(MousePosition);
        MouseEventArgs e = new MouseEventArgs(MouseButtons, 1, mousePosition.X, mousePosition.Y, 0);
        return ProcessMouseStateChange(e);
    }

    private bool ProcessMouseStateChange(MouseEventArgs e)
    {
        bool changed = false;
        // While the current editor is dragging, the editor is never switched.
        if (GetNodeEditor().DragActive())
        {
            return false;
        }
        ChangeTracker success;
        // The choice order is: over the header, then Shift, then Control, then plain scrolling.
        // When Shift and Control are both held, Shift wins.
        if (IsPointInHeader(e.Location))
        {
            success = defaultMouseHandler;
        }
        else if ((ModifierKeys & Keys.Shift) != 0)
        {
            success = mouseHandler;
        }
        else
        {
            success = (ModifierKeys & Keys.Control) != 0 ? (ChangeTracker)keyHandler : scrolling;
        }

        // Editors are compared by type, so a different instance of the same type does not trigger
        // a switch. The return value is true only when a switch happened.
        if (success != null && GetNodeEditor().GetType() != success.GetType())
        {
            SetNodeEditor(success);
            changed = true;
        }

        return changed;
    }

    #endregion

    #region overrides

    protected override bool IsInputKey(Keys keyData)
    {
        // Claims the arrow keys and the Ctrl+A combination as input keys, tested by bit masks, so
        // they reach OnKeyDown instead of being used for dialog navigation.
        if ((keyData & Keys.Up) == Keys.Up || (keyData & Keys.Down) == Keys.Down || (keyData & Keys.Left) == Keys.Left || (keyData & Keys.Right) == Keys.Right || (keyData & (Keys.A | Keys.Control)) == (Keys.A | Keys.Control))
        {
            return true;
        }
        return base.IsInputKey(keyData);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // The event args object is created only when a KeyDown handler is registered, and the same
        // object is reused for the after-action raise.
        KeyEventArgsEx ex = null;
        var handler = eventRegistry.Get<TreeEventHandler<KeyEventArgsEx>>(EventKey.KeyDown);
        if (handler != null)
        {
            ex = new KeyEventArgsEx(e, true);
            handler(this, ex);
            if (ex.Handled)
            {
                return;
            }
        }

        // Editor and node-control key handling runs inside an update scope tagged as
        // keyboard-driven.
        using (TreeViewUpdateScope writeLockManager = new TreeViewUpdateScope(this, NodeRef.Keyboard))
        {
            // The current editor gets the first chance at the key.
            GetNodeEditor().HandleKeyDown(e);

            if (e.Handled == false)
            {
                // With Shift or Control held, the key is passed again when the header editor is
                // active, or when the modifiers caused an editor switch, so the new editor also
                // sees it.
                if (e.Shift || e.Control)
                {
                    if (GetNodeEditor() is TreeColumnHeader || ApplyFocusOrMouseState(false))
                    {
                        GetNodeEditor().HandleKeyDown(e);
                    }
                }
                if (e.Handled == false)
                {
                    // Node controls are tried in order, and the first one to mark the key handled
                    // stops the loop.
                    foreach (NodeControl item in NodeControls)
                    {
                        item.KeyDown(e);
                        if (e.Handled)
                        {
                            break;
                        }
                    }
                }
            }
        }

        if (e.Handled)
        {
            // A handled key may have moved nodes or the selection, so the hot node is recomputed
            // from the current cursor position.
            RefreshHotNode();
        }

        // The handler is fetched again and called with the args switched to after-action.
        handler = eventRegistry.Get<TreeEventHandler<KeyEventArgsEx>>(EventKey.KeyDown);
        if (handler != null)
        {
            ex.SetBeforeAction(false);
            handler(this, ex);
        }
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        KeyEventArgsEx ex = null;
        var handler = eventRegistry.Get<TreeEventHandler<KeyEventArgsEx>>(EventKey.KeyUp);
        if (handler != null)
        {
            // Before-action raise: a handler marking the args handled cancels all further key-up
            // processing.
            ex = new KeyEventArgsEx(e, true);
            handler(this, ex);
            if (ex.Handled)
            {
                return;
            }
        }

        using (TreeViewUpdateScope writeLockManager = new TreeViewUpdateScope(this, NodeRef.Keyboard))
        {
            GetNodeEditor().HandleKeyUp(e);
            if (e.Handled == false)
            {
                // Releasing Shift or Control re-chooses the editor; if it changes, the new editor
                // receives the key-up as well.
                if (e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.ControlKey)
                {
                    if (ApplyFocusOrMouseState(false))
                    {
                        GetNodeEditor().HandleKeyUp(e);
                    }
                }
                if (e.Handled == false)
                {
                    foreach (NodeControl item in NodeControls)
                    {
                        item.KeyUp(e);
                        if (e.Handled)
                        {
                            // A node control that handles the key-up makes the method return at
                            // once, so in this path the after-action KeyUp event is not raised.
                            return;
                        }
                    }
                }
            }
        }

        handler = eventRegistry.Get<TreeEventHandler<KeyEventArgsEx>>(EventKey.KeyUp);
        if (handler != null)
        {
            ex.SetBeforeAction(false);
            handler(this, ex);
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        // A click first takes focus; the existing comment below covers the early return when an
        // editor was open.
        if (Focused == false)
        {
            bool editing = CurrentEditor != null;
            Focus();
            if (editing && e.Button != MouseButtons)
            {
                // ctx menu must be handled
                return;
            }
        }

        // A new press clears the tooltip, stops the edit timer and unlocks drag-drop state before
        // anything else runs.
        HideTooltip();
        StopEditTimer();
        DragDropState.isLocked = false;

        // The press point is stored; OnMouseMove measures drag-start distance and the
        // selection-rectangle origin from it.
        DragOrigin = e.Location;

        MouseActionArgs mouseEventArgs = CreateMouseActionArgs(e);

        TreeEventHandler<MouseActionArgs> eventHandler = eventRegistry.Get<TreeEventHandler<MouseActionArgs>>(EventKey.MouseDown);
        if (eventHandler != null)
        {
            // Before-action raise: a handler that marks the args handled suppresses all built-in
            // processing and the after-action raise.
            mouseEventArgs.SetIsBeforeAction(true);
            eventHandler(this, mouseEventArgs);
            if (mouseEventArgs.Handled)
            {
                return;
            }
        }

        // Left or right presses on a column header are consumed by ProcessColumnMouse when it
        // returns true.
        if ((e.Button & (MouseButtons.Left | MouseButtons.Right)) != 0 && ProcessColumnMouse(e, mouseEventArgs))
        {
            return;
        }
        // When summary context menus are enabled, a right click opens the summary menu only if
        // there are no columns or a summary was hit, and the hit also found a column or the
        // add-column target.
        if (Options.Summary.ShowContextMenu && (e.Button & MouseButtons.Right) != 0)
        {
            HitTestResult hti = HitTest(e.Location);
            if (Columns.Count == 0 || hti.Summary != null)
            {
                if (hti.Column != null || hti.AddColumn != null)
                {
                    ShowSummaryMenu(e.Location, hti);
                    return;
                }
            }
        }

        // A draw context for the node under the mouse lets the node control pre-process the press
        // before the editor sees it.
        DrawContext context = PrepareDrawContext(mouseEventArgs);
        mouseEventArgs.NodeControl?.MouseDownPreProcess(mouseEventArgs, context);

        if (!mouseEventArgs.Handled)
        {
            // The editor is re-chosen from the cursor position and modifiers before it handles the
            // press, inside a mouse-tagged update scope.
            ApplyFocusOrMouseState(false);
            using (TreeViewUpdateScope writeLockManager = new TreeViewUpdateScope(this, NodeRef.Mouse))
            {
                GetNodeEditor().HandleMouseDown(mouseEventArgs, drawContext);
            }
        }

        if (mouseEventArgs.Handled == false)
        {
            if (mouseEventArgs.NodeControl != null)
            {
                mouseEventArgs.NodeControl.MouseDown(mouseEventArgs, context);

                if (mouseEventArgs.Handled)
                {
                    // When a node control consumes the press, drag start is disabled and HitTester
                    // is reset, so moving the mouse starts neither a drag nor a rectangle
                    // selection.
                    SetCanStartDrag(false);
                    HitTester = DisplayMode.None;
                }
            }

            if (mouseEventArgs.Handled == false)
            {
                // A left click on a node's highlight expands a collapsed node with children when
                // expansionModeSingle is OnClick, and collapses an expanded one when
                // expansionModeDouble is OnClick.
                if (mouseEventArgs.IsMouseOverNodeHighlight && mouseEventArgs.Node.HasChildren && mouseEventArgs.Button == MouseButtons.Left)
                {
                    if (mouseEventArgs.Node.Expanded == false)
                    {
                        if (expansionModeSingle == eNodeExpansionMode.OnClick)
                        {
                            mouseEventArgs.Node.Expanded = true;
                        }
                    }
                    else if (expansionModeDouble == eNodeExpansionMode.OnClick)
                    {
                        mouseEventArgs.Node.Expanded = false;
                    }
                }
            }
        }

        eventHandler = eventRegistry.Get<TreeEventHandler<MouseActionArgs>>(EventKey.MouseDown);
        if (eventHandler != null)
        {
            mouseEventArgs.SetIsBeforeAction(false);
            // Handled is reset so after-action handlers are not affected by the built-in
            // processing.
            mouseEventArgs.Handled = false;
            eventHandler(this, mouseEventArgs);
        }
    }

    /// <summary>
    /// Handles a press over a column header. It returns false when no column is hit, or when the
    /// press is on a resize line, so normal processing continues; otherwise it returns true.
    /// </summary>
    private bool ProcessColumnMouse(MouseEventArgs e, MouseActionArgs mouseEventArgs)
    {
        ColumnTracking columnTracking = Columns.Find(e.Location);
        if (columnTracking.Column == null)
        {
            return false;
        }

        // A left press on a resize line starts a resize through the animator editor, but
        // processing still continues in OnMouseDown.
        if (columnTracking.IsOnResizeLine)
        {
            if (e.Button == MouseButtons.Left)
            {
                animator.BeginResize(columnTracking.Column, e.Location);
                SetNodeEditor(animator);
            }
            return false;
        }

        if (e.Button == MouseButtons.Left)
        {
            // A column control under the cursor is attached to the hotkeys editor, which then
            // receives the press.
            if (columnTracking.ColumnControl != null)
            {
                hotkeys.AttachColumns(columnTracking.Column, columnTracking.ColumnControl);
                SetNodeEditor(hotkeys);
            }
            else
            {
                HtmlTextTag linkHti = columnTracking.Column.CreateHtmlText(drawContext);
                // A link in the header's HTML text is handled here: the link event is raised, the
                // view is updated, and the editor is skipped.
                if (linkHti != null && linkHti.Link != null)
                {
                    OnLinkClicked(columnTracking.Column, linkHti.Link);
                    ViewUpdate();
                    return true;
                }
                // Only clickable columns start a column drag. For other columns the current editor
                // still receives the press below.
                if (columnTracking.Column.Clickable)
                {
                    autoScroller.BeginColumnDrag(columnTracking.Column, e);
                    SetNodeEditor(autoScroller);
                }
            }
        }
        else
        {
            // Non-left buttons let the default mouse handler try to select the column under the
            // cursor.
            defaultMouseHandler.TrySelectColumn(e);
            SetNodeEditor(defaultMouseHandler);
        }

        // Whichever editor is now active handles the press, and the press counts as consumed.
        using (TreeViewUpdateScope writeLockManager = new TreeViewUpdateScope(this, NodeRef.Mouse))
        {
            GetNodeEditor().HandleMouseDown(mouseEventArgs, drawContext);
        }
        return true;
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        // Mouse-up can arrive after disposal, so nothing is touched in that case.
        if (IsDisposed)
        {
            return;
        }

        MouseActionArgs mouseEventArgs = CreateMouseActionArgs(e);

        TreeEventHandler<MouseActionArgs> eventHandler = eventRegistry.Get<TreeEventHandler<MouseActionArgs>>(EventKey.MouseUp);
        if (eventHandler != null)
        {
            mouseEventArgs.SetIsBeforeAction(true);
            eventHandler(this, mouseEventArgs);
            if (mouseEventArgs.Handled)
            {
                return;
            }
        }

        using (TreeViewUpdateScope writeLockManager = new TreeViewUpdateScope(this, NodeRef.Mouse))
        {
            GetNodeEditor().HandleMouseUp(mouseEventArgs, drawContext);
        }

        // If the header editor is still active after mouse-up, a mouse action is tried first;
        // otherwise the editor is re-chosen from cursor and modifiers.
        if (GetNodeEditor() is TreeColumnHeader)
        {
            if (TryHandleMouseAction(e) == false)
            {
                ApplyFocusOrMouseState(false);
            }
        }
        else if (mouseEventArgs.Handled == false)
        {
            if (mouseEventArgs.NodeControl != null)
            {
                mouseEventArgs.NodeControl.MouseUp(mouseEventArgs);
            }
            else
            {
                // With no node control under the cursor, the cursor is reset to its default.
                ResetCursor();
            }
        }
        // Both values are cleared on every mouse-up, so a double-click's suppression and the
        // skipped selection node last for one release only.
        Values[StateKey.SuppressNextMouseUpSelection] = false;
        Values[StateKey.SkippedSelectionNode] = null;

        eventHandler = eventRegistry.Get<TreeEventHandler<MouseActionArgs>>(EventKey.MouseUp);
        if (eventHandler != null)
        {
            mouseEventArgs.SetIsBeforeAction(false);
            mouseEventArgs.Handled = false;
            eventHandler(this, mouseEventArgs);
        }
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
        HideTooltip();

        if (e.Button == MouseButtons.Left)
        {
            ColumnTracking columnTracking = Columns.Find(e.Location);
            if (columnTracking.Column != null)
            {
                // Double-clicking a resize line auto-sizes a column that is not already AutoSize,
                // and returns before any event is raised.
                if (columnTracking.IsOnResizeLine && !columnTracking.Column.AutoSize)
                {
                    AutoSizeColumn(columnTracking.Column);
                    return;
                }
            }
        }

        MouseActionArgs mouseEventArgs = CreateMouseActionArgs(e);
        // Set before the handlers run; the following OnMouseUp clears it again.
        Values[StateKey.SuppressNextMouseUpSelection] = true;
        TreeEventHandler<MouseActionArgs> eventHandler =
            eventRegistry.Get<TreeEventHandler<MouseActionArgs>>(EventKey.MouseDoubleClick);
        if (eventHandler != null)
        {
            mouseEventArgs.SetIsBeforeAction(true);
            eventHandler(this, mouseEventArgs);
            if (mouseEventArgs.Handled)
            {
                return;
            }
        }

        // The node control under the cursor gets the double-click before the built-in
        // expand/collapse.
        mouseEventArgs.NodeControl?.MouseDoubleClick(mouseEventArgs);

        if (mouseEventArgs.Handled == false)
        {
            if (mouseEventArgs.IsMouseOverNodeHighlight && mouseEventArgs.Button == MouseButtons.Left)
            {
                // Unlike a single click, a node marked LoadOnDemand counts as expandable here even
                // without children. Expanding uses expansionModeSingle and collapsing uses
                // expansionModeDouble, each with the OnDoubleClick value.
                if (mouseEventArgs.Node.HasChildren || mouseEventArgs.Node.LoadOnDemand)
                {
                    if (mouseEventArgs.Node.Expanded == false)
                    {
                        if (expansionModeSingle == eNodeExpansionMode.OnDoubleClick)
                        {
                            mouseEventArgs.Node.Expanded = true;
                        }
                    }
                    else if (expansionModeDouble == eNodeExpansionMode.OnDoubleClick)
                    {
                        mouseEventArgs.Node.Expanded = false;
                    }
                }
            }
        }
        eventHandler = eventRegistry.Get<TreeEventHandler<MouseActionArgs>>(EventKey.MouseDoubleClick);
        if (eventHandler != null)
        {
            mouseEventArgs.SetIsBeforeAction(false);
            mouseEventArgs.Handled = false;
            eventHandler(this, mouseEventArgs);
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        bool shouldHideTooltip = false;
        // Counts nested OnMouseMove calls, for example through RefreshHotNode, so that only the
        // outermost call raises the hot-node change.
        dragStartIndex++;
        UpdateAutoExpandState(true);

        // The hot node at entry is kept for the comparison at the end.
        Node hotNode = HotNode;

        // While scrolling, all hover, drag and tooltip logic is skipped, but DragCurrent is still
        // updated.
        if (!IsScrolling())
        {
            // The editor gets the move first; false means it did not consume it, and mouse actions
            // are tried next.
            if (!GetNodeEditor().HandleMouseMove(e, drawContext))
            {
                if (!TryHandleMouseAction(e))
                {
                    if (CanStartDrag())
                    {
                        // A drag starts once the cursor has moved beyond the sensitivity distance
                        // from DragOrigin with a node selected. The selection is copied and
                        // offered with Copy and Move, and the DragStarting handler may cancel or
                        // narrow the effects.
                        if (SelectedNode != null && GraphicsHelper.GetDist(e.Location, DragOrigin) > DragDropOptions.DragStartSensitivity)
                        {
                            List<Node> nodes = new List<Node>(SelectedNodes);
                            DragStartingEventArgsEx eventArgs = RaiseDragStarting(e.Button, nodes, DragDropEffects.Copy | DragDropEffects.Move);
                            if (!eventArgs.Cancel)
                            {
                                DoDragDropNodes(nodes, eventArgs.AllowedEffects);
                            }
                            // Only one drag attempt is made per press, whether it was cancelled or
                            // completed.
                            SetCanStartDrag(false);
                        }
                    }
                    else if (DragDropState.IsDragging == false)
                    {
                        // A pending selection becomes a rectangle selection after enough movement
                        // over a non-empty tree. The scroll-adjusted origin row falls back to
                        // LastRow, and focusedIndex stores the origin's offset within that row;
                        // for example, y = 130 in a row starting at 120 gives 10.
                        if (HitTester == DisplayMode.SelectionPending && GraphicsHelper.GetDist(e.Location, DragOrigin) > DragDropOptions.DragStartSensitivity && !IsEmpty)
                        {
                            Point mousePos = OffsetPointForScroll(DragOrigin, true);
                            dropIndex = boundsCalculator.GetNodeHeight(mousePos.Y);
                            ObjectBounds selectionRectRelativeInPixels = boundsCalculator.GetObjectBounds(null, dropIndex != -1 ? dropIndex : LastRow);
                            focusedIndex = mousePos.Y - selectionRectRelativeInPixels.StartPos;
                            anchorNode = null;
                            HitTester = DisplayMode.Selecting;
                        }
                        if (HitTester == DisplayMode.Selecting)
                        {
                            // While selecting, the rows under the rectangle are selected and the
                            // scroll timer is put into selection-rectangle mode.
                            SelectRowsByDrag(e.Location);
                            SetScrollTimerMode(InvalidateKind.SelectionRectangle, true);
                            ViewUpdate();
                        }
                        else
                        {
                            // Plain hover: the hot node, auto-expand and node-control
                            // enter/leave/move notifications are updated in one batched update.
                            BeginUpdate();
                            UpdateHotNode(e);
                            ScheduleAutoExpand();

                            MouseActionArgs mouseEventArgs = CreateMouseActionArgs(e);
                            // Leave and enter are sent only when the node or the control under the
                            // cursor changes, with the old control leaving before the new one
                            // enters.
                            if (mouseEventArgs.Node != hoverNode || mouseEventArgs.NodeControl != hotControl)
                            {
                                hotControl?.MouseLeave(mouseEventArgs);
                                mouseEventArgs.NodeControl?.MouseEnter(mouseEventArgs);

                                hoverNode = mouseEventArgs.Node;
                                hotControl = mouseEventArgs.NodeControl;
                            }
                            DrawContext context = PrepareDrawContext(mouseEventArgs);
                            mouseEventArgs.NodeControl?.MouseMove(mouseEventArgs, context);

                            // The tooltip is updated when the cursor is over a node highlight or a
                            // node control.
                            shouldHideTooltip =
                                mouseEventArgs.IsMouseOverNodeHighlight ||
                                mouseEventArgs.NodeControl != null;

                            EndUpdate();
                        }
                    }
                }
                else
                {
                    // A move consumed by a mouse action keeps the tooltip updating.
                    shouldHideTooltip = true;
                }
            }
            else
            {
                // When the editor consumed the move, the editor decides whether tooltips may show.
                shouldHideTooltip = GetNodeEditor().AllowsTooltip();
            }
            // The tooltip is touched only when the position actually changed, so a synthetic move
            // at the same point leaves it alone.
            if (e.X != DragCurrent.X || e.Y != DragCurrent.Y)
            {
                if (shouldHideTooltip)
                {
                    UpdateTooltip();
                }
                else
                {
                    HideTooltip();
                }
            }
        }

        DragCurrent = e.Location;
        base.OnMouseMove(e);
        // The hot-node change event is raised once, from the outermost call, comparing against the
        // hot node at that call's entry.
        if (--dragStartIndex == 0)
        {
            if (hotNode != HotNode)
            {
                RaiseHotNodeChanged(hotNode, HotNode);
            }
        }
    }

    private void ScheduleAutoExpand()
    {
        // Auto-expand applies only with hover expansion mode and a collapsed hot node.
        if (HotNode == null ||
            expansionModeSingle != eNodeExpansionMode.OnMouseHover ||
            HotNode.Expanded)
        {
            return;
        }

        // A zero delay expands at once. Otherwise the timer is switched off and on, which restarts
        // its countdown so that expansion waits for a full delay of hovering.
        if (Options.Node.AutoExpandDelay == 0)
        {
            ExpandNodeOnHover(HotNode);
        }
        else
        {
            autoScrollTimer.Enabled = false;
            autoScrollTimer.Enabled = true;
        }
    }

    private void ExpandNodeOnHover(Node n)
    {
        n.Expanded = true;
        // With hover auto-collapse, the node's first expansion time in ticks is recorded (later
        // expansions do not overwrite it) and the timer that collapses nodes is started.
        if (Options.Node.AutoCollapseMode == eNodeExpansionMode.OnMouseHover)
        {
            if (!nodeHeights.ContainsKey(n))
            {
                nodeHeights.Add(n, Environment.TickCount);
            }
            tooltipTimer.Enabled = true;
        }
    }

    private void OnExpandTimerTick(object sender, EventArgs e)
    {
        // The hot node may have changed or cleared before the tick arrives.
        if (HotNode == null)
        {
            return;
        }
        if (!HotNode.Expanded)
        {
            ExpandNodeOnHover(HotNode);
        }
        // The timer acts once per hover and is switched off after each tick.
        autoScrollTimer.Enabled = false;
    }

    private void OnHoverTimerTick(object sender, EventArgs e)
    {
        // With the timer already off and no recorded nodes, there is nothing to collapse.
        if (!tooltipTimer.Enabled && nodeHeights.Count == 0)
        {
            return;
        }
        BeginUpdate();

        // Recorded nodes are checked against the hot node and the cursor position, with the checks
        // batched in one update.
        CollapseStaleNodes(true, HotNode, PointToClient(MousePosition), nodeHeights, -1);
        // The timer keeps running only while expanded nodes remain recorded.
        tooltipTimer.Enabled = nodeHeights.Count != 0;

        EndUpdate();
    }

    private void UpdateHotNode(MouseEventArgs e)
    {
        Node prevHotNode = HotNode;
        MouseActionArgs mouse = CreateMouseActionArgs(e);

        // A node counts as hot only when the cursor is over its highlight area.
        ClearNodeHighlight(mouse);
        if (hoverStyle == eHoverStyle.SoftSelect)
        {
            // In soft-select mode, setting HotNode can change what lies under the cursor, so the
            // hit test is repeated until the hot node stays the same.
            if (HotNode != mouse.Node)
            {
                while (true)
                {
                    Node prevNode = HotNode;
                    HotNode = mouse.Node;
                    if (HotNode == prevNode)
                    {
                        break;
                    }

                    mouse = CreateMouseActionArgs(e);
                    ClearNodeHighlight(mouse);
                }
            }
        }
        else
        {
            HotNode = mouse.Node;
        }

        // A non-hoverable node never stays hot.
        if (HotNode?.Hoverable == false)
        {
            HotNode = null;
        }

        // isSorting is true exactly when this update changed the hot node.
        isSorting = !ReferenceEquals(prevHotNode, HotNode);
    }

    private static void ClearNodeHighlight(MouseActionArgs mouse)
    {
        // Drops the node from the args when the cursor is over the node's row but not over its
        // highlight area.
        if (mouse.Node == null)
        {
            return;
        }

        if (!mouse.IsMouseOverNodeHighlight)
        {
            mouse.SetNode(null);
        }
    }

    private void RefreshHotNode()
    {
        // Re-runs hover processing with a synthetic button-less move at the current cursor
        // position.
        Point mousePos = PointToClient(MousePosition);
        OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, mousePos.X, mousePos.Y, 0));
    }

    public void InvalidateHotNode()
    {
        // Does nothing while painting is suspended or when there is no hot node.
        if (HotNode != null && paintSuspendCount == 0)
        {
            RefreshHotNode();
        }
    }

    #endregion
}
}
