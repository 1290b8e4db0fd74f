/*
 * Computes where a tree view's node controls, summary items and extra bottom areas go, and returns
 * each result as a lazily evaluated sequence. GetNodeLayout picks one of four layout paths, based
 * on whether any column exists and on cip(). Every path ends in GetControlLayout, which measures
 * controls one by one and moves a running cell rectangle to the right. The column paths pass each
 * cell through GetSpannedLayout, so a control whose span is not 1 can widen across later visible
 * columns. The wrapped paths split the control list at controls whose Wrap is set, and each new
 * line moves down by the tallest item laid out. Every method is an iterator, so nothing runs and
 * arw.Bounds is not updated until a caller enumerates.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Column;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Summary;
using QuataVik.Utils;

#endregion

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// A FlexibleTreeView is a control that displays a set of nodes (Node)
    /// each containing one or more hierarchical subsets of themselves. 
    /// <para>
    /// The customizable design allows to define any number of columns with each having one or more cell 
    /// specifying the way the data must display and being able to respond to user interaction.
    /// </para>
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [DefaultProperty("NodeControls"),
    PropertyTab("QuataVik.FlexibleTreeView.Design.TreeviewPropGridEventsTab, QuataVik.FlexibleTreeView.Design, Version=3.4.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", PropertyTabScope.Component),
    Serializable, Designer("QuataVik.FlexibleTreeView.Design.TreeviewDesigner, QuataVik.FlexibleTreeView.Design, Version=3.4.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811"),
    LicenseProvider(typeof(j))]
    [DesignerCategory("Component"), ToolboxItem(true), ToolboxBitmap(typeof(FlexibleTreeView), "toolboxicon.png")]
    public partial class FlexibleTreeView: System.Windows.Forms.Control, IMessageFilter
    {
        #region Node controls

        /// <summary>
        /// Yields the node controls that satisfy the specified options, optionally restricted to one column.
        /// </summary>
        /// <param name="options">Filtering options.</param>
        /// <param name="columnId">The column identifier, -1 for all columns.</param>
        private IEnumerable<NodeControl> GetFilteredNodeControls(du options, int columnId)
        {
            // The early exits come first, so an empty control list yields nothing without any
            // further checks.
            int count = this.NodeControls.Count;
            if (count <= 0)
            {
                yield break;
            }
            // When Visible is requested and cic() returns false, no control is yielded at all,
            // whatever each control's own Visible value is.
            bool bVisible = (options & du.Visible) != 0;
            if (bVisible && !this.cic())
            {
                yield break;
            }
            // With the Columns option and a specific id, a column that exists but is hidden ends
            // the sequence. An id that Find does not resolve gives null, and the per-control
            // checks below still run.
            bool bSortable = (options & du.Sortable) != 0;
            bool bColumns = (options & du.Columns) != 0;
            TreeColumn tcToCheck;
            if (bColumns && columnId != -1)
            {
                tcToCheck = this.Columns.Find(columnId);
                if (tcToCheck != null && !tcToCheck.Visible)
                {
                    // Column is hidden
                    yield break;
                }
            }

            // Iterate all NodeControls in object, check whether there is one which satisfies wanted rules
            for (int i = 0; i < count; i++)
            {
                NodeControl ncCurrent = this.NodeControls[i];
                // A column id of -1 lets every control pass this filter; otherwise only controls
                // bound to that column id go on.
                if (columnId != -1 && ncCurrent.ColumnId != columnId)
                {
                    continue;
                }
                // This hidden-column check runs whatever the options are, but only for a control
                // bound to a column while the tree has columns. A control with ColumnId -1 is
                // never skipped here, and a null from blw() counts as visible.
                if (ncCurrent.ColumnId != -1 && this.Columns.Count > 0)
                {
                    tcToCheck = ncCurrent.blw();
                    if (tcToCheck != null && !tcToCheck.Visible)
                    {
                        // Column is hidden
                        continue;
                    }
                }
                // && binds tighter than ||, so the test reads as (Visible required and control
                // hidden) or (Sortable required and control not sortable). Example: with
                // Visible|Sortable, a visible but unsortable control is skipped.
                if (bVisible && !ncCurrent.Visible || bSortable && !ncCurrent.Sortable)
                {
                    continue;
                }
                yield return ncCurrent;
            }
        }

        /// <summary>
        /// Yields the node shown on each of the enumerated rows.
        /// </summary>
        private IEnumerable<Node> GetNodesInRows()
        {
            // The using block disposes the row enumerator both when the rows run out and when the
            // caller stops early, because disposing an iterator runs its pending finally blocks.
            using (IEnumerator<int> enumRows = this.amd.cec())
            {
                while (enumRows.MoveNext())
                {
                    // Each row index is mapped to a node through GetNodeByRow, and the result is
                    // yielded as returned, with no filtering.
                    yield return this.GetNodeByRow(enumRows.Current);
                }
            }
        }

        #endregion

        #region Summary areas

        /// <summary>
        /// Yields the summary item areas of the node, column by column.
        /// </summary>
        /// <param name="node">The node owning the summary.</param>
        /// <param name="column">The only column to enumerate, null for all visible columns.</param>
        /// <param name="area">The area to lay out.</param>
        private IEnumerable<em> GetColumnSummaryAreas(Node node, TreeColumn column, em area)
        {
            // A null node yields nothing rather than throwing.
            if (node == null)
            {
                yield break;
            }
            // Without columns, the whole area is laid out once and a null column is passed on.
            if (this.Columns.Count == 0)
            {
                foreach (em en in this.GetSummaryAreas(node, null, area))
                {
                    yield return en;
                }
                yield break;
            }
            // rc0 keeps the incoming area.yt, because area.yt is overwritten for each column
            // below.
            Rectangle rc0 = area.yt;
            Rectangle rcArea = default(Rectangle);
            foreach (TreeColumn trc in this.Columns.VisibleColumns)
            {
                // When a column is given, only that column is laid out. A column that is not among
                // VisibleColumns therefore gives an empty sequence.
                if (column != null && column != trc)
                {
                    continue;
                }
                // The slice starts at the column's StartPos, is Size - 1 pixels wide and takes
                // rc0's full height, then is clipped to rc0. Example: StartPos 100, Size 80 and
                // rc0 at X 0 with width 150 give X 100 and width 50.
                ObjectBounds cd = trc.cfn();
                rcArea.X = cd.StartPos;
                rcArea.Y = rc0.Y;
                rcArea.Width = cd.Size - 1;
                rcArea.Height = rc0.Height;
                rcArea.Intersect(rc0);
                // A column lying wholly outside rc0 intersects to an empty rectangle and is
                // skipped.
                if (rcArea.Width <= 0 || rcArea.Height <= 0)
                {
                    continue;
                }
                // area.yt is narrowed to the column slice before the items are laid out. yu is
                // saved here and put back after that column's items have been yielded.
                area.yt = rcArea;
                Rectangle pla = area.yu;
                foreach (em en in this.GetSummaryAreas(node, trc, area))
                {
                    yield return en;
                }
                area.yu = pla;
            }
        }

        /// <summary>
        /// Yields the areas of the summary items of the node inside the specified area.
        /// </summary>
        /// <param name="node">The node owning the summary.</param>
        /// <param name="column">The column.</param>
        /// <param name="area">The area to lay out.</param>
        private IEnumerable<em> GetSummaryAreas(Node node, TreeColumn column, em area)
        {
            // The single resItem value has its fields overwritten for each yielded item.
            em resItem = default(em);
            // aqp gives the node's summary items for this column as rows; each row is placed on
            // one line, and the lines are stacked downward.
            Collection<List<ISummaryItem>> rows = this.aqp(node, column);
            if (rows.Count == 0)
            {
                yield break;
            }
            Rectangle rclBounds = area.yt;
            Rectangle rclClip = area.yu;
            // The bounds shrink by one pixel on every side, so no item touches the area's edge.
            rclBounds.Inflate(-1, -1);
            // Each line is chp() plus six pixels tall. Only X and Width change from item to item,
            // and Y changes once per row.
            Rectangle rclItem = new Rectangle(0, rclBounds.Y, 0, this.chp() + 3 + 3);
            foreach (List<ISummaryItem> row in rows)
            {
                if (row.Count > 0)
                {
                    bool bLeftToRight;
                    int iIndex, iLast, iStep;
                    // A row runs left to right when its first item is left-aligned or its last
                    // item stretches, so a stretching last item takes the space the others leave.
                    // Otherwise items are placed from the right edge inward, last item first.
                    if (row[0].Alignment == eHorizontalSideAlignment.Left || row[row.Count - 1].Stretch)
                    {
                        bLeftToRight = true;
                        iIndex = 0;
                        iLast = row.Count - 1;
                        iStep = 1;
                    }
                    else
                    {
                        bLeftToRight = false;
                        iIndex = row.Count - 1;
                        iLast = 0;
                        iStep = -1;
                    }
                    // iPos -1 means no item of this row has been placed yet, so the first item
                    // starts at the row's edge.
                    int iPos = -1;
                    while (bLeftToRight ? iIndex <= iLast : iIndex >= iLast)
                    {
                        ISummaryItem item = row[iIndex];
                        iIndex += iStep;
                        // Left to right, a fixed item takes its Width and the next one starts one
                        // pixel after it. A stretching item runs to the right edge without moving
                        // iPos. Example: bounds X 10 and widths 30 and 20 put the items at X 10
                        // and X 41.
                        if (bLeftToRight)
                        {
                            if (iPos == -1)
                            {
                                iPos = rclBounds.X;
                            }
                            rclItem.X = iPos;
                            if (item.Stretch)
                            {
                                rclItem.Width = rclBounds.Right - iPos;
                            }
                            else
                            {
                                rclItem.Width = item.Width;
                                iPos += item.Width + 1;
                            }
                        }
                        else
                        {
                            // Right to left, a fixed item ends at iPos and the next one ends one
                            // pixel before it. A stretching item fills from the left edge up to
                            // iPos. Example: Right 110 and widths 30 and 20, last item first, give
                            // X 90 width 20, then X 59 width 30.
                            if (iPos == -1)
                            {
                                iPos = rclBounds.Right;
                            }
                            if (item.Stretch)
                            {
                                rclItem.X = rclBounds.X;
                                rclItem.Width = iPos - rclItem.X;
                            }
                            else
                            {
                                rclItem.X = iPos - item.Width;
                                rclItem.Width = item.Width;
                                iPos = rclItem.X - 1;
                            }
                        }
                        // An item wholly outside the bounds ends the row, and the row's remaining
                        // items are not placed. An item inside the bounds but outside the clip is
                        // only skipped.
                        Rectangle rclPart = Rectangle.Intersect(rclItem, rclBounds);
                        if (rclPart.Width == 0 || rclPart.Height == 0)
                        {
                            break;
                        }
                        // yt receives the item's part within the bounds before the clip is
                        // applied; yu receives the part that is also within the clip.
                        resItem.yt = rclPart;
                        rclPart.Intersect(rclClip);
                        if (rclPart.Width == 0 || rclPart.Height == 0)
                        {
                            continue;
                        }
                        resItem.ys = item;
                        resItem.yu = rclPart;
                        yield return resItem;
                    }
                }
                // The next row starts one pixel below the current one. This also runs for an empty
                // row, which still takes vertical space.
                rclItem.Y += rclItem.Height + 1;
            }
        }

        /// <summary>
        /// Yields the extra areas drawn below the nodes of the specified node.
        /// </summary>
        /// <param name="node">The node owning the extra areas.</param>
        private IEnumerable<ej> GetExtraBottomAreas(Node node)
        {
            // A node whose ExtraBottomAreas is null or empty yields nothing.
            ej atOrarArea = default(ej);
            if (node.ExtraBottomAreas == null || node.ExtraBottomAreas.Count == 0)
            {
                yield break;
            }
            // rclBelow is apw moved right by chn() with its width kept, so its right edge is apw.X
            // + chn() + apw.Width.
            Rectangle rclBelow = this.apw;
            rclBelow.X += this.chn();
            int y0 = node.EndPos;
            int index = 0;
            int limitUpper = node.ExtraBottomAreas.Count - 1;
            // The areas are stacked downward from the node's EndPos, each as tall as the value of
            // its pair.
            foreach (KeyValuePair<Node, int> kvp in node.ExtraBottomAreas)
            {
                Node ndChild;
                // For an expanded key with children, the left edge comes from the key's first
                // child; otherwise it comes from the key itself.
                if (kvp.Key.Expanded && kvp.Key.HasChildren)
                {
                    ndChild = kvp.Key.Nodes[0];
                }
                else
                {
                    ndChild = kvp.Key;
                }
                int iLeft = this.aqp(ndChild, dy.Vertical).X;
                // The width makes each area end exactly at rclBelow's right edge: iLeft + width =
                // rclBelow.Width + apw.X + chn() = rclBelow.Right.
                Rectangle ri = new Rectangle(iLeft, y0, rclBelow.Width - iLeft + this.apw.X + this.chn(), kvp.Value);
                // Every area except the last is two pixels shorter, and the next area starts at y0
                // + value - 1, so neighbours overlap by one pixel. Example: EndPos 100 with
                // heights 20 and 30 gives Y 100 height 18, then Y 119 height 30.
                if (index++ < limitUpper)
                {
                    ri.Height -= 2;
                }
                Rectangle intersection = Rectangle.Intersect(ri, rclBelow);
                y0 += kvp.Value - 1;
                // y0 has already advanced, so a skipped area still keeps its place in the stack.
                if (intersection.Width <= 0 || intersection.Height <= 0)
                {
                    continue;
                }
                // yh receives the key node, yi the full rectangle and yj its visible part.
                atOrarArea.yh = kvp.Key;
                atOrarArea.yi = ri;
                atOrarArea.yj = intersection;
                yield return atOrarArea;
            }
        }

        #endregion

        #region Classes

        internal sealed partial class ft: IDisposable
        {
            #region Nodes layout

            /// <summary>
            /// Yields all the needed NodeControlData objects to draw the specified node.
            /// </summary>
            /// <param name="node">The node.</param>
            /// <param name="options">Layout options.</param>
            internal IEnumerable<NodeControlData> GetNodeLayout(Node node, ee options)
            {
                // arw.ajr runs with the node and its row before anything is measured, so the
                // arw.Bounds settings and measuring in GetControlLayout come after it.
                int iRow = node.Row;
                arw.ajr(node, iRow);
                Rectangle rclDisplay = arv.NodeDisplayRectangle;
                // The display rectangle is widened by chn() before it bounds the row.
                rclDisplay.Width += arv.chn();
                bool bParentPath = (options & ee.IsParentPathNode) != 0;
                Rectangle rclRow;
                // A parent-path node gets a row at Y 0 with a very large height, so the height
                // checks in the wrapped layouts do not run out for it. Other nodes take their row
                // bounds from arv.aly.xt.
                if (!bParentPath)
                {
                    ObjectBounds obRow = arv.aly.xt(node, iRow);
                    rclRow = obRow.ToRectangle(true);
                }
                else
                {
                    rclRow = new Rectangle(0, 0, 0, 9999999);
                }
                // The row's Y is offset by the display rectangle's Y.
                rclRow.Y += rclDisplay.Y;
                int iLeft = rclDisplay.X;
                // When NodeControls.bmb() returns null, the node is indented here by aqp(level,
                // false), and the FlexibleTreeView.aoa control may be yielded first.
                if (arv.NodeControls.bmb() == null)
                {
                    int iLevel = node.Level;
                    iLeft += arv.aqp(iLevel, false);
                    bool bDirectDraw = arv.cig(node);
                    if (bDirectDraw && arx(node, FlexibleTreeView.aoa))
                    {
                        // The area for aoa runs from the indent to the display's right edge, or
                        // across the first visible column's width when there is one. Math.Max
                        // keeps both widths from going negative.
                        Rectangle rclButtonArea = new Rectangle(iLeft, rclRow.Y, Math.Max(rclDisplay.Right - iLeft, 0), rclRow.Height);
                        TreeColumn tcFirst = arv.Columns.FirstVisible;
                        if (tcFirst != null)
                        {
                            rclButtonArea.Width = Math.Max(tcFirst.Width - iLeft, 0);
                        }
                        Size sclButton;
                        Rectangle rclButton;
                        arx(node, rclButtonArea, out sclButton, out rclButton);
                        // In a parent path, the aoa item is moved to the row's Y.
                        if (bParentPath)
                        {
                            rclButton.Y = rclRow.Y;
                        }
                        yield return new NodeControlData(FlexibleTreeView.aoa, sclButton, rclButton);
                    }
                    // NodeIndent is added when cig(node) is true or the level is above zero, so a
                    // level-zero node without direct drawing starts at the level indent.
                    if (bDirectDraw || iLevel > 0)
                    {
                        iLeft += arv.NodeIndent;
                    }
                }
                // Nothing more is laid out when cic() is false, or when columns exist but none is
                // visible.
                if (!arv.cic() || arv.Columns.Count != 0 && arv.Columns.VisibleColumnsCount == 0)
                {
                    yield break;
                }
                rclRow.X = iLeft;
                IEnumerable<NodeControlData> layout;
                // cip() chooses between the plain and the wrapped layouts, and the column count
                // alone chooses between the row layout and the column layout.
                if (!arv.cip())
                {
                    if (arv.Columns.Count == 0)
                    {
                        layout = GetRowLayout(node, rclRow, rclDisplay, options);
                    }
                    else
                    {
                        layout = GetColumnsLayout(node, rclRow, rclDisplay, options);
                    }
                }
                else if (arv.Columns.Count == 0)
                {
                    layout = GetWrappedRowLayout(node, rclRow, rclDisplay, options);
                }
                else
                {
                    layout = GetWrappedColumnsLayout(node, rclRow, options);
                }
                // The chosen sequence is forwarded item by item, so it stays lazy.
                foreach (NodeControlData drfData in layout)
                {
                    yield return drfData;
                }
            }

            #region ControlMeasureIterator
            /// <summary>
            /// Yields all the needed NodeData objects to draw the specified row without columns.
            /// </summary>
            /// <param name="node"></param>
            /// <param name="rclCellBounds"></param>
            /// <param name="rclDisplay"></param>
            /// <param name="options"></param>
            internal IEnumerable<NodeControlData> GetRowLayout(Node node, Rectangle rclCellBounds, Rectangle rclDisplay, ee options)
            {
                // Without columns, the cell runs from the node's left edge to the display's right
                // edge, never below zero width.
                rclCellBounds.Width = Math.Max(rclDisplay.Right - rclCellBounds.X, 0);
                // aqp with -1 gives the node's controls for all columns; an empty list yields
                // nothing.
                List<NodeControl> ncbl = arv.aqp(node, -1);
                if (ncbl.Count == 0)
                {
                    yield break;
                }
                foreach (NodeControlData drfData in GetControlLayout(node, ncbl, rclCellBounds, options))
                {
                    yield return drfData;
                }
            }
            #endregion

            #region WrappedControlIterator
            /// <summary>
            /// Yields all the needed NodeData objects to draw the specified row without columns, wrapping controls onto new lines.
            /// </summary>
            internal IEnumerable<NodeControlData> GetWrappedRowLayout(Node node, Rectangle rclCellBounds, Rectangle rclDisplay, ee options)
            {
                // bInPlusMinus records that a NodePlusMinus has been passed. bIndentPending then
                // moves the next line's start to the level indent plus NodeIndent, once.
                bool bInPlusMinus = false;
                bool bIndentPending = false;
                rclCellBounds.Width = Math.Max(rclDisplay.Right - rclCellBounds.X, 0);
                List<NodeControl> ncbc = arv.aqp(node, -1);
                if (ncbc.Count == 0)
                {
                    yield break;
                }
                bool bParentPath = (options & ee.IsParentPathNode) != 0;
                List<NodeControl> lstLine = new List<NodeControl>(ncbc.Count);
                int iLineHeight = 0;
                int iLevel = node.Level;
                // Each control whose Wrap is set ends the current line: the controls before it are
                // laid out, removed from ncbc, and the scan restarts. Example: A, B (Wrap), C lays
                // out A, then B and C together one line lower.
                for (int iCpt = 0; iCpt < ncbc.Count; iCpt++)
                {
                    NodeControl ncThis = ncbc[iCpt];
                    if (!bInPlusMinus && ncThis is NodePlusMinus)
                    {
                        bInPlusMinus = true;
                        bIndentPending = true;
                    }
                    if (!ncThis.Wrap)
                    {
                        continue;
                    }
                    // From the first wrap on, LastDecoration is set for every later layout call,
                    // including the first line's.
                    options |= ee.LastDecoration;
                    // The cell moves down by the previous line's tallest item and loses that much
                    // height. A parent-path node keeps going even with no height left.
                    rclCellBounds.Y += iLineHeight;
                    rclCellBounds.Height -= iLineHeight;
                    if (rclCellBounds.Height <= 0 && !bParentPath)
                    {
                        yield break;
                    }
                    iLineHeight = 0;
                    // A wrap on the very first control makes no empty line; it only resets the
                    // line state.
                    if (iCpt > 0)
                    {
                        lstLine.Clear();
                        for (int x = 0; x < iCpt; x++)
                        {
                            lstLine.Add(ncbc[x]);
                        }
                        foreach (NodeControlData drfData in GetControlLayout(node, lstLine, rclCellBounds, options))
                        {
                            // The line height is the largest bme() among the items yielded for the
                            // line.
                            if (drfData.bme() > iLineHeight)
                            {
                                iLineHeight = drfData.bme();
                            }
                            yield return drfData;
                        }
                        // Removing the laid-out controls shifts the wrapping control to index 0.
                        ncbc.RemoveRange(0, iCpt);
                    }
                    if (bIndentPending)
                    {
                        bIndentPending = false;
                        rclCellBounds.X = arv.aqp(iLevel, false) + arv.NodeIndent;
                    }
                    // The loop's increment turns this 0 into 1, so the wrapping control now at
                    // index 0 is not tested again and it begins the next line.
                    iCpt = 0;
                }
                // Whatever remains is laid out as the final line below the previous one. With no
                // wrap at all, this is the whole list at the original Y.
                if (ncbc.Count == 0)
                {
                    yield break;
                }
                rclCellBounds.Y += iLineHeight;
                rclCellBounds.Height -= iLineHeight;
                foreach (NodeControlData drfData in GetControlLayout(node, ncbc, rclCellBounds, options))
                {
                    yield return drfData;
                }
            }
            #endregion

            #region ControlIterator
            /// <summary>
            /// Yields all the needed NodeData objects to draw the specified row column by column.
            /// </summary>
            /// <param name="node"></param>
            /// <param name="rclCellBounds"></param>
            /// <param name="rclDisplay"></param>
            /// <param name="options"></param>
            internal IEnumerable<NodeControlData> GetColumnsLayout(Node node, Rectangle rclCellBounds, Rectangle rclDisplay, ee options)
            {
                // iMaxColumnLeft is the current cell's left edge and starts at the node's indented
                // X, so the first column's cell is narrowed by the indent. iCumulativeColumnsWidth
                // is the running right edge.
                int iMaxColumnLeft = rclCellBounds.X;
                int iCumulativeColumnsWidth = 0;
                List<TreeColumn> ctc = new List<TreeColumn>(arv.Columns.VisibleColumns);
                for (int iCpt1 = 0; iCpt1 < ctc.Count; iCpt1++)
                {
                    // A column starting at or past the display's right edge ends the sequence,
                    // since no later column starts further left.
                    if (iMaxColumnLeft >= rclDisplay.Right)
                    {
                        yield break;
                    }
                    TreeColumn tcCurrent = ctc[iCpt1];
                    iCumulativeColumnsWidth += tcCurrent.Width;
                    // Columns whose right edge lies before rclDisplay.X are skipped. Example:
                    // widths 100 and 150, indent 20 and rclDisplay.X 0 give a first cell at X 20
                    // width 80 and a second at X 100 width 150.
                    if (iCumulativeColumnsWidth >= rclDisplay.X)
                    {
                        List<NodeControl> ncbc = arv.aqp(node, tcCurrent.Id);
                        if (ncbc.Count > 0)
                        {
                            rclCellBounds.X = iMaxColumnLeft;
                            rclCellBounds.Width = Math.Max(iCumulativeColumnsWidth - iMaxColumnLeft, 0);
                            // The full visible column list and this column's index are passed
                            // along, so spanning controls can take width from the columns to the
                            // right.
                            foreach (NodeControlData drfData in GetSpannedLayout(node, ncbc, rclCellBounds, options, ctc, iCpt1))
                            {
                                yield return drfData;
                            }
                        }
                    }
                    // The next cell starts where this column ends, whether or not this column was
                    // laid out.
                    iMaxColumnLeft = iCumulativeColumnsWidth;
                }
            }
            #endregion

            #region ColumnLayoutIterator
            /// <summary>
            /// Yields all the needed NodeData objects to draw the specified row column by column, wrapping controls onto new lines.
            /// </summary>
            /// <param name="node"></param>
            /// <param name="rclCellBounds"></param>
            /// <param name="options"></param>
            internal IEnumerable<NodeControlData> GetWrappedColumnsLayout(Node node, Rectangle rclCellBounds, ee options)
            {
                // ColumnsDecorations is forced on, which relaxes the zero-width checks in
                // GetSpannedLayout and GetControlLayout.
                options |= ee.ColumnsDecorations;
                List<TreeColumn> ctcList = new List<TreeColumn>(arv.Columns.VisibleColumns);
                // arx builds one entry per visible column from the list and the node's X. Each
                // entry's awb list, avz start, awa reduction and awc and awd flags are read below.
                Dictionary<TreeColumn, ga> dictColumnData = arx(ctcList, rclCellBounds.X);
                bool bContinue = true;
                int iMaxAllColumnsHeight = 0;
                List<NodeControl> listControlsTemp = new List<NodeControl>();
                int iPass = 0;
                int iLevel = node.Level;
                // Each pass lays out one line per column, made of the controls up to the next
                // wrap. The next pass moves down by the tallest item of the pass before. The loop
                // ends after a pass in which every column's list is empty.
                while (bContinue)
                {
                    rclCellBounds.Y += iMaxAllColumnsHeight;
                    rclCellBounds.Height -= iMaxAllColumnsHeight;
                    // Running out of height stops the layout only when neither Columns nor
                    // IsParentPathNode is set.
                    if (rclCellBounds.Height <= 0 && (options & ee.Columns) == 0 && (options & ee.IsParentPathNode) == 0)
                    {
                        yield break;
                    }
                    bContinue = false;
                    iMaxAllColumnsHeight = 0;

                    // Enumerate at least one or more time for each column of the Node
                    foreach (KeyValuePair<TreeColumn, ga> kvp in dictColumnData)
                    {
                        ga tcCurrent = kvp.Value;
                        // A null awb is filled from aqp for this column, and the list is then
                        // shortened in place as lines are taken from it.
                        if (tcCurrent.awb == null)
                        {
                            tcCurrent.awb = arv.aqp(node, kvp.Key.Id);
                        }
                        List<NodeControl> listControls = tcCurrent.awb;
                        if (listControls.Count == 0)
                        {
                            continue;
                        }
                        bContinue = true;

                        // X is chosen before the scan below can set awd, so a NodePlusMinus found
                        // in a line indents only the lines after it.
                        rclCellBounds.X = tcCurrent.avz;
                        if (tcCurrent.awd)
                        {
                            rclCellBounds.X += arv.aqp(iLevel, false) + arv.NodeIndent;
                        }
                        rclCellBounds.Width = Math.Max(kvp.Key.Width - tcCurrent.awa, 0);
                        int iWrapIndex = -1;
                        // From the second pass on, index 0 holds the control that wrapped the
                        // previous line, so the search for the next wrap starts at index 1.
                        for (int x = (iPass != 0 ? 1 : 0); x < listControls.Count; x++)
                        {
                            if (!tcCurrent.awd && listControls[x] is NodePlusMinus)
                            {
                                tcCurrent.awd = true;
                            }
                            if (listControls[x].Wrap)
                            {
                                iWrapIndex = x;
                                break;
                            }
                        }
                        // awc is set only while it has no value, so it records whether a wrap was
                        // found on that first scan. It then decides LastDecoration for the
                        // column's lines.
                        if (!tcCurrent.awc.HasValue)
                        {
                            tcCurrent.awc = iWrapIndex != -1;
                        }

                        // Remove and insert back controls affected by column wrapping
                        listControlsTemp.Clear();
                        // With no further wrap, all remaining controls form the line. Otherwise
                        // the controls before iWrapIndex form the line, and the wrapping control
                        // stays first in the list for the next pass.
                        if (iWrapIndex == -1) // Add all
                        {
                            listControlsTemp.AddRange(listControls);
                            listControls.Clear();
                        }
                        else
                        {
                            listControlsTemp.AddRange(listControls);
                            listControlsTemp.RemoveRange(iWrapIndex, listControlsTemp.Count - iWrapIndex);
                            listControls.RemoveRange(0, iWrapIndex);
                        }
                        // LastDecoration is cleared before each column so that one column's
                        // setting does not carry over to the next.
                        options &= ~ee.LastDecoration;
                        if (tcCurrent.awc == true)
                        {
                            options |= ee.LastDecoration;
                        }
                        int iColumnIndex = ctcList.IndexOf(kvp.Key);
                        foreach (NodeControlData drfData in GetSpannedLayout(node, listControlsTemp, rclCellBounds, options, ctcList, iColumnIndex))
                        {
                            // The tallest item yielded across all columns in this pass sets how
                            // far the next pass moves down.
                            if (drfData.bme() > iMaxAllColumnsHeight)
                            {
                                iMaxAllColumnsHeight = drfData.bme();
                            }
                            yield return drfData;
                        }
                    }
                    iPass++;
                }
            }
            #endregion

            #region ControlSpanIterator
            /// <summary>
            /// Yields all the needed NodeControlData objects to draw the controls of a cell, letting controls span over the following columns.
            /// </summary>
            /// <param name="nde"></param>
            /// <param name="ncbc"></param>
            /// <param name="rclCellBounds"></param>
            /// <param name="options"></param>
            /// <param name="ctcList">The list of visible columns.</param>
            /// <param name="iColumnIndex">The index of the cell column in the visible columns.</param>
            internal IEnumerable<NodeControlData> GetSpannedLayout(Node nde, List<NodeControl> ncbc, Rectangle rclCellBounds, ee options, List<TreeColumn> ctcList, int iColumnIndex)
            {
                int iWrapIndex = -1;
                // ColumnsDecorations lets zero-width cells still be laid out.
                bool expColBothOrNone = (options & ee.ColumnsDecorations) != 0;
                // Spanning is considered only when ciz() is true. The first control whose span is
                // not 1 marks where spanning starts.
                if (arv.ciz())
                {
                    // When the flag tested through arv.ali.pn is set, a control's span comes per
                    // node from ciu; otherwise it comes from its ColumnSpan.
                    bool bDynamicSpan = arv.ali.pn(1099511627776ul);
                    for (int iCpt = 0; iCpt < ncbc.Count; iCpt++)
                    {
                        int iColumnSpan = bDynamicSpan ? arv.ciu(nde, ncbc[iCpt]) : ncbc[iCpt].ColumnSpan;
                        if (iColumnSpan != 1)
                        {
                            iWrapIndex = iCpt;
                            break;
                        }
                    }
                }

                // With no spanning control, all controls are laid out in the cell as one group.
                // This is skipped for a cell with zero height, or with zero width when
                // ColumnsDecorations is not set.
                if (iWrapIndex == -1)
                {
                    // No spanning control
                    if (rclCellBounds.Width == 0 && !expColBothOrNone || rclCellBounds.Height == 0)
                    {
                        yield break;
                    }
                    foreach (NodeControlData drfData in GetControlLayout(nde, ncbc, rclCellBounds, options))
                    {
                        yield return drfData;
                    }
                    yield break;
                }
                // The controls before the spanning one are laid out in the cell first. After each
                // item, the segment's left edge moves to BodyBounds.X minus the left padding plus
                // bmd, and the width shrinks by the same amount. Example: X 100 width 80, body X
                // 104, padding 4 and bmd 30 give X 130 width 50.
                List<NodeControl> lstInter = new List<NodeControl>(ncbc);
                Rectangle rclSegmentIntersection = rclCellBounds;
                // This step is skipped when the spanning control comes first or the cell is empty,
                // and the segment then equals the cell.
                if (iWrapIndex > 0 && rclCellBounds.Width != 0 && rclCellBounds.Height != 0)
                {
                    lstInter.RemoveRange(iWrapIndex, lstInter.Count - iWrapIndex);
                    foreach (NodeControlData drfData in GetControlLayout(nde, lstInter, rclCellBounds, options))
                    {
                        yield return drfData;
                        int iPreviousX = rclSegmentIntersection.X;
                        rclSegmentIntersection.X = drfData.BodyBounds.X - drfData.Control.Padding.Left + drfData.bmd;
                        rclSegmentIntersection.Width -= rclSegmentIntersection.X - iPreviousX;
                        // When the preceding controls use up the cell, the width is held at 0 and
                        // the rest of that group is not yielded; spanning still starts from there.
                        if (rclSegmentIntersection.Width <= 0)
                        {
                            rclSegmentIntersection.Width = 0;
                            break;
                        }
                    }
                }

                // The spanning control cannot start after the end of its own column
                TreeColumn tcCell = ctcList[iColumnIndex];
                // If the segment starts past the column's RealEndPos, it is pulled back to that
                // end.
                int iDelta = rclSegmentIntersection.X - tcCell.cfn().RealEndPos;
                if (iDelta > 0)
                {
                    rclSegmentIntersection.X -= iDelta;
                }
                Rectangle ir = arv.apw;
                // Controls from the first spanning one on are handled one at a time, each starting
                // where the previous one ended. The first control with span 1 ends the sequence,
                // so the controls after it are not laid out here.
                for (int iLimit = iWrapIndex; iLimit < ncbc.Count; iLimit++)
                {
                    // No control starts past apw.Right + chn() unless ColumnsDecorations is set.
                    if (rclSegmentIntersection.X > ir.Right + arv.chn() && !expColBothOrNone)
                    {
                        yield break;
                    }
                    NodeControl ncbc0 = ncbc[iLimit];
                    int iColumnSpan = arv.ali.pn(1099511627776ul) ? arv.ciu(nde, ncbc[iLimit]) : ncbc0.ColumnSpan;
                    if (iColumnSpan == 1)
                    {
                        yield break;
                    }
                    // Span -1 stretches the control to apw.Right + chn() and ends the sequence
                    // after it.
                    if (iColumnSpan == -1) // to the end
                    {
                        rclSegmentIntersection.Width = ir.Right + arv.chn() - rclSegmentIntersection.X;
                        if (rclSegmentIntersection.Width <= 0 && !expColBothOrNone)
                        {
                            yield break;
                        }
                        lstInter.Clear();
                        lstInter.Add(ncbc0);
                        foreach (NodeControlData drfData in GetControlLayout(nde, lstInter, rclSegmentIntersection, options))
                        {
                            yield return drfData;
                        }
                        yield break;
                    }
                    // A span of n adds the widths of the next n - 1 columns, stopping at the last
                    // column. Example: column index 2 with span 3 adds columns 3 and 4 and leaves
                    // iColumnIndex at 5.
                    int iColIndex = iColumnIndex + iColumnSpan;
                    iColumnIndex++;
                    while (iColumnIndex < iColIndex)
                    {
                        if (iColumnIndex >= ctcList.Count)
                        {
                            break;
                        }

                        // Add width of the spanned columns before drawing
                        rclSegmentIntersection.Width += ctcList[iColumnIndex].Width;
                        iColumnIndex++;
                    }
                    lstInter.Clear();
                    lstInter.Add(ncbc0);
                    foreach (NodeControlData drfData in GetControlLayout(nde, lstInter, rclSegmentIntersection, options))
                    {
                        yield return drfData;
                    }
                    // When the span reached past the last visible column, nothing follows.
                    if (iColumnIndex >= ctcList.Count)
                    {
                        yield break;
                    }

                    // Go to the next column
                    rclSegmentIntersection.X = rclSegmentIntersection.Right;
                    // The next control gets the first column that the previous control did not
                    // span, starting at this segment's right edge.
                    rclSegmentIntersection.Width = ctcList[iColumnIndex].Width;
                }
            }
            #endregion

            #region ControlLayoutIterator
            /// <summary>
            /// Yields all the needed NodeData objects to draw the specified controls inside the specified row intersection.
            /// </summary>
            /// <param name="node"></param>
            /// <param name="ncbc">The controls to lay out.</param>
            /// <param name="rclCellBounds"></param>
            /// <param name="options"></param>
            internal IEnumerable<NodeControlData> GetControlLayout(Node node, List<NodeControl> ncbc, Rectangle rclCellBounds, ee options)
            {
                Rectangle rclCellBoundsDelta = Rectangle.Empty;
                bool bDifferent = false;
                bool bNegativePadding = false;
                int iCount = ncbc.Count;
                if (iCount == 0)
                {
                    yield break;
                }
                // A parent-path node yields at most one item, built by arx from all the controls
                // and the cell; a null from arx yields nothing.
                if ((options & ee.IsParentPathNode) != 0)
                {
                    // Is a "parent" Path Node
                    NodeControlData drfPath = arx(node, ncbc, rclCellBounds);
                    if (drfPath == null)
                    {
                        yield break;
                    }
                    yield return drfPath;
                    yield break;
                }
                bool expColBothOrNone = (options & ee.ColumnsDecorations) != 0;
                bool bColumnsMode = (options & ee.Columns) != 0;
                // Outside Columns mode, a cell with no height, or with no width when
                // ColumnsDecorations is not set, yields nothing.
                if (!bColumnsMode && (rclCellBounds.Width <= 0 && !expColBothOrNone || rclCellBounds.Height <= 0))
                {
                    yield break;
                }
                bool bOptAvoid = (options & ee.OptimizationAvoid) != 0;
                bool bLastDecoration = (options & ee.LastDecoration) != 0;
                // iClippedCellWidth holds the cell's starting X rather than a width, and the
                // NodePlusMinus indent is measured from it.
                int iClippedCellWidth = rclCellBounds.X;
                int iOriginalWidth = rclCellBounds.Width;
                int iLevel = node.Level;
                int iCellHeight = rclCellBounds.Height;
                for (int iCpt = 0; iCpt < iCount; iCpt++)
                {
                    NodeControl ncThis = ncbc[iCpt];
                    bool bIsPlusMinus = ncThis is NodePlusMinus;
                    // A NodePlusMinus is placed at the cell start plus aqp(level, false), whatever
                    // controls came before it in the cell.
                    if (bIsPlusMinus)
                    {
                        // Collapse buttons
                        int iIndent = arv.aqp(iLevel, false);
                        rclCellBounds.X = iClippedCellWidth + iIndent;
                        rclCellBounds.Width = iOriginalWidth - iIndent;

                        // Should we draw here?
                        bool bDirectDraw = arv.cig(node);
                        // If it is not drawn here, an empty placeholder is yielded with bmd set to
                        // the indent step. The cell moves right by NodeIndent only when cig(node)
                        // is true or the level is above zero.
                        if (!bDirectDraw || !arx(node, ncThis))
                        {
                            int iIndentDelta = (bDirectDraw || iLevel > 0) ? arv.NodeIndent : 0;
                            NodeControlData drfButton = new NodeControlData(ncThis, Size.Empty, new Rectangle(rclCellBounds.Location, Size.Empty));
                            drfButton.bmd = iIndentDelta;
                            yield return drfButton;
                            if (iIndentDelta > 0)
                            {
                                rclCellBounds.X += iIndentDelta;
                                rclCellBounds.Width -= iIndentDelta;
                            }
                            continue;
                        }
                    }
                    Size scl0Size;
                    // Once a FillFreeSpace control has been seen, the empty-cell check also
                    // applies in Columns mode. An empty cell then yields a zero-width item, so
                    // each control still gets one item.
                    if (!bColumnsMode || bNegativePadding)
                    {
                        if (rclCellBounds.Width <= 0 && !expColBothOrNone || rclCellBounds.Height <= 0)
                        {
                            scl0Size = new Size(0, rclCellBounds.Height);
                            yield return new NodeControlData(ncThis, scl0Size, new Rectangle(rclCellBounds.Location, scl0Size));
                            continue;
                        }
                    }
                    // arw.Bounds is set to the current cell before ncThis.blw measures the
                    // control, so the measurement sees only the remaining space.
                    arw.Bounds = rclCellBounds;
                    scl0Size = ncThis.blw(node, arw);
                    int iOriginalZeroWidthDraw = scl0Size.Width;
                    // With LastDecoration, the cell height shrinks to this control's measured
                    // height and is restored after its item is yielded.
                    if (bLastDecoration)
                    {
                        rclCellBounds.Height = scl0Size.Height;
                    }
                    int iSpacingDelta;
                    // The cursor advances by the measured width, or by all remaining width for a
                    // FillFreeSpace control. For such a control, a zero measured width or height
                    // is replaced by the cell's.
                    if (!ncThis.FillFreeSpace)
                    {
                        iSpacingDelta = scl0Size.Width;
                    }
                    else
                    {
                        iSpacingDelta = rclCellBounds.Width;
                        if (scl0Size.Width == 0)
                        {
                            scl0Size.Width = iSpacingDelta;
                        }
                        if (scl0Size.Height == 0)
                        {
                            scl0Size.Height = rclCellBounds.Height;
                        }
                        // bNegativePadding stays true for every later control in this call.
                        bNegativePadding = true;
                    }
                    Rectangle rclCellBounds2;
                    // A measured size with a zero side is placed at the cell's top-left without
                    // alignment.
                    if (scl0Size.Width != 0 && scl0Size.Height != 0)
                    {
                        // With OptimizationAvoid, the rectangle uses the cell's X and Y with the
                        // spacing width and the cell height. Otherwise ncThis.blw(ref, ref)
                        // positions the measured size inside a cell of the spacing width.
                        if (bOptAvoid)
                        {
                            rclCellBounds2 = new Rectangle(rclCellBounds.X, rclCellBounds.Y, iSpacingDelta, rclCellBounds.Height);
                        }
                        else
                        {
                            rclCellBoundsDelta = rclCellBounds;
                            rclCellBoundsDelta.Width = iSpacingDelta;
                            rclCellBounds2 = new Rectangle(ncThis.blw(ref rclCellBoundsDelta, ref scl0Size), scl0Size);
                            bDifferent = true;
                        }
                    }
                    else
                    {
                        rclCellBounds2 = new Rectangle(rclCellBounds.Location, scl0Size);
                    }
                    // Outside Columns mode, the item is clipped to the cell. After an aligned
                    // placement, its width also stops at the cell's right edge minus the right
                    // padding, and never goes below 0.
                    if (!bColumnsMode)
                    {
                        rclCellBounds2.Intersect(rclCellBounds);
                        if (bDifferent)
                        {
                            Padding pad = ncThis.Padding;
                            if (pad.Right > 0)
                            {
                                rclCellBounds2.Width = Math.Min(rclCellBounds2.Width, rclCellBounds.Right - ncThis.Padding.Right - rclCellBounds2.X);
                                if (rclCellBounds2.Width < 0)
                                {
                                    rclCellBounds2.Width = 0;
                                }
                            }
                        }
                    }
                    NodeControlData drfData;
                    // The four-argument constructor also carries the aligned cell, and is used
                    // only for FillFreeSpace controls that were aligned.
                    if (!ncThis.FillFreeSpace || !bDifferent)
                    {
                        drfData = new NodeControlData(ncThis, scl0Size, rclCellBounds2);
                    }
                    else
                    {
                        drfData = new NodeControlData(ncThis, scl0Size, rclCellBoundsDelta, rclCellBounds2);
                    }
                    // bmd is NodeIndent for a NodePlusMinus, and for other controls the measured
                    // width before any FillFreeSpace replacement. GetSpannedLayout reads bmd to
                    // find where the next control starts.
                    if (bIsPlusMinus)
                    {
                        iSpacingDelta = arv.NodeIndent;
                        drfData.bmd = iSpacingDelta;
                    }
                    else
                    {
                        drfData.bmd = iOriginalZeroWidthDraw;
                    }
                    yield return drfData;
                    if (bLastDecoration)
                    {
                        rclCellBounds.Height = iCellHeight;
                    }
                    // Example: a cell at X 50 width 200 and a 40-wide control leave X 90 width 160
                    // for the next control; a FillFreeSpace control after that takes all 160.
                    rclCellBounds.X += iSpacingDelta;
                    rclCellBounds.Width -= iSpacingDelta;
                }
            }
            #endregion

            #endregion
        }

        #endregion
    }
}
