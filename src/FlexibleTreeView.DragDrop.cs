/*
 * Computes drag-and-drop feedback for the tree and keeps its row bookkeeping in step with changes
 * to nodes. During a drag, UpdateDragHover records the hovered node, drop position and node
 * control in DragDropState, and ComputeDragEffect reads that state to decide whether a drop is
 * refused, copied or moved. The drag thumbnail is measured and painted row by row, then shown in a
 * floating form that follows the cursor. HandleNodeChange reacts to each node change notification:
 * it updates relative row offsets, the painted-row ranges, the row-to-node cache, sorting and
 * events, and usually wraps this work in BeginUpdate/EndUpdate. The row offsets kept by
 * UpdateNodeOffsets, AssignChildOffsets and ShiftSiblingOffsets are what GetNodeByRow and the
 * painted-row ranges rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Enums;
using System.Linq;
using Node = QuataVik.FlexibleTreeView.Nodes.Node;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.DataBinding;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.DragDrop;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Events.Nodes;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// A rich and flexible treeview component; It supports a great variety of functionalities and has very extensible design.   
    /// </summary>
    public partial class FlexibleTreeView : Control, IMessageFilter
    {
        #region Drag&Drop
        /// <summary>
        /// Decides the drop effect for the current drag, based on the hover state that
        /// UpdateDragHover last stored in DragDropState. A drop is refused when it would leave the
        /// nodes where they already are, or would put a node inside itself or inside one of its own
        /// descendants. Otherwise the key state, AllowedEffect and DropAction choose between Copy,
        /// Move, the allowed effects, or None.
        /// </summary>
        private DragDropEffects ComputeDragEffect(DragEventArgs e)
        {
            // Only a DragDropContent that came from this same tree gets the checks below. Foreign
            // data, or a payload from another tree, just gets whatever effects the source allows.
            DragDropContent content = e.Data.GetData(typeof(DragDropContent)) as DragDropContent;
            if (content == null || content.Treeview != this)
            {
                return e.AllowedEffect;
            }

            Node targetNode = DragDropState.RealTargetNode;

            // This counts how many dragged nodes are already children of the drop target. When
            // every dragged node is a child, dropping inside the target would leave the tree
            // unchanged, so that drop is refused.
            int selectedChildNodesCount = 0;

            foreach (Node sourceNode in content.Nodes)
            {
                if (sourceNode.Parent == targetNode)
                    selectedChildNodesCount++;
            }

            if (selectedChildNodesCount == content.Nodes.Count)
            {
                if (DragDropOptions.AllowReorder == false)
                {
                    return DragDropEffects.None;
                }

                if (DragDropState.Position == eDropPosition.Inside)
                {
                    return DragDropEffects.None;
                }
            }

            if (DragDropOptions.AllowReorder)
            {
                if (DragDropState.Position != eDropPosition.Inside)
                {
                    // Dropping before a node means the new position takes that node's index, and
                    // dropping after it means index + 1. The loop below checks whether the dragged
                    // nodes form one run of consecutive siblings under the target.
                    int targetIndex = DragDropState.Position == eDropPosition.Before ? DragDropState.TargetNode.Index : DragDropState.TargetNode.Index + 1;

                    // lastIndex keeps the index of the first node in the run, and startIndex moves
                    // forward to the index of the newest node in it. Example: nodes at indexes 3,
                    // 4 and 5 give lastIndex 3, startIndex 5 and sequenceCount 3.
                    int sequenceCount = 0, startIndex = -1, lastIndex = -1;
                    foreach (Node node in content.Nodes)
                    {
                        if (node.Parent != targetNode)
                        {
                            break;
                        }

                        if (startIndex == -1)
                        {
                            startIndex = lastIndex = node.Index;
                        }
                        else
                        {
                            if (node.Index != startIndex + 1)
                            {
                                break;
                            }

                            startIndex = node.Index;
                        }

                        sequenceCount++;
                    }

                    // The drop is refused when the whole selection is one consecutive run and the
                    // drop index lies from the run's first index up to one past its last. With the
                    // 3..5 run, any target index from 3 to 6 would put the nodes back in the same
                    // place.
                    if (sequenceCount == content.Nodes.Count && targetIndex >= lastIndex && targetIndex <= startIndex + 1)
                    {
                        return DragDropEffects.None;
                    }
                }
            }

            // A node cannot be dropped onto itself or onto any of its descendants. This checks the
            // target and each ancestor on its path against the dragged set.
            if (targetNode != null)
            {
                if (content.Nodes.Contains(targetNode))
                {
                    return DragDropEffects.None;
                }

                foreach (Node parent in targetNode.Path.Parents)
                {
                    if (content.Nodes.Contains(parent))
                    {
                        return DragDropEffects.None;
                    }
                }
            }

            // The hit test runs on the cursor in client coordinates. When the hit carries a
            // Rectangle tag, the point is shifted for scrolling before the test, and a cursor
            // inside that rectangle gets no drop.
            Point targetPoint = this.PointToClient(new Point(e.X, e.Y));

            HitTestResult hitResult = HitTest(targetPoint);
            if (hitResult.Tag is Rectangle)
            {
                targetPoint = this.OffsetPointForScroll(targetPoint, true);

                if (((Rectangle)hitResult.Tag).Contains(targetPoint))
                {
                    return DragDropEffects.None;
                }
            }

            // When bit 8 of the key state is set, only Copy is considered. Without it, only Move
            // is considered. AutoMove rules out Copy and AutoCopy rules out Move. If neither
            // applies, Notify passes the source's allowed effects through and every other action
            // refuses the drop.
            if (((e.KeyState & 8) == 8))
            {
                if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy && DragDropOptions.DropAction != eDropAction.AutoMove)
                {
                    return DragDropEffects.Copy;
                }
            }
            else
            {
                if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move && DragDropOptions.DropAction != eDropAction.AutoCopy)
                {
                    return DragDropEffects.Move;
                }
            }

            if (DragDropOptions.DropAction == eDropAction.Notify)
            {
                return e.AllowedEffect;
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Stores the thumbnail for a drag in DragDropState. A DragGetImage handler may supply its
        /// own image. When there is no handler, or it leaves Image null, the image is built by
        /// CreateDragBitmap. With ShowDragContent off, no image is kept, so PositionDragImage keeps
        /// the floating form hidden.
        /// </summary>
        private void AddEnumerableItems(IEnumerable<Node> nodes)
        {
            if (DragDropOptions.ShowDragContent == false)
            {
                DragDropState.ContentThumbnailImage = null;
                return;
            }

            Bitmap dragBitmap = null;
            TreeEventHandler<ResolveImageEventArgs> evt = this.eventRegistry.ResolveHandler<TreeEventHandler<ResolveImageEventArgs>>(EventKey.DragGetImage);
            if (evt != null)
            {
                ResolveImageEventArgs e = new ResolveImageEventArgs();
                evt(this, e);
                dragBitmap = e.Image;
            }

            if (dragBitmap == null)
            {
                dragBitmap = CreateDragBitmap(nodes);
            }

            DragDropState.ContentThumbnailImage = dragBitmap;
        }

        /// <summary>
        /// Creates the thumbnail image of <paramref name="nodes"/>.
        /// </summary>
        /// <param name="nodes">The nodes.</param>
        /// <returns>The thumbnail image.</returns>
        public Bitmap CreateDragBitmap(IEnumerable<Node> nodes)
        {
            // Runs in two passes: MeasureDragNodes finds the size and the height of each row, then
            // DrawDragNodes paints into a bitmap of exactly that size. Example: rows measured as
            // 120x18 and 90x20 give a 120x38 bitmap, and the border is drawn as the outer
            // one-pixel frame.
            using (DrawContext drawContext = new DrawContext(this))
            {
                drawContext.IsEnabled = true;
                int width = 0;
                int height = 0;
                try
                {
                    // Selection drawing is suppressed while the nodes are painted, and the finally
                    // block lifts this again. The finally block also clears the bounds calculator,
                    // because measuring moved it to each dragged node's row.
                    this.AddStateFlags(UpdateFlags.SelectionSuppressed);
                    Dictionary<Node, int> rowHeights = new Dictionary<Node, int>();
                    MeasureDragNodes(drawContext, nodes, rowHeights, ref height, ref width);

                    if (height != 0 && width != 0)
                    {
                        Bitmap dragImage = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                        drawContext.IsEnabled = true;
                        drawContext.Graphics = Graphics.FromImage(dragImage);
                        drawContext.Graphics.Clear(this.GetColor(eColor.DragContentBkgnd));
                        drawContext.SelectionState = eNodeSelectionState.None;
                        drawContext.drawState |= DrawFlags.Unfocused;
                        DrawDragNodes(nodes, rowHeights, drawContext);

                        using (Pen borderPen = new Pen(this.GetColor(eColor.DragContentBorder)))
                        {
                            drawContext.Graphics.DrawRectangle(borderPen, 0, 0, width - 1, height - 1);
                        }

                        return dragImage;
                    }
                    else
                    {
                        // When nothing could be measured (no nodes, or no drawable controls), a
                        // 1x1 bitmap is returned instead of null, so callers always get an image.
                        return new Bitmap(1, 1, PixelFormat.Format32bppArgb);
                    }
                }
                finally
                {
                    this.RemoveStateFlags(UpdateFlags.SelectionSuppressed);
                    this.boundsCalculator.Clear();
                }
            }
        }

        /// <summary>
        /// Paints each node as one strip of the thumbnail, in the same order and with the same
        /// control filter used when measuring. Each row's height is looked up in rowHeights, so
        /// every node passed here must have been measured first.
        /// </summary>
        private void DrawDragNodes(IEnumerable<Node> nodes, IDictionary<Node, int> rowHeights, DrawContext drawContext)
        {
            int dY = 0;
            foreach (Node node in nodes)
            {
                int rowHeight = rowHeights[node];
                int dX = 0;

                foreach (NodeControl nodeControl in NodeControls)
                {
                    if (this.CanDrawNodeControl(node, nodeControl))
                    {
                        // Each control is measured against an unbounded rectangle to get its full
                        // padded size. It then gets a cell that starts where the previous control
                        // ended and is as tall as the row. GetContentLocation places the content
                        // inside that cell.
                        drawContext.Bounds = new Rectangle(0, 0, int.MaxValue, int.MaxValue);
                        Size fullSize = nodeControl.MeasurePaddedSize(node, drawContext);

                        drawContext.Bounds = new Rectangle(dX, dY, fullSize.Width, rowHeight);
                        dX += fullSize.Width;
                        Rectangle bounds = drawContext.Bounds;
                        drawContext.Bounds = new Rectangle(nodeControl.GetContentLocation(ref bounds, ref fullSize), fullSize);

                        drawContext.ObjectContentFullBounds = drawContext.Bounds;

                        drawContext.Node = node;
                        nodeControl.Draw(node, drawContext);
                    }
                }

                dY += rowHeight;
            }
        }

        /// <summary>
        /// Adds up the thumbnail size: each row is as wide as the sum of its drawable controls and
        /// as tall as its tallest one. The final width is the widest row and the height is the sum
        /// of all rows. Dictionary.Add throws on a repeated node, so the nodes passed in must be
        /// distinct.
        /// </summary>
        private void MeasureDragNodes(DrawContext drawContext, IEnumerable<Node> nodes, Dictionary<Node, int> rowHeights, ref int height, ref int width)
        {
            Node node;

            foreach (Node n in nodes)
            {
                node = n;

                // The bounds calculator is moved to the node's row before its controls are
                // measured.
                this.boundsCalculator.ScrollToNode(node.Row);
                int dX = 0;
                int dY2 = 0;

                foreach (NodeControl nodeControl in NodeControls)
                {
                    if (this.CanDrawNodeControl(node, nodeControl))
                    {
                        drawContext.Bounds = new Rectangle(0, 0, int.MaxValue, int.MaxValue);

                        Size fullSize = nodeControl.MeasurePaddedSize(node, drawContext);

                        dX += fullSize.Width;

                        if (fullSize.Height > dY2)
                        {
                            dY2 = fullSize.Height;
                        }
                    }
                }

                rowHeights.Add(node, dY2);

                height += dY2;
                if (dX > width)
                {
                    width = dX;
                }
            }
        }

        /// <summary>
        /// Decides whether a control is part of the drag thumbnail. Hidden controls, container
        /// controls, internal controls and controls not visible for this node are left out. A
        /// FilterDragNodeControl handler can then leave out any further control by returning false.
        /// </summary>
        private bool CanDrawNodeControl(Node node, NodeControl nodeControl)
        {
            if (nodeControl.Visible == false)
            {
                return false;
            }

            if (nodeControl is NodeControlContainer || nodeControl.IsInternal)
            {
                return false;
            }

            if (!this.IsNodeControlVisible(node, nodeControl))
            {
                return false;
            }

            FilterDragNodeControlEventHandler filterEvent = this.eventRegistry.ResolveHandler<FilterDragNodeControlEventHandler>(EventKey.FilterDragNodeControl);
            if (filterEvent != null)
            {
                NodeControlEventArgs e = new NodeControlEventArgs(null, null);
                e.PrivateSetNode(node);
                e.PrivateSetNodeControl(nodeControl);
                if (filterEvent(this, e) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Moves the floating thumbnail form so it sits just below and to the right of the cursor,
        /// or hides it. The form is hidden when there is no image, when no drag is in progress, or
        /// when ShowDragContent is off.
        /// </summary>
        private void PositionDragImage(DragDropState dragDropState, bool isVisible)
        {
            if (dragDropState == null) return;

            if (dragDropState.ContentThumbnailImage == null || DragDropState.IsDragging == false)
            {
                isVisible = false;
            }

            if (isVisible && DragDropOptions.ShowDragContent)
            {
                Size cursorValidSize = GraphicsHelper.GetCursorSize();

                int defaultWidth = cursorValidSize.Width;
                int defaultWidthOffset = 3;
                var defaultHotspot = Cursor.Current.HotSpot;
                // The offset is the cursor size plus 3, minus the hotspot. Example: a 32-pixel
                // cursor with hotspot X 0 puts the form 35 pixels to the right of the pointer. The
                // same sum is done for the height.
                cursorValidSize.Width = defaultWidth + (defaultWidthOffset - defaultHotspot.X);

                int defaultHeight = cursorValidSize.Height;
                int defaultHeightOffset = 3;
                defaultHotspot = Cursor.Current.HotSpot;
                cursorValidSize.Height = defaultHeight + (defaultHeightOffset - defaultHotspot.Y);

                // The form's location is set only when it actually differs from the target, so
                // repeated calls at the same cursor position do not move the window.
                if (dragDropState.GetContentForm().Left != Cursor.Position.X + cursorValidSize.Width || dragDropState.GetContentForm().Top != Cursor.Position.Y + cursorValidSize.Height)
                {
                    dragDropState.GetContentForm().Location = new Point(Cursor.Position.X + cursorValidSize.Width, Cursor.Position.Y + cursorValidSize.Height);
                }

                // The form is made visible only once, and only at that moment is it raised above
                // other windows with SetWindowPos.
                if (dragDropState.GetContentForm().Visible == false)
                {
                    dragDropState.GetContentForm().Visible = true;
                    MessageHelper.NativeMethods.SetWindowPos(dragDropState.GetContentForm().Handle, new IntPtr(-1), 0, 0, 0, 0, 563u); // HWND_TOPMOST
                }

            }
            else
            {
                dragDropState.GetContentForm().Visible = false;
            }
        }

        /// <summary>
        /// Records what lies under the cursor during a drag: the target node, the drop position and
        /// the node control at that point. When there is no node, or no drag is in progress, the
        /// state is reset. The update happens under a lock on DragDropState, and the view is then
        /// refreshed to show the new drop marker.
        /// </summary>
        private void UpdateDragHover(Point location)
        {
            Node node = DragDropState.IsDragging ? this.GetNodeAt(location, true) : null;

            lock (DragDropState)
            {
                DragDropState.SetTargetNode(node);

                if (node != null)
                {
                    DragDropState.SetDropPosition(this.GetDropPosition(node, node.Row, location));
                    DragDropState.SetNodeControl(this.GetNodeControlAt(node, location).Control);
                }
                else
                {
                    DragDropState.ResetState();
                }

                ViewUpdate();
            }
        }

        /// <summary>
        /// Splits a row into three bands by the cursor's relative height. The top 30% means Before,
        /// the bottom 30% means After, and the middle means Inside. Example: a row starting at 0
        /// and 20 pixels tall gives 0.25 for Y 5 (Before), 0.5 for Y 10 (Inside) and 0.8 for Y 16
        /// (After). Y is measured from the top of the node display area.
        /// </summary>
        private eDropPosition GetDropPosition(Node node, int row, Point p)
        {
            // Either the node or the row can be supplied. A null node is looked up from the row,
            // and a row of -1 is taken from the node.
            if (node == null)
            {
                node = GetNodeByRow(row);
            }
            else
            {
                if (row == -1)
                {
                    row = node.Row;
                }
            }

            ObjectBounds dimensions = this.boundsCalculator.GetObjectBounds(node, row);

            float relP = 1f * (p.Y - NodeDisplayRectangle.Y - dimensions.StartPos) / dimensions.Size;

            if (relP < 0.3f)
            {
                return eDropPosition.Before;
            }

            if (relP > 0.7f)
            {
                return eDropPosition.After;
            }

            return eDropPosition.Inside;
        }
        #endregion

        /// <summary>
        /// The first value is given to the auto-expand timer and the second to the auto-collapse
        /// timer.
        /// </summary>
        internal void SetTimerIntervals(int min, int max)
        {
            this.autoExpandTimer.Interval = min;
            this.autoCollapseTimer.Interval = max;
        }

        /// <summary>
        /// The single dispatcher for node change notifications. Several kinds arrive twice, once
        /// before the change (IsBeforeAction) and once after it. The before pass usually removes
        /// ranges and offsets while the old row numbers are still valid. The after pass rebuilds
        /// the layout, sorting and events inside BeginUpdate/EndUpdate.
        /// </summary>
        private void HandleNodeChange(NodeChangeEventArgs2 e)
        {
            Node node = e.GetNode();

            switch (e.GetChangeType())
            {
                case eNodeChangeType.Attach:
                    {
                        ClearRowCache();

                        // pendingCount counts attached nodes whose InteractiveCheckMode is not 0.
                        // The ClearChildrenNodes, Detach and InteractiveCheckMode cases adjust it
                        // the same way.
                        if (node.InteractiveCheckMode != 0)
                        {
                            this.pendingCount++;
                        }

                        BeginUpdate();

                        // When the root is always expanded, the new node's children and its parent
                        // are expanded while the IsFullExpanding flag is set. That flag makes
                        // ShiftSiblingOffsets do nothing, so these expansions do not shift
                        // offsets. The offsets are then computed once by UpdateNodeOffsets.
                        if (Root.IsAlwaysExpanded())
                        {
                            this.AddStateFlags(UpdateFlags.IsFullExpanding);
                            node.ExpandChildren(true);
                            node.RealParent.Expanded = true;
                            this.RemoveStateFlags(UpdateFlags.IsFullExpanding);
                        }

                        // Gives the new node its offset after the previous sibling's rows, lays
                        // out its children, and pushes later siblings and ancestors' siblings down
                        // by the rows the node now takes.
                        this.UpdateNodeOffsets(node, true, true);

                        if (node.IsFullyExpanded)
                        {
                            if (!Root.IsAlwaysExpanded())
                            {
                                int startRow = node.Row;
                                // The painted-row range from the new node's row through its
                                // expanded children is passed to ExcludeRange, because rows from
                                // that point onward have moved.
                                PaintState.ExcludeRange(new RowRange(startRow, startRow + node.ExpandedChildrenCount), false);
                            }
                            this.AutoSizeVisibleColumns2();
                        }

                        this.RefreshNodeLayout(true);

                        this.PropagateCheckState(node, true);
                        this.MeasureNodeTree(node, true, true);

                        if (this.stateFlags[0x400000000ul])
                        {
                            ReSort();
                        }

                        InvalidateHotNode();

                        // The inserted event and the data-source item are skipped while state flag
                        // 16 is set.
                        if (this.HasStateFlag((UpdateFlags)16) == false)
                        {
                            BindableNode bindableNode = node as BindableNode;
                            if (bindableNode != null)
                            {
                                this.CreateSourceItemForNode(bindableNode);
                            }

                            OnNodeInserted(node);
                        }

                        this.ScheduleViewUpdate();

                        EndUpdate();
                    }
                    break;
                case eNodeChangeType.CheckStateChanged:
                    {
                        OnNodeCheckStateChanged(node);
                        this.PropagateCheckState(node, false);

                        if (this.stateFlags[0x400000000ul])
                        {
                            ReSort();
                        }

                        this.RefreshNodeBounds(node, false);
                    }
                    break;
                case eNodeChangeType.CheckStateChanging:
                    {
                        this.OnNodeCheckStateChanging((NodeCheckStateChangingEventArgs)e.GetPayload());
                    }
                    break;

                case eNodeChangeType.ClearChildrenNodes:
                    {
                        // Before children are cleared, their rows still exist: their check-mode
                        // counts are undone, their painted rows (after the parent's own row) are
                        // removed, and later siblings move up by the rows the children took.
                        if (e.IsBeforeAction)
                        {
                            if (node.HasChildren)
                            {
                                foreach (Node childNode in node.Nodes)
                                {
                                    if (childNode.InteractiveCheckMode != 0)
                                    {
                                        this.pendingCount--;
                                    }
                                }

                                if (node.IsFullyExpanded)
                                {
                                    int startRow = node.Row;
                                    PaintState.RemoveRange(new RowRange(startRow + 1, startRow + node.ExpandedChildrenCount));
                                }

                                this.ShiftSiblingOffsets(node, -node.ExpandedChildrenCount);
                            }
                        }
                        else
                        {
                            BeginUpdate();

                            this.PropagateCheckState(node, false);

                            if (node.IsFullyExpanded)
                            {
                                this.AutoSizeVisibleColumns2();
                            }

                            this.RefreshNodeLayout(true);
                            ResetScrollToVisibleRow();

                            InvalidateHotNode();

                            this.ScheduleViewUpdate();
                            EndUpdate();
                        }
                    }
                    break;
                case eNodeChangeType.Content:
                    {
                        // A content change matters only for a node that currently has a row (not
                        // -1). The node is remeasured, and the row cache, sorting and scroll bars
                        // are refreshed.
                        int row = node.Row;
                        if (row != -1)
                        {
                            this.boundsCalculator.ScrollToNode(row);
                            ResetRowCache(-1);

                            if (node.IsFullyExpanded)
                            {
                                this.AutoSizeVisibleColumns2();
                            }

                            this.MeasureNodeTree(node, true, false);

                            if (this.stateFlags[0x400000000ul])
                            {
                                ReSort();
                            }

                            UpdateScrollBarsLayout();

                            if (Options.Node.AutoNodeHeight)
                            {
                                InvalidateHotNode();
                            }

                            ViewUpdate();
                        }
                    }
                    break;
                case eNodeChangeType.Detach:
                    {
                        // Before a detach, the node's rows are removed from the painted ranges. If
                        // the focused node is the node or one of its descendants, focus is
                        // cleared, unless UnFocusedNodeChange is set (ChangeNodeParent sets it
                        // while it moves a node). Later siblings move up by the node's rows plus
                        // its own.
                        if (e.IsBeforeAction)
                        {
                            ClearRowCache();

                            if (node.IsFullyExpanded)
                            {
                                int startIndex = node.Row;
                                PaintState.RemoveRange(new RowRange(startIndex, startIndex + node.ExpandedChildrenCount));

                                if (this.HasStateFlag(UpdateFlags.UnFocusedNodeChange) == false && this.FocusedNode != null)
                                {
                                    if (this.FocusedNode == node || this.FocusedNode.IsParentNode(node))
                                    {
                                        this.FocusedNode = null;
                                    }
                                }
                            }

                            if (node.InteractiveCheckMode != 0)
                            {
                                this.pendingCount--;
                            }

                            this.PropagateCheckState(node, false, node);
                            this.ShiftSiblingOffsets(node, -(node.ExpandedChildrenCount + 1));
                        }
                        else
                        {
                            BeginUpdate();

                            node.rowIndex = -1; // the removed node is back in its unattached state (NodeDeletionHandler.avu)

                            if (node.IsFullyExpanded)
                            {
                                this.AutoSizeVisibleColumns2();
                            }

                            this.RefreshNodeLayout(true);
                            ResetScrollToVisibleRow();

                            if (this.stateFlags[0x400000000ul])
                            {
                                ReSort();
                            }
                            InvalidateHotNode();

                            // As on attach, the data-source update and the removed event are
                            // skipped while state flag 16 is set. The selection-changed event is
                            // raised either way.
                            if (this.HasStateFlag((UpdateFlags)16) == false)
                            {
                                BindableNode bindableNode = node as BindableNode;
                                if (bindableNode != null)
                                {
                                    this.PushNodeToSource(bindableNode);
                                }

                                OnNodeRemoved(node);
                            }
                            RaiseSelectionChanged();

                            this.ScheduleViewUpdate();
                            EndUpdate();
                        }
                    }
                    break;
                case eNodeChangeType.Enabled:
                    {
                        // An open editor on the focused node is ended when the node's enabled
                        // state changes.
                        if (node == FocusedNode && CurrentEditor != null)
                        {
                            EndEdit(false);
                        }

                        ViewUpdate();
                    }
                    break;

                case eNodeChangeType.ExpandedState:
                    {
                        this.HandleNodeExpanding(e);
                    }
                    break;
                case eNodeChangeType.Hoverable:
                    {
                        if (node.Hoverable == false)
                        {
                            if (HotNode == node)
                            {
                                HotNode = null;
                            }
                        }
                        else
                        {
                            RefreshHotNode();
                        }
                    }
                    break;
                case eNodeChangeType.Index:
                    {
                        IndexChangeArgs indexEventArgs = (IndexChangeArgs)(object)e;

                        // Moves of more than 10 rows clear the whole bounds cache. Shorter moves
                        // step the calculator through every row in between. Example: old row 4 and
                        // new row 7 visit rows 4, 5, 6 and 7.
                        if (Math.Abs(indexEventArgs.NewRow - indexEventArgs.OldRow) > 10)
                        {
                            this.boundsCalculator.Clear();
                        }
                        else
                        {
                            int min = Math.Min(indexEventArgs.NewRow, indexEventArgs.OldRow);
                            for (int i = min, maxrow = Math.Max(indexEventArgs.OldRow, indexEventArgs.NewRow); i <= maxrow; i++)
                            {
                                this.boundsCalculator.ScrollToNode(i);
                            }
                        }

                        ResetRowCache(-1);

                        if (this.stateFlags[0x400000000ul])
                        {
                            ReSort();
                        }
                        InvalidateHotNode();
                        ViewUpdate();

                        this.OnNodeIndexChanged(e.GetNode(), indexEventArgs.OldIndex, indexEventArgs.NewIndex);
                    }
                    break;
                case eNodeChangeType.InteractiveCheckMode:
                    {
                        // Switching check mode on adds one to pendingCount and switching it off
                        // takes one away. Only switching it on pushes the node's check state
                        // onward.
                        this.pendingCount += ((node.InteractiveCheckMode != 0) ? 1 : -1);

                        if (node.InteractiveCheckMode != 0)
                        {
                            this.PropagateCheckState(node, true);
                        }

                        if (this.stateFlags[0x400000000ul])
                        {
                            ReSort();
                        }
                    }
                    break;
                case eNodeChangeType.Look:
                    {
                        this.RefreshNodeBounds(node, false);
                    }
                    break;
                case eNodeChangeType.Parent:
                    {
                        // The payload carries the new parent, and flag 1 asks for a full expand
                        // after the move.
                        this.ChangeNodeParent(node, (Node)e.GetPayload(), e.HasFlag((ParentChangeFlags)1u));
                        InvalidateHotNode();
                    }
                    break;
                case eNodeChangeType.Selectable:
                    {
                        if (node.Selectable == false)
                        {
                            node.Deselect();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// nodeControlsById is the row-to-node cache filled by GetNodeByRow. It must be cleared
        /// whenever rows shift, or lookups would return the node that used to be at a row.
        /// </summary>
        internal void ClearRowCache()
        {
            this.nodeControlsById.Clear();
        }

        /// <summary>
        /// Invalidates the visibility state of nodes and updates the tree.
        /// </summary>
        public void InvalidateNodesVisibility()
        {
            BeginUpdate();
            Root.InvalidateVisibility(true);
            EndUpdate();
        }

        /// <summary>
        /// Determines if the specified node is visible.
        /// Use <see cref="NodesVisibilityFunction"/> property to determine the visibility of nodes and use this method to check whether the node visibility is set.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns><c>true</c> if the specified node is visible, otherwise <c>false</c>.</returns>
        protected internal virtual bool IsNodeVisible(Node node)
        {
            // The visibility filter decides for each node. With no filter set, every node counts
            // as visible.
            if (this.nodeFilter != null)
            {
                return this.nodeFilter(node);
            }

            return true;
        }

        /// <summary>
        /// After visibility changes, column sizes are refitted and sorting is redone if needed,
        /// then the whole control is repainted inside one update.
        /// </summary>
        internal void RefreshVisibility(ObjectVisibilityManager visibilityManager)
        {
            BeginUpdate();

            this.AutoSizeVisibleColumns2();

            if (this.stateFlags[0x400000000ul])
            {
                ReSort();
            }

            FullRepaint();
            EndUpdate();
        }

        /// <summary>
        /// Row offsets are relative: a node's rowIndex counts rows from the start of its parent's
        /// expanded children. The first child is 0, and each later child is the previous sibling's
        /// offset plus its expanded children plus one. Example: a first sibling with 2 expanded
        /// children puts the next sibling at 0 + 2 + 1 = 3. Nothing is done while the state flags
        /// in 768 are set, and a node without a valid index throws.
        /// </summary>
        internal void UpdateNodeOffsets(Node node, bool arrangeChildren, bool updateAllRowOffsets)
        {
            if (this.HasStateFlag((UpdateFlags)768))
            {
                return;
            }

            int index = node.Index;

            if (index < 0)
            {
                throw new ArgumentException(ResourceStrings.GetString(-552955187));
            }

            if (index == 0)
            {
                node.rowIndex = 0;
            }
            else
            {
                Node previousNode = node.RealParent.Nodes[index - 1];
                node.rowIndex = previousNode.rowIndex + previousNode.ExpandedChildrenCount + 1;
            }

            if (arrangeChildren && node.HasChildren)
            {
                AssignChildOffsets(node);
            }

            if (updateAllRowOffsets)
            {
                // Later siblings, and those of expanded visible ancestors, move by the rows this
                // node adds: one, plus its expanded children if it has children.
                this.ShiftSiblingOffsets(node, node.HasChildren ? node.ExpandedChildrenCount + 1 : 1);
            }
        }

        /// <summary>
        /// Recursively gives each child an offset relative to its parent. Example: children A (2
        /// expanded children) and B get offsets 0 and 3, and A's own children get 0 and 1.
        /// </summary>
        private static void AssignChildOffsets(Node node)
        {
            int rowOffset = 0;
            int nodesCount = node.Nodes.Count;

            if (nodesCount > 0)
            {
                for (int i = 0; i < nodesCount; i++)
                {
                    Node childNode = node.Nodes[i];

                    childNode.rowIndex = rowOffset;
                    if (childNode.HasChildren)
                    {
                        AssignChildOffsets(childNode);
                        rowOffset += childNode.ExpandedChildrenCount + 1;
                    }
                    else
                    {
                        rowOffset += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Adds rowCountOffset to the offset of every sibling after the node, then repeats one
        /// level up for as long as the parent is expanded and visible. Positive values make room
        /// for new rows and negative values close them up. Nothing happens while IsFullExpanding is
        /// set.
        /// </summary>
        private void ShiftSiblingOffsets(Node node, int rowCountOffset)
        {
            if (this.HasStateFlag(UpdateFlags.IsFullExpanding) == false)
            {
                do
                {
                    Node.NodeCollection parentChildNodes = node.RealParent.Nodes;
                    int count = parentChildNodes.Count;
                    int index = node.Index + 1;
                    if (index < count)
                    {
                        for (; index < count; index++)
                        {
                            parentChildNodes[index].rowIndex += rowCountOffset;
                        }
                    }

                    node = node.Parent;
                } while (node != null && node.Expanded && node.IsVisible); // a parent hidden by the filter has no rows among its siblings
            }
        }

        /// <summary>
        /// Before an expand or collapse, the row cache is cleared, editing ends and the expanding
        /// event is raised. Afterwards, the node's rows are added to or removed from the layout.
        /// </summary>
        private void HandleNodeExpanding(NodeChangeEventArgs2 e)
        {
            if (e.IsBeforeAction)
            {
                this.nodeControlsById.Clear();
                EndEdit();
                this.OnNodeExpanding((NodeExpandingEventArgs)e.GetPayload());
            }
            else
            {
                Node node = e.GetNode();

                // The row change is positive for an expand and negative for a collapse. Example:
                // collapsing a node with 4 visible descendants gives -4, and those four rows after
                // the node lose their selection state.
                int allExpandedChildrenCount = node.AllExpandedChildrenCount;
                bool expanded = node.Expanded;
                if (!expanded)
                {
                    allExpandedChildrenCount *= -1;
                }

                if (node.IsFullyExpanded)
                {
                    if (allExpandedChildrenCount != 0)
                    {
                        int startIndex = node.Row;
                        this.SetRowRangeSelection(startIndex + 1, startIndex + Math.Abs(allExpandedChildrenCount), expanded);
                        // When a collapse hides the focused node, the selection moves to the
                        // collapsed node.
                        if (!expanded && FocusedNode != null && FocusedNode.IsParentNode(node))
                        {
                            SelectedNode = node;
                        }
                        this.ShiftSiblingOffsets(node, allExpandedChildrenCount);

                        this.AutoSizeVisibleColumns2();

                        this.RefreshNodeLayout(true);

                        ResetScrollToVisibleRow();

                        if (this.stateFlags[0x400000000ul])
                        {
                            ReSort();
                        }

                        this.ScheduleViewUpdate();
                    }

                    // With state flag 0x40 set, expanding a selectable node selects it, unless
                    // auto-collapse is suppressed or a drag is in progress.
                    if (this.stateFlags[0x40ul] && expanded && node.Selectable && FocusedNode != node && this.HasStateFlag(UpdateFlags.AutoCollapseSuppressed) == false && DragDropState.IsDragging == false)
                    {
                        SelectedNode = node;
                    }
                }
                else
                {
                    // A node whose own rows are not shown (not fully expanded) still changes how
                    // many rows it takes, so sibling offsets are shifted anyway.
                    this.ShiftSiblingOffsets(node, allExpandedChildrenCount);
                }

                this.MeasureNodeTree(node, false, true);
                this.OnNodeExpanded(node);
                InvalidateHotNode();
            }
        }

        /// <summary>
        /// Moves a node under a new parent. When IsTreeNode(parent) is false, the work runs on the
        /// parent's tree. While it runs, the data binding's changeCounter is raised and isUpdating
        /// is set. The finally block undoes both even if the move throws.
        /// </summary>
        private void ChangeNodeParent(Node node, Node parent, bool fullExpand)
        {
            FlexibleTreeView previousTreeview = IsTreeNode(parent) ? null : parent.Treeview;

            {
                FlexibleTreeView treeview = previousTreeview != null ? previousTreeview : this;

                this.DataBinding.changeCounter++;
                this.DataBinding.isUpdating = true;

                BeginUpdate();
                try
                {
                    // Inside this tree with a selection present, a move into a collapsed parent
                    // without full expand just adds the node. Otherwise the selected rows of the
                    // node and its expanded descendants are recorded before the move and shifted
                    // to its new rows afterwards.
                    if (HasSelection && previousTreeview == null)
                    {
                        if (fullExpand == false && parent.Expanded == false)
                        {
                            node.AddTo(parent);
                            this.RefreshNodeLayout(true);
                            ViewUpdate();
                        }
                        else
                        {
                            PaintState.BeginBatch();

                            int firstVisibleRow;
                            int firstVisibleScroll;
                            List<int> selectedRows = CollectExpandedRows(node, out firstVisibleRow, out firstVisibleScroll);

                            // UnFocusedNodeChange stops the detach half of the move from clearing
                            // focus on the moved node.
                            this.AddStateFlags(UpdateFlags.UnFocusedNodeChange);

                            node.AddTo(parent);

                            this.RemoveStateFlags(UpdateFlags.UnFocusedNodeChange);

                            if (fullExpand)
                            {
                                node.FullExpand();
                            }

                            // When the selection was carried over, the view scrolls to the moved
                            // node. hasFocusChange is also reset.
                            if (RestoreRowSelection(selectedRows, node, firstVisibleRow, firstVisibleScroll))
                            {
                                hasFocusChange = false;
                                this.RefreshNodeLayout(true);
                                ScrollTo(node);
                                ViewUpdate();
                            }
                            else
                            {
                                this.RefreshNodeLayout(true);
                            }

                            PaintState.EndBatch();
                        }
                    }
                    else
                    {
                        treeview.BeginUpdate();

                        node.AddTo(parent);

                        if (fullExpand)
                        {
                            node.FullExpand();
                        }

                        treeview.RefreshNodeLayout(true);
                        treeview.EndUpdate();
                    }

                    if (this.stateFlags[0x400000000ul])
                    {
                        ReSort();
                    }

                    // Only moves inside this tree write the new parent back to a bound node's
                    // source field.
                    if (previousTreeview == null)
                    {
                        BindableNode bindableNode = node as BindableNode;
                        if (bindableNode != null)
                        {
                            SyncParentFieldValue(bindableNode);
                        }
                    }
                }
                finally
                {
                    this.DataBinding.changeCounter--;
                    this.DataBinding.isUpdating = false;
                }

                EndUpdate();
            }
        }

        /// <summary>
        /// Returns the painted rows among the node's own row and the rows of its expanded
        /// descendants. The out values hold the node's current row (used later as the shift base)
        /// and how many expanded descendants were visited.
        /// </summary>
        internal List<int> CollectExpandedRows(Node node, out int firstVisibleRow, out int firstVisibleScroll)
        {
            int firstVisibleIndex;
            var selectedRows = new List<int>();
            firstVisibleRow = node.Row;
            if (PaintState.ContainsValue(firstVisibleRow))
            {
                selectedRows.Add(firstVisibleRow);
            }

            firstVisibleScroll = 0;
            foreach (Node childNode in node.ExpandedNodes)
            {
                int childNodeRow = childNode.Row;
                firstVisibleIndex = childNodeRow;
                if (PaintState.ContainsValue(firstVisibleIndex))
                {
                    selectedRows.Add(firstVisibleIndex);
                }

                firstVisibleScroll++;
            }

            return selectedRows;
        }

        /// <summary>
        /// Shifts each recorded row by the distance the node moved. Example: rows 5 and 7 with the
        /// node moving from row 5 to 12 become 12 and 14. Returns false when nothing was recorded
        /// or the node has no row, and in that case nothing is added.
        /// </summary>
        internal bool RestoreRowSelection(List<int> selectedRows, Node node, int firstVisibleRow, int firstVisibleScroll)
        {
            if (selectedRows.Count > 0)
            {
                int nodeRow = node.Row;
                if (nodeRow != -1)
                {
                    int dRows = nodeRow - firstVisibleRow;

                    foreach (int fromRow in selectedRows)
                    {
                        PaintState.AddValue(fromRow + dRows);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes all nodes from the treeview.
        /// </summary>
        public void Clear()
        {
            // Rows are deselected before the nodes are cleared. try/finally makes sure EndUpdate
            // runs even if clearing throws.
            BeginUpdate();

            try
            {
                this.DeselectRows(true, false, -1);

                Root.Nodes.Clear();

                this.ScheduleViewUpdate();
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Gets the node displayed at the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns>The node at <paramref name="row"/>, or <c>null</c> if there is none.</returns>
        public Node GetNodeByRow(int row)
        {
            // Negative rows have no node. Found nodes are cached by row in nodeControlsById until
            // ClearRowCache or a row change empties it. A miss that finds nothing is not cached,
            // so it is searched again on the next call.
            if (row < 0)
            {
                return null;
            }

            Node node;
            if (nodeControlsById.TryGetValue(row, out node))
            {
                return node;
            }

            int targetIndex = 0;
            node = FindNodeAtRow(Root, row, ref targetIndex);
            if (node != null)
            {
                nodeControlsById.Add(row, node);
            }

            return node;
        }
    }
}
