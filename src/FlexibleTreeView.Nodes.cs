using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;

namespace QuataVik.FlexibleTreeView
{
    public partial class FlexibleTreeView : Control, IMessageFilter
    {
        /// <summary>
        /// Searches the expanded child nodes of the specified parent for the node displayed on the specified row.
        /// </summary>
        /// <param name="parent">The node whose child nodes are searched.</param>
        /// <param name="row">The row of the requested node.</param>
        /// <param name="currentRow">The row of the first child node, which gets advanced while searching.</param>
        /// <returns>The node on the specified row, or null if not found.</returns>
        private static Node FindNodeAtRow(Node parent, int row, ref int currentRow)
        {
            // Rows are counted depth-first: each child takes one row, and an expanded child is
            // followed by ExpandedChildrenCount rows for its visible descendants. Example:
            // children A (expanded, 2 visible descendants) and B, with currentRow starting at 0. A
            // is row 0, its descendants are rows 1 and 2, and B is row 3.
            var nodes = parent.Nodes;
            int count = nodes.Count;

            // Returns null once all children are passed without reaching the row, i.e. the row
            // lies beyond this parent's visible range.
            for (int i = 0; i < count; i++)
            {
                Node node = nodes[i];
                if (currentRow == row)
                {
                    return node;
                }
                currentRow++;
                if (node.HasChildren && node.Expanded)
                {
                    int childCount = node.ExpandedChildrenCount;
                    // The recursion descends only when the row falls inside this subtree.
                    // Otherwise the whole subtree is skipped in one step. In the example,
                    // searching row 3 skips A's rows 1 and 2 without visiting them.
                    if (row < currentRow + childCount)
                    {
                        return FindNodeAtRow(node, row, ref currentRow);
                    }
                    currentRow += childCount;
                }
            }
            return null;
        }

        #region GetNodeAt

        /// <summary>
        /// Returns the node object at the specified point.
        /// </summary>
        /// <param name="location">The point, in control-space (= client coordinates), to evaluate.</param>
        /// <param name="checkNodeBounds"></param>
        /// <returns>The node object at the specified point. If no node is found at the specified point, null is returned.</returns>
        /// <remarks>The passed point must be relative to the control, so you have to convert coordinates using the ScreenToClient, if necessary.</remarks>
        public Node GetNodeAt(Point location, bool checkNodeBounds = false)
        {
            // adjust the coordinates, because the node display rectangle may be located more to the right and/or bottom than the control's client area
            Rectangle rect = NodeDisplayRectangle;
            if (!rect.Contains(location))
            {
                return null;    // not within the node display area
            }

            // convert the absolute Y value into a relative value, with 0 corresponding to the node row getting displayed top most
            Point nodeLocation = OffsetPointForScroll(location, true);
            // A value of -1 means the Y position does not fall on any row.
            int row = boundsCalculator.GetNodeHeight(nodeLocation.Y);

            // return the node from the row of the specified Y coordinate, using the absolute value
            if (row != -1)
            {
                var node = GetNodeByRow(row);
                // With checkNodeBounds, a hit on the row counts only if the point is also within
                // the node's content bounds. Without it, any point on the row returns the node.
                if(node != null && checkNodeBounds)
                {
                    // check whether or not the point is contained in the bounds of the node
                    if (!CalculateNodeBounds(node, HitPart.IncludeScrollShiftOnX | HitPart.IncludeOuterPadding | HitPart.IncludeVerticalCorrection).Contains(location))
                    {
                        return null;
                    }
                }
                return node;
            }

            return null;
        }

        /// <summary>
        /// Gets the bounds of the content of the specified node.
        /// </summary>
        /// <param name="node">The node for which the bounds get returned.</param>
        /// <returns>The bounds of the content of the specified node.</returns>
        /// <remarks>The location is relative to the control, so you have to convert coordinates using the PointToScreen, if necessary.</remarks>
        public Rectangle GetNodeBounds(Node node)
        {
            // IsTreeNode returns false for null, so a null node also throws ArgumentException
            // here.
            if (!IsTreeNode(node))
            {
                throw new ArgumentException("The specified node is not part of the node tree.");
            }

            return CalculateNodeBounds(node, HitPart.IncludeVerticalCorrection);
        }

        /// <summary>
        /// Gets the bounds of the content of the specified node.
        /// </summary>
        /// <param name="node">The node for which the bounds get returned.</param>
        /// <param name="boundsMode">The reference size of the node bounds.</param>
        /// <returns>The bounds of the content of the specified node.</returns>
        private Rectangle CalculateNodeBounds(Node node, HitPart boundsMode)
        {
            // Each flag in boundsMode switches one aspect of the calculation independently; the
            // flags may be combined.
            bool includeIndent = ((boundsMode & HitPart.IncludeIndent) != 0);
            bool hasContent = false;
            int lastColumnId = -1;
            bool hasPlusMinus = false;
            bool includeXShift = ((boundsMode & HitPart.IncludeScrollShiftOnX) != 0);
            bool includeOuterPadding = ((boundsMode & HitPart.IncludeOuterPadding) != 0);
            Rectangle displayRect = NodeDisplayRectangle;
            int width;

            // get the step details of the node row
            ObjectBounds bounds = boundsCalculator.GetObjectBounds(node);

            // get the minimum required width of the node bounds, as the width may be affected by various additional aspects below
            if (GetHighlightMode() == eNodeHighlightMode.ContentOnly || includeIndent)
            {
                // A width of 0 lets the node controls below define the width. Otherwise the
                // rectangle starts as the full display width plus the horizontal scroll shift.
                // Example: width 400 with ScrollXShift 120 gives 520.
                width = 0;
            }
            else
            {
                width = displayRect.Width + ScrollXShift; // the display rectangle always affects by the horizontal scroll bar 
            }
            Rectangle nodeRect = new Rectangle(displayRect.X, displayRect.Y + bounds.StartPos, width, bounds.Size);

            // In FullRow mode without IncludeIndent the node controls are not examined, and the
            // full-width rectangle from above is returned.
            if (GetHighlightMode() != eNodeHighlightMode.FullRow || includeIndent)
            {
                // Without a plus/minus control, hasPlusMinus starts as true, so no control is
                // skipped as lying before it.
                if (NodeControls.GetPlusMinus() == null)
                {
                    hasPlusMinus = true; // if there are no node controls, always include the indent into the node bounds.
                }

                // now check all node controls. The node bounds only includes the "selection" controls and is not limited by the display rectangle!
                foreach (NodeControlData data in Selector(node, ControlPartFilter.MeasurePlusTheoreticalBounds))
                {
                    // plus/minus controls should always be part of the node bounds
                    if (data.Control is NodePlusMinus)
                    {
                        // Controls before the plus/minus control are skipped by the branch below.
                        // The plus/minus control itself counts only when IncludeOuterPadding is
                        // requested.
                        hasPlusMinus = true;
                        if (!includeOuterPadding)
                        {
                            continue;
                        }
                    }
                    else if (!hasPlusMinus)
                    {
                        continue;
                    }

                    // node control should be part of the node bounds, if selection of the node is allowed
                    if (!data.Control.ExcludeFromSelection || hasContent || (GetHighlightMode() != eNodeHighlightMode.ContentOnly && GetHighlightMode() != eNodeHighlightMode.Partial || (includeIndent || includeXShift)))
                    {
                        // The first counted control sets the left edge; later ones can only push
                        // the right edge outward.
                        Rectangle controlRect = data.ContentBounds;

                        // use the x position of the first node control
                        if (!hasContent)
                        {
                            int previousX = nodeRect.X;
                            if (Columns.Count > 0)
                            {
                                bounds = Columns.GetBoundsById(data.Control.ColumnId);
                                // With columns, the left edge is clamped so it never lies beyond
                                // the end of the control's column.
                                nodeRect.X = (controlRect.X < bounds.EndPos ? controlRect.X : bounds.EndPos);
                            }
                            else
                            {
                                if (controlRect.Width == 0)
                                {
                                    // Without columns, a zero-width control cannot anchor the left
                                    // edge, so the next control is tried instead.
                                    continue;
                                }
                                nodeRect.X = controlRect.X;
                            }
                            if (nodeRect.Width == 0)
                            {
                                if (controlRect.Width > 0)
                                {
                                    nodeRect.Width = (controlRect.Right - nodeRect.X);
                                }
                            }
                            else
                            {
                                // Moving the left edge shrinks the width by the same amount,
                                // keeping the right edge fixed. Example: X 0 with width 520 moved
                                // to X 60 gives width 460, and the right edge stays at 520.
                                nodeRect.Width -= (nodeRect.X - previousX);
                            }
                            hasContent = true;
                            // In Partial mode without IncludeIndent the loop stops here, so the
                            // bounds cover only the first counted control.
                            if (GetHighlightMode() != eNodeHighlightMode.Partial || includeIndent)
                            {
                                continue;
                            }
                            break;
                        }

                        if (controlRect.Width != 0)
                        {
                            if (controlRect.Right > nodeRect.Right)
                            {
                                nodeRect.Width = (controlRect.Right - nodeRect.X);
                            }
                        }
                        else if (Columns.Count > 0)
                        {
                            // we got an empty node control, so the bounds of its column may expand the node bounds.
                            if (lastColumnId != data.Control.ColumnId)
                            {
                                lastColumnId = data.Control.ColumnId;
                                bounds = Columns.GetBoundsById(lastColumnId);
                            }
                            // An empty control widens the node to its column's end only if the
                            // column bounds are empty or the control starts at or past that end.
                            if (bounds.IsEmpty || controlRect.X >= bounds.EndPos)
                            {
                                if (bounds.EndPos > nodeRect.Right)
                                {
                                    nodeRect.Width = (bounds.EndPos - nodeRect.X);
                                }
                            }
                        }
                    }
                }
                // If no node control has been found, we need to set a 0 width.
                if ((GetHighlightMode() != eNodeHighlightMode.FullRow || includeIndent) && !hasContent)
                {
                    nodeRect.Width = 0;
                }
            }

            if ((boundsMode & HitPart.IncludeVerticalCorrection) == HitPart.IncludeVerticalCorrection)
            {
                // The horizontal scroll shift is subtracted here, converting X from scrolled
                // content space to client space.
                nodeRect.X = (nodeRect.X - ScrollXShift);
            }

            return nodeRect;
        }

        /// <summary>
        /// Gets the object bounds of the specified node.
        /// </summary>
        /// <param name="node">The node for which the object bounds are returned.</param>
        /// <returns>The object bounds of the specified node.</returns>
        internal ObjectBounds GetObjectBounds(Node node)
        {
            return boundsCalculator.GetObjectBounds(node);
        }

        /// <summary>
        /// Gets the X pos of the first node control. The value is relative to the display rect.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private int GetLastControlContentX(Node node)
        {
            // Only the first control yielded by Selector is used; the result is 0 when the node
            // yields no controls.
            Rectangle rect = default;

            foreach (var control in Selector(node, ControlPartFilter.ActualBounds))
            {
                // take the first NC from the bounds collection
                rect = control.ContentBounds;
                return rect.X;
            }
            return 0;
        }

        /// <summary>
        /// Gets the column dimensions of all node controls, that are part of the specified node.
        /// </summary>
        /// <param name="node">The Node for which all node controls are evaluated.</param>
        /// <returns>An ObjectBounds instance which holds the minimum start position and the total width of all node controls.</returns>
        private ObjectBounds GetContentSpan(Node node)
        {
            // The first control supplies both start and size. Later controls can only move EndPos
            // further right. Example: first at X 10 with width 30, then a control ending at 90,
            // gives EndPos 90. With no controls the default bounds are returned.
            ObjectBounds bounds = default;
            bool isFirstControl = true;
            Rectangle rect;

            foreach (NodeControlData data in Selector(node, ControlPartFilter.ActualBounds))
            {
                if (isFirstControl)
                {
                    rect = data.ContentBounds;
                    bounds.StartPos = rect.X;
                    rect = data.ContentBounds;
                    bounds.Size = rect.Width;
                    isFirstControl = false;
                }
                else
                {
                    rect = data.ContentBounds;
                    if (rect.Right > bounds.EndPos)
                    {
                        rect = data.ContentBounds;
                        bounds.EndPos = rect.Right;
                    }
                }
            }
            return bounds;
        }
        #endregion


        /// <summary>
        /// Gets a value indicating if the specified node is part of this node tree.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool IsTreeNode(Node node)
        {
            if (node != null)
            {
                return node.Treeview == this;
            }
            return false;
        }

        /// <summary>
        /// Expands all nodes to their fullest extent.
        /// </summary>
        /// <seealso cref="Node.ExpandChildren"/>
        public void ExpandAll()
        {
            // BeginUpdate and EndUpdate bracket the whole expansion, so the layout is refreshed
            // once rather than for every node.
            BeginUpdate();
            Root.ExpandChildren(false);
            EndUpdate();
        }

        /// <summary>
        /// Collapses all nodes to a single line.
        /// </summary>
        /// <seealso cref="Node.CollapseChildren"/>
        public void CollapseAll()
        {
            BeginUpdate();
            Root.CollapseChildren(false);
            EndUpdate();
        }

        /// <summary>
        /// Collapses all nodes except the specified node and it childs.
        /// </summary>
        /// <param name="node"></param>
        private void CollapseAllExceptPath(Node node)
        {
            // Each top-level branch is handled separately. The node itself, if top level, gets
            // CollapseChildren(false). Its own top-level branch is walked along the path. Every
            // other branch gets CollapseChildren(true).
            Node topParent = node.TopLevelParent;

            PaintState.BeginBatch();
            foreach (Node branch in Root.Nodes)
            {
                if (branch == node)
                {
                    branch.CollapseChildren(false);
                }
                else if (branch == topParent)
                {
                    CollapseSiblingsAlongPath(branch, node);
                }
                else
                {
                    branch.CollapseChildren(true);
                }
            }
            PaintState.EndBatch();
        }

        /// <summary>
        /// Collapses all nodes except the specified node and it childs. This method is used by CollapseAllExceptPath()
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="nodeToExclude"></param>
        private static void CollapseSiblingsAlongPath(Node parent, Node nodeToExclude)
        {
            // At the level holding nodeToExclude, every sibling gets CollapseChildren(true) and
            // nodeToExclude gets false. Branches for which nodeToExclude.IsParentNode is true are
            // descended into; all other branches get CollapseChildren(true).
            foreach (Node node in parent.Nodes)
            {
                if (nodeToExclude.Parent == parent)
                {
                    node.CollapseChildren(node != nodeToExclude);
                }
                else if (!nodeToExclude.IsParentNode(node))
                {
                    node.CollapseChildren(true);
                }
                else
                {
                    CollapseSiblingsAlongPath(node, nodeToExclude);
                }
            }
        }

        /// <summary>
        /// Collapses all nodes except the path of the focused node, or all nodes if no node has the focus.
        /// </summary>
        private void CollapseFocusedOrAll()
        {
            // Runs only when state bit 0x40 is set and AutoCollapseSuppressed is not. Without a
            // focused node, everything is collapsed.
            if (stateFlags[0x40UL] && !HasStateFlag(UpdateFlags.AutoCollapseSuppressed))
            {
                if (FocusedNode == null)
                {
                    CollapseAll();
                    return;
                }
                CollapseAllExceptPath(FocusedNode);
            }
        }

        #region ScrollTo

        #region private methods
        /// <summary>
        /// Scrolls the view to the specified row.
        /// </summary>
        /// <param name="pos">The row which gets displayed top most</param>
        void ScrollToRow(int pos)
        {
            // The row is clamped to 0 and to the scroll bar's Maximum, because a ScrollBar rejects
            // a Value outside its range with an exception.
            if (pos < 0)
            {
                pos = 0;
            }
            VertScrollBar.Value = Math.Min(pos, VertScrollBar.Maximum);
        }
        #endregion


        /// <summary>
        /// Scrolls downwards until the specified node is visible.
        /// </summary>
        /// <param name="node"></param>
        /// <returns>Returns true, if the node is, or can get after a scroll operation, visible.</returns>
        public bool ScrollTo(Node node)
        {
            // Returns false both for a null node and when the view does not need vertical
            // scrolling at all.
            if (node == null || !NeedsVerticalScroll())
            {
                return false;
            }

            int row = node.Row;
            // A row of -1 means the node has no display row, so there is nothing to scroll to.
            if (row == -1)
            {
                return false;
            }

            // the node is already displayed
            if (row >= DisplayRevision && row < GetVisibleRowCount())
            {
                return true;
            }

            // stopper if next row does not fit
            if (row >= GetVisibleRowCount())
            {
                // For a node below the visible rows, the top row is chosen so that the node lands
                // at the bottom of the view.
                row = FindTopRowFittingView(node, row, null);
            }

            // set the vertical offset
            ScrollToRow(row);
            return true;
        }

        /// <summary>
        /// Gets the row position of the node that is positioned on a specified vertical position from below.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="rowOffset"></param>
        /// <param name="exceedCallback"></param>
        /// <returns></returns>
        private int FindTopRowFittingView(Node node, int rowOffset, Func<int, bool> exceedCallback)
        {
            // Walks upward from the node, subtracting each row's height from the display height,
            // and returns the top-most row that still fits fully. Example: height 100 and rows of
            // 30 px starting at row 10. After rows 10, 9 and 8, 10 px are left. Row 7 overshoots
            // to -20, so the offset steps back to 8, and rows 8 to 10 fill 90 px.
            int height = NodeDisplayRectangle.Height;

            while (height > 0 && node != null)
            {
                // get node size
                ObjectBounds size = boundsCalculator.GetObjectBounds(node, rowOffset);
                height -= size.Size;

                // stop if target found
                if (height > 0)
                {
                    // The callback sees the remaining height before moving up; returning false
                    // stops the walk at the current row.
                    if (exceedCallback != null && !exceedCallback(height))
                    {
                        break;
                    }
                    node = node.PreviousExpandedNode;
                    // At the first node there is no previous node, so the offset stays at that row
                    // and the loop ends.
                    if (node != null)
                    {
                        rowOffset--;
                    }
                }
                else if (height < 0)
                {
                    rowOffset++;
                }
            }
            return rowOffset;
        }

        /// <summary>
        /// Scrolls until the specified node is displayed on the specified vertical position.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="alignment"></param>
        internal void ScrollNodeIntoView(Node node, VerticalAlignment alignment)
        {
            int rowOffset = node.Row;

            switch (alignment)
            {
                case VerticalAlignment.Bottom:
                    rowOffset = FindTopRowFittingView(node, rowOffset, null);
                    break;

                case VerticalAlignment.Center:
                    int halfHeight = NodeDisplayRectangle.Height / 2;
                    // Centering stops moving up once the remaining height drops below half the
                    // display height.
                    rowOffset = FindTopRowFittingView(node, rowOffset, (height) => height >= halfHeight);
                    break;

                case VerticalAlignment.Top:
                    // Top alignment uses the node's own row as the first visible row.
                    break;
            }
            ScrollToRow(rowOffset);
        }
        #endregion

        #region Tree node recreation
        /// <summary>
        /// Recreates all nodes of the underlying node path in a new Node tree instance.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="recreateNodeCallback">A user method that should be called each time a new Node instance needs to be created to fill the new node path. (optional)</param>
        /// <returns>Returns the original node tree, containing new instances of all new nodes. All nodes are expanded.</returns>
        public Node RecreateNodePath(Node node, RecreateNodeHandler recreateNodeCallback)
        {
            return RecreateNodePath(node.Path.FullPath, recreateNodeCallback);
        }

        /// <summary>
        /// Recreates all nodes of the passed node path in a new Node tree instance.
        /// </summary>
        /// <param name="nodePath">All nodes of the nodes that get recreated (including the root node).</param>
        /// <param name="recreateNodeCallback">A user method that should be called each time a new Node instance needs to be created to fill the new node path. (optional)</param>
        /// <returns>Returns the original node tree, containing new instances of all new nodes. All nodes are expanded.</returns>
        public Node RecreateNodePath(Node[] nodePath, RecreateNodeHandler recreateNodeCallback)
        {
            // Walks from Root one level per path entry. An existing child equal to the path entry
            // is reused; otherwise a new node is created and attached. The deepest node reached is
            // returned, or Root for an empty path.
            int i;
            Node node = Root;
            Node target;
            bool nodeExists;

            for (i = 0; i < nodePath.Length; i++)
            {
                // Check if the child already exists. We might need to process multiple branches on the same level!
                nodeExists = false;
                // The loop does not break, so if several children are equal to the path entry, the
                // last match wins.
                foreach (var item in node.Nodes)
                {
                    if (item.Equals(nodePath[i]))
                    {
                        node = item; // node already exists
                        nodeExists = true;
                    }
                }
                {
                    if (!nodeExists)
                    {
                        // perform the callback if any, otherwise the node gets cloned
                        if (recreateNodeCallback != null)
                        {
                            // With a callback, the callback supplies the new instance; without
                            // one, the path node is cloned.
                            target = recreateNodeCallback(nodePath[i]);
                        }
                        else
                        {
                            target = (Node)nodePath[i].Clone();
                        }
                        // Setting Parent attaches the new node beneath the current level before
                        // descending into it.
                        target.Parent = node;
                        node = target;
                    }
                }
            }
            return node;
        }
        #endregion

        #region NodeData checkboxes

        /// <summary>
        /// Sets the state of the child nodes and the parent node or the specified node, depending of the value of its checked state.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="isChecked"></param>
        private void PropagateCheckState(Node node, bool isChecked, Node detachingNode = null)
        {
            // Nothing is propagated when pendingCount is 0, when check automation is disabled, or
            // when the node's CheckType is non-zero.
            if (pendingCount == 0 || HasStateFlag(UpdateFlags.CheckBoxAutomationDisabled) || node.CheckType != 0)
            {
                return;
            }

            // get the state of the passed node
            if (isChecked)
            {
                if (!node.HasChildren)
                {
                    node = node.Parent;
                }
            }
            else
            {
                node = node.Parent;
            }

            // evaluate all sub nodes of the current node
            eCheckState newNodeState = default(eCheckState);
            NodeCheckBox ncb = GetDataCheckBox();

            // update the parent node state
            if (node != null)
            {
                // Only a node with CheckType 0 and a non-default InteractiveCheckMode receives a
                // derived state. Only this single node is updated here.
                if (node.CheckType == 0 && node.InteractiveCheckMode != default(eInteractiveCheckMode))
                {
                    foreach (Node subnode in node.Nodes)
                    {
                        if (subnode == detachingNode) continue; // still in its parent's Nodes during the Detach before-action
                        AccumulateCheckState(subnode, ref newNodeState, ncb);
                        // Unknown cannot change by combining more states, so the scan stops early.
                        if (newNodeState == eCheckState.Unknown)
                        {
                            break;
                        }
                    }
                    if (newNodeState == default(eCheckState))
                    {
                        newNodeState = eCheckState.Unchecked; // no child node contributed a state
                    }

                    node.SetCheckStateInternal(newNodeState);
                }
            }
        }

        /// <summary>
        /// Gets the first NodeCheckBox instance from the NodeControls collection with the DataFieldName "IsChecked".
        /// </summary>
        private NodeCheckBox GetDataCheckBox()
        {
            // Returns the first match in collection order, or null when no such check box exists.
            for (int i = 0; i < NodeControls.Count; i++)
            {
                NodeCheckBox ncb = NodeControls[i] as NodeCheckBox;
                if (ncb != null && ncb.DataFieldName == "IsChecked")
                {
                    return ncb;
                }
            }
            return null;
        }

        /// <summary>
        /// Iterates all direct child nodes of the passed node. Each node with a NodeCheckBox of the passed instance will be checked.
        /// The combined check state of all nodes is finally stored in the passed ref parameter
        /// </summary>
        private void AccumulateCheckState(Node node, ref eCheckState newState, NodeCheckBox parentCheckBox)
        {
            // With a null check box, searchSubNodes is always false, so every node contributes its
            // own state.
            bool searchSubNodes = parentCheckBox != null && !IsNodeControlVisible(node, parentCheckBox);

            // if the node has no visible NodeCheckBox control, or the node is marked as disabled for automatic check, we will evaluate the nodes children instead
            if (node.InteractiveCheckMode == eInteractiveCheckMode.Disabled || searchSubNodes)
            {
                foreach (Node subnode in node.Nodes)
                {
                    AccumulateCheckState(subnode, ref newState, parentCheckBox);
                    if (newState == eCheckState.Unknown)
                    {
                        break;
                    }
                }
            }
            if (searchSubNodes)
            {
                return; // exit here, as the node itself has no visible check box
            }

            // evaluate the new state of the node, with respect of the new state of its childrens
            if (newState == default(eCheckState))
            {
                newState = node.CheckState;
            }
            else
            {
                newState = CombineCheckStates(newState, node.CheckState);
            }
        }

        /// <summary>
        /// Returns the eCheckState value of parameters a and b wher both values are equal. Otherwise eCheckState.Unknown is returned.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private static eCheckState CombineCheckStates(eCheckState a, eCheckState b)
        {
            if (a == b)
            {
                return a;
            }
            else
            {
                // Example: Checked with Checked stays Checked, but Checked with Unchecked becomes
                // Unknown.
                return eCheckState.Unknown;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the check state of the specified node can get toggled.
        /// If the node has children, the result relates on whether or not the plus/minus control of the node is visible.
        /// If the node has no child nodes, true is returned.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="useAutoStateNC">If false, true is returned without any further check.</param>
        internal bool CanToggleCheck(Node node, bool useAutoStateNC)
        {
            if (!useAutoStateNC)
            {
                return true;
            }
            if (!node.HasChildren)
            {
                return true;
            }
            // A node with children can be toggled only where its plus/minus control is visible.
            return IsNodeControlVisible(node, plusMinusControl);
        }
        #endregion

        #region Filter nodes

        void ResetFilterAndRepaint()
        {
            controlFilter = null;
            FullRepaint();
        }
        #endregion

        #region internal method overrides

        private void HandleNodeControlChange(NodeControl source, eNodeControlChangeType changeType, object value)
        {
            bool forceIndentRefresh = false;
            bool forceSingleInvalidate = false;

            // Look and Align changes only refresh the view. Cases that break fall through to the
            // full relayout after the switch. The other cases return on their own.
            switch (changeType)
            {
                case eNodeControlChangeType.Look:
                case eNodeControlChangeType.Align:
                    ViewUpdate();
                    return;

                case eNodeControlChangeType.Font:
                case eNodeControlChangeType.Padding:
                case eNodeControlChangeType.Style:
                case eNodeControlChangeType.VirtualMode:
                case eNodeControlChangeType.DisplayFormat:
                case eNodeControlChangeType.AutoExpand:
                case eNodeControlChangeType.AllowExpand:
                case eNodeControlChangeType.ShowTitleWhenExpanded:
                case eNodeControlChangeType.DescriptionDataFieldName:
                case eNodeControlChangeType.DescriptionDisplayFormat:
                    break;

                case eNodeControlChangeType.UseStateImages:
                    break;

                case eNodeControlChangeType.ColumnId:
                    BeginUpdate();
                    RefreshControlFlags();

                    TreeColumn oldColumn = default;
                    // For ColumnId changes, value carries the previous column id boxed as an int,
                    // with -1 meaning no previous column. Any other type makes this cast throw.
                    int oldId = (int)value;
                    if (oldId != -1)
                    {
                        oldColumn = Columns.Find(oldId);
                        if (oldColumn != null && oldColumn.AutoSize && oldColumn.Visible)
                        {
                            AutoSizeColumn(oldColumn);
                        }
                    }
                    else
                    {
                        oldColumn = null;
                    }

                    // perform auto sizing of the new column
                    AutoSizeColumnFor(source);

                    // correctly sort the column if its sort order differs from the old one
                    TreeColumn newColumn = Columns.Find(source.ColumnId);
                    // The nodes are re-sorted whenever either column is missing or the two sort
                    // orders differ.
                    if (oldColumn == null || newColumn == null || oldColumn.SortOrder != newColumn.SortOrder)
                    {
                        ReSort();
                    }
                    FullRepaint();
                    EndUpdate();
                    return;

                case eNodeControlChangeType.Content:
                case eNodeControlChangeType.DataFieldName:
                    forceSingleInvalidate = true;
                    break;

                case eNodeControlChangeType.ControlInserted:
                case eNodeControlChangeType.Visible:
                case eNodeControlChangeType.Visibility:
                    forceSingleInvalidate = true;
                    RefreshControlFlags();
                    break;

                case eNodeControlChangeType.ControlRemoved:
                    // References to the removed control are cleared before the relayout, so no
                    // cached hot control or filter entry points at it.
                    RemoveControlReference(source);
                    RefreshControlFlags();
                    BeginUpdate();
                    RefreshNodeLayout(true);
                    AutoSizeColumnFor(source);
                    if (stateFlags[0x400000000UL])
                    {
                        ReSort();
                    }
                    ScheduleViewUpdate();
                    EndUpdate();
                    return; // exit here to improve performance

                case eNodeControlChangeType.TitleBottomPadding:
                    BeginUpdate();
                    RefreshNodeLayout(true);
                    MeasureNodeTree(null, false, false);
                    ScheduleViewUpdate();
                    EndUpdate();
                    return; // exit here to improve performance

                case eNodeControlChangeType.FillFreeSpace:
                case eNodeControlChangeType.IsVolatileSize:
                case eNodeControlChangeType.WrapMode:
                case eNodeControlChangeType.Wrap:
                case eNodeControlChangeType.ColumnSpan:
                    if (changeType == eNodeControlChangeType.WrapMode)
                    {
                        // A word-wrap change forces the horizontal shift reset below only when
                        // word wrap is now on.
                        forceIndentRefresh = source.HasFlag(EditFlag.WordWrap);
                    }
                    RefreshControlFlags();
                    break;

                default:
                    // Every eNodeControlChangeType value must have a case; an unlisted value
                    // throws.
                    throw new ArgumentOutOfRangeException("changeType");
            }

            BeginUpdate();
            RefreshNodeLayout(true);

            // reset the horizontal scroll shift if the auto wrap mode is active
            if (forceIndentRefresh)
            {
                ApplyScrollXShift(0);
            }
            MeasureNodeTree(null, false, false);

            AutoSizeColumnFor(source);

            // re-sort nodes. Only necessary if this change will actually affect the sorting.
            if (forceSingleInvalidate && stateFlags[0x400000000UL])
            {
                ReSort();
            }

            ScheduleViewUpdate();
            EndUpdate();
        }

        private void RemoveControlReference(NodeControl control)
        {
            // remove the control from the manually set filter list
            if (controlFilterMode == eNodeControlFilterMode.Static)
            {
                // Filter entries are removed only in Static mode; in other modes the filter list
                // is left alone.
                controlFilter?.Remove(control);
            }

            // reset the cached node control ref if it gets removed from the collection
            if (hotControl == control)
            {
                hotControl = null;
                ViewUpdate();
            }
        }

        /// <summary>
        /// Updates various internal states according to the configuration of the NodeControls collection.
        /// </summary>
        private void RefreshControlFlags()
        {
            NodeControl nc;
            int i;
            bool hasNodeControls = false;
            bool hasAutoSizeCtrl = false;
            bool hasWrap = false;
            bool useExpandControl = false;
            bool useDynColSpan = false;
            bool hasExclusiveVisibility = false;
            bool hasVolatileSizeCtrl = false;
            bool hasExtendedColControls = false;
            bool hasFillCtrl = false;
            TreeColumn col;
            bool hasColumns = Columns.Count != 0;

            // All flags are recomputed from scratch on each call, so removing the last control of
            // a kind also clears its flag.
            for (i = 0; i < NodeControls.Count; i++)
            {
                nc = NodeControls[i];

                // If a node control is invisible for the entire tree, we don't require the additional enhancements
                if (nc.Visible)
                {
                    // Any visible control counts as a node control, but the remaining flags count
                    // only controls in a visible column, or all visible controls when there are no
                    // columns.
                    hasNodeControls = true;
                    col = nc.Column;

                    // skip invisible columns
                    if (!hasColumns || col != null && col.Visible)
                    {
                        if (nc.Wrap)
                        {
                            hasWrap = true;
                        }
                        // A ColumnSpan of -1 or above 1 enables dynamic spanning, as does the
                        // tree-wide DynamicColumnSpan option once any qualifying control exists.
                        if (nc.ColumnSpan == -1 || nc.ColumnSpan > 1 || Options.NodeControl.DynamicColumnSpan)
                        {
                            useDynColSpan = true;
                        }
                        if (nc.HasFlag(EditFlag.WordWrap))
                        {
                            hasAutoSizeCtrl = true;
                        }
                        if (nc is ExpandableControl)
                        {
                            useExpandControl = true;
                        }
                        if (nc.FillFreeSpace)
                        {
                            hasFillCtrl = true;
                        }
                        if (nc.VolatileSize)
                        {
                            hasVolatileSizeCtrl = true;
                        }
                        if (nc.Visibility != default(eObjectVisibility) && nc.Visibility != eObjectVisibility.Always)
                        {
                            hasExclusiveVisibility = true;
                        }
                        if (nc is NodeColumnBackground || nc is NodeMarker)
                        {
                            hasExtendedColControls = true;
                        }
                    }
                }
            }
            SetHasNodeControls(hasNodeControls);
            SetHasAutoSizeControl(hasAutoSizeCtrl);
            SetHasWrap(hasWrap);
            SetUsesDynamicColumnSpan(useDynColSpan);
            SetUsesExpandControl(useExpandControl);
            SetHasFillControl(hasFillCtrl);
            SetHasVolatileSizeControl(hasVolatileSizeCtrl);
            SetHasExclusiveVisibility(hasExclusiveVisibility);
            SetHasExtendedColumnControls(hasExtendedColControls);
        }

        /// <summary>
        /// Sizes a node control column to its required size, according to an changed content, configuration or data state.
        /// </summary>
        /// <param name="control">The node control that was affected by any change.</param>
        private void AutoSizeColumnFor(NodeControl control)
        {
            // The method does nothing when dragOffset is not positive, when the control has no
            // column (-1), or when the auto-size column is missing or hidden.
            if (dragOffset <= 0 || control.ColumnId == -1)
            {
                return;
            }
            TreeColumn group = GetAutoSizeColumnOf(control);
            if (group == null || !group.Visible)
            {
                return;
            }
            AutoSizeColumn(group);
        }
        #endregion

        /// <summary>
        /// Gets the indent flag of the specified node, which depends on whether or not the node is directly attached to the root node.
        /// </summary>
        /// <param name="node">The node for which the state is returned.</param>
        private bool GetNodeIndentFlag(Node node)
        {
            // Nodes directly under Root read state bit 0x200000000; deeper nodes read bit 0x2000.
            if (node.RealParent != Root)
            {
                return stateFlags[0x2000UL];
            }
            return stateFlags[0x200000000UL];
        }

        /// <summary>
        /// Gets the minimum indent of a particular node level, regardless its current visual state.
        /// </summary>
        private int CalculateNodeIndent(int level, bool hasPreservedPlaceholder)
        {
            // Each level adds NodeIndent + 5. Example: RootIndent 4, NodeIndent 16, level 2 gives
            // 4 + 2 * 21 = 46. That drops to 30 when bit 0x200000000 is clear, and gains 16 when a
            // placeholder is preserved.
            int indent = RootIndent + (level * (NodeIndent + 5));

            if (level == 0)
            {
                // At level 0 the placeholder adds NodeIndent only when bit 0x200000000 is set.
                if (hasPreservedPlaceholder && stateFlags[0x200000000UL])
                {
                    indent += NodeIndent;
                }
                return indent;
            }

            if (!stateFlags[0x200000000UL])
            {
                indent -= NodeIndent;
            }
            if (hasPreservedPlaceholder)
            {
                indent += NodeIndent;
            }
            return indent;
        }

        /// <summary>
        /// Returns the bounds of a single node control of the specified node.
        /// </summary>
        /// <param name="node">The node which contains the required node control.</param>
        /// <param name="targetControl">The node control from which the bounds are returned.</param>
        /// <param name="bodyOnly">When true, the content bounds with the width of the control size are returned. Otherwise the body bounds are returned.</param>
        /// <returns>The bounds of the node control, resp. an empty rect if node is not expanded or the control is not found.</returns>
        internal Rectangle GetControlBounds(Node node, NodeControl targetControl, bool bodyOnly)
        {
            // A node that is not fully expanded has no control bounds, so Rectangle.Empty is
            // returned.
            if (!node.IsFullyExpanded)
            {
                return Rectangle.Empty;
            }

            foreach (NodeControlData data in Selector(node, ControlPartFilter.TheoreticalBounds))
            {
                if (data.Control != targetControl)
                {
                    continue;
                }
                if (bodyOnly)
                {
                    Rectangle cBounds = data.ContentBounds;
                    // In body-only mode the content origin is kept but the width is replaced by
                    // the control's own size.
                    cBounds.Width = data.ControlSize.Width;
                    return cBounds;
                }
                return data.BodyBounds;
            }
            return Rectangle.Empty;
        }
    }
}
