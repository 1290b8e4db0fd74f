/*
 * Lays out a tree node's controls into rectangles and produces NodeControlData entries lazily,
 * through enumerators that can be walked with foreach. Each enumerator keeps its progress in an
 * integer state field and in working copies of its inputs. Public fields hold the inputs, and
 * GetEnumerator copies them into private fields before enumeration starts. WrapLayoutEnumerator
 * splits the node's controls into rows at each control marked Wrap and hands each row to an inner
 * enumerator from the helper's CreateControlListData, moving the free space down by the tallest
 * entry of the previous row. ControlLayoutEnumerator places one row of controls from left to
 * right, measuring each through the helper's shared draw context and shrinking the free space by
 * the width it used.
 */
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView
{
    public partial class FlexibleTreeView : Control, IMessageFilter
    {
        #region Class implementations

        private sealed partial class NodeLayoutHelper : IDisposable
        {
            #region Iterators

            internal sealed partial class WrapLayoutEnumerator : IEnumerator, IDisposable, IEnumerable, IEnumerator<NodeControlData>, System.Collections.Generic.IEnumerable<NodeControlData>
            {
                /// <summary>
                /// Splits a node's controls into wrapped rows and yields each row's layout in turn.
                /// State 0 is before the first MoveNext, 1 is after yielding from a wrapped row and
                /// 2 after yielding from the final row. States -3 and -4 are set while the matching
                /// inner enumerator runs, and -1 means finished. -2 marks an instance that
                /// GetEnumerator may reuse, and any value MoveNext does not handle makes it return
                /// false.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int state;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private NodeControlData current;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int initialThreadId;

                /// <summary>
                /// Area still free for the next row: Y moves down and Height shrinks as rows
                /// complete, and X moves right once the expander's indent is applied.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private Rectangle freeSpace;

                /// <summary>
                /// Input that GetEnumerator copies into freeSpace; its X is the left edge where
                /// layout starts.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public Rectangle bounds;

                /// <summary>
                /// Copied from initialBounds; only its Right edge is used, to size freeSpace.Width.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private Rectangle containerBounds;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public Rectangle initialBounds;

                /// <summary>
                /// Layout helper that gives access to the owner control and CreateControlListData;
                /// a fresh instance made by GetEnumerator shares it.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public NodeLayoutHelper treeView;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private Node parentNode;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public Node startNode;

                /// <summary>
                /// Working copy of flags. MoveNext adds Wrap as soon as any control wraps, so every
                /// row laid out after that point receives the Wrap flag.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private ControlPartFilter layoutFlags;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public ControlPartFilter flags;

                /// <summary>
                /// Set at the first NodePlusMinus, so the indent adjustment is armed only once per
                /// enumeration.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private bool hasExpander;

                /// <summary>
                /// True from the expander until the next wrap. At that wrap freeSpace.X moves to
                /// the node's indent plus NodeIndent, so continued rows start to the right of the
                /// expander column.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private bool indentPending;

                /// <summary>
                /// The node's controls still to be laid out. Each finished row's controls are
                /// removed from the front, so index counts from the start of the current row.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private System.Collections.Generic.List<NodeControl> controls;

                /// <summary>
                /// Set from FillFreeSpace; when set, wrapping continues even after the rows have
                /// used up all the height.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private bool keepEmptyRows;

                /// <summary>
                /// Reused buffer for the controls of the row being closed. It is sized to the full
                /// control count, so it never has to grow.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private System.Collections.Generic.List<NodeControl> wrappedControls;

                /// <summary>
                /// Tallest outer height yielded so far in the current wrapped row; it is added to
                /// freeSpace.Y when the next row starts.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int wrapOffset;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int parentLevel;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int index;

                /// <summary>
                /// Inner enumerator for the row being yielded. It is disposed and cleared when that
                /// row is exhausted or when this enumerator is disposed.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private System.Collections.Generic.IEnumerator<NodeControlData> childEnumerator;

                /// <summary>
                /// Records the starting state and the constructing thread; GetEnumerator checks
                /// both before reusing this instance.
                /// </summary>
                [DebuggerHidden]
                public WrapLayoutEnumerator(int a)
                {
                    state = a;
                    initialThreadId = Environment.CurrentManagedThreadId;
                }

                /// <summary>
                /// Resumes where the last call stopped: state 0 initializes, 1 continues the
                /// wrapped row in childEnumerator and 2 continues the final row. Example with
                /// controls A, B and C where only B has Wrap: A is passed over, and B closes a row
                /// holding A. A's entries are yielded while wrapOffset tracks their tallest outer
                /// height, say 20. A is then removed, leaving B and C. No further wrap is found, so
                /// freeSpace moves down by 20 and B and C are laid out together as the last row.
                /// </summary>
                bool IEnumerator.MoveNext()
                {
                    // Stays false only if an exception escapes; the finally block then disposes
                    // this enumerator and, with it, any inner enumerator.
                    bool completed = false;
                    try
                    {
                        NodeLayoutHelper helper = treeView;
                        // resumeWrapped re-enters the row loop at the inner enumerator instead of
                        // re-examining a control; resumeRemaining skips the loop and goes straight
                        // to the final row.
                        bool resumeWrapped = false;
                        bool resumeRemaining = false;
                        switch (state)
                        {
                            case 0:
                                // State -1 makes any later call return false unless a yield sets a
                                // resumable state.
                                state = -1;
                                hasExpander = false;
                                indentPending = false;
                                // Width runs from the start X to the container's right edge,
                                // clamped at zero: right edge 300 and X 40 give 260, while X 350
                                // gives 0.
                                freeSpace.Width = Math.Max(containerBounds.Right - freeSpace.X, 0);
                                controls = helper.owner.GetNodeControlsForNode(parentNode, -1);
                                // With no controls the enumeration ends at once, yielding nothing.
                                if (controls.Count == 0)
                                {
                                    completed = true;
                                    return false;
                                }
                                keepEmptyRows = (layoutFlags & ControlPartFilter.FillFreeSpace) != 0;
                                wrappedControls = new System.Collections.Generic.List<NodeControl>(controls.Count);
                                wrapOffset = 0;
                                // Cached because the indent for continued rows is computed from
                                // the level.
                                parentLevel = parentNode.Level;
                                index = 0;
                                break;
                            case 1:
                                state = -3;
                                resumeWrapped = true;
                                break;
                            case 2:
                                state = -4;
                                resumeRemaining = true;
                                break;
                            default:
                                completed = true;
                                return false;
                        }
                        if (!resumeRemaining)
                        {
                            // Runs until every control has been examined, or re-enters directly
                            // when resuming a wrapped row.
                            while (resumeWrapped || index < controls.Count)
                            {
                                bool wrapped = resumeWrapped;
                                if (!resumeWrapped)
                                {
                                    NodeControl control = controls[index];
                                    // Only the first expander arms the indent, so later
                                    // NodePlusMinus controls do not move the row start again.
                                    if (!hasExpander && control is NodePlusMinus)
                                    {
                                        hasExpander = true;

                                        indentPending = true;
                                    }
                                    // A Wrap control starts a new row: the previous row is closed,
                                    // and the wrapping control itself becomes the first control of
                                    // the next row.
                                    if (control.Wrap)
                                    {
                                        layoutFlags |= ControlPartFilter.Wrap;

                                        // Moves down by the height of the row just finished; at
                                        // the first wrap wrapOffset is still 0.
                                        freeSpace.Y += wrapOffset;

                                        freeSpace.Height -= wrapOffset;
                                        // Without FillFreeSpace, no further rows are produced once
                                        // the height is used up.
                                        if (freeSpace.Height <= 0 && !keepEmptyRows)
                                        {
                                            completed = true;
                                            return false;
                                        }
                                        wrapOffset = 0;
                                        wrapped = true;
                                        // A wrap at index 0 has no preceding controls, so no row
                                        // is laid out for it.
                                        if (index > 0)
                                        {
                                            wrappedControls.Clear();

                                            // Copies the controls before the wrapping one into the
                                            // buffer that forms the closed row.
                                            for (int i = 0; i < index; i = i + 1) {
                                                wrappedControls.Add(controls[i]);
                                            }
                                            // Lays out the row in the current free space with the
                                            // current flags, which now include Wrap.
                                            childEnumerator = helper.CreateControlListData(parentNode, wrappedControls, freeSpace, layoutFlags).GetEnumerator();

                                            state = -3;
                                            resumeWrapped = true;
                                        }
                                    }
                                }
                                if (resumeWrapped)
                                {
                                    if (childEnumerator.MoveNext())
                                    {
                                        NodeControlData data = childEnumerator.Current;

                                        // Keeps the tallest entry of the row, so the next row
                                        // starts below all of it.
                                        if (data.GetOuterHeight() > wrapOffset) {
                                            wrapOffset = data.GetOuterHeight();
                                        }
                                        current = data;

                                        // State 1 makes the next call resume in this inner
                                        // enumerator.
                                        state = 1;

                                        completed = true;
                                        return true;
                                    }
                                    // Row exhausted: releases its inner enumerator and drops its
                                    // controls from the front of the list, which leaves the
                                    // wrapping control at position 0.
                                    DisposeWrappedEnumerator();

                                    childEnumerator = null;

                                    controls.RemoveRange(0, index);
                                    resumeWrapped = false;
                                }
                                if (wrapped)
                                {
                                    // Applied at the first wrap after the expander, so continued
                                    // rows begin past the expander column, at the owner's indent
                                    // for the node level plus one NodeIndent.
                                    if (indentPending)
                                    {
                                        indentPending = false;

                                        freeSpace.X = helper.owner.CalculateNodeIndent(parentLevel, false) + helper.owner.NodeIndent;
                                    }
                                    // Reset to 0 and incremented just below, so the wrapping
                                    // control at position 0 is not checked for Wrap again and
                                    // stays in the new row.
                                    index = 0;
                                }
                                index++;
                            }
                            // Ends when no controls are left for a final row.
                            if (controls.Count == 0)
                            {
                                completed = true;
                                return false;
                            }
                            // Applies the last wrapped row's height before the remaining controls
                            // are laid out as the final row. With no wrap, wrapOffset is 0 and
                            // nothing moves.
                            freeSpace.Y += wrapOffset;

                            freeSpace.Height -= wrapOffset;
                            childEnumerator = helper.CreateControlListData(parentNode, controls, freeSpace, layoutFlags).GetEnumerator();

                            state = -4;
                        }
                        // Reached directly when resuming from state 2, and after the setup above
                        // from state -4.
                        if (childEnumerator.MoveNext())
                        {
                            NodeControlData data = childEnumerator.Current;

                            current = data;

                            // State 2 resumes the final row on the next call.
                            state = 2;

                            completed = true;
                            return true;
                        }
                        // Final row exhausted: disposes its enumerator, and the helper sets state
                        // -1 so later calls return false.
                        DisposeRemainingEnumerator();

                        childEnumerator = null;

                        completed = true;
                        return false;
                    }
                    finally
                    {
                        if (!completed)
                        {
                            ((IDisposable)this).Dispose();
                        }
                    }
                }
            }

            internal sealed partial class ControlLayoutEnumerator : IEnumerator, IDisposable, IEnumerable, IEnumerator<NodeControlData>, System.Collections.Generic.IEnumerable<NodeControlData>
            {
                /// <summary>
                /// Places one row of controls from left to right inside freeSpace and yields one
                /// NodeControlData per control. State 0 is before the start and 1 is after the
                /// single FillFreeSpace result. States 2, 3 and 4 follow an expander placeholder, a
                /// zero-width entry and a measured control, and each applies its own advance on the
                /// next call. -1 means running or finished, and -2 marks an instance that
                /// GetEnumerator may reuse.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int state;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private NodeControlData current;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int initialThreadId;
                
                /// <summary>
                /// Working list copied from allControls; it is only read here, never changed.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private System.Collections.Generic.List<NodeControl> controls;
                
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public System.Collections.Generic.List<NodeControl> allControls;
                
                /// <summary>
                /// Working copy of flags; it selects the layout mode and the clipping rules.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private ControlPartFilter layoutFlags;
                
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public ControlPartFilter flags;
                
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public NodeLayoutHelper treeView;
                
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private Node parentNode;
                
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public Node startNode;
                
                /// <summary>
                /// Space left in the row: X moves right and Width shrinks by each control's
                /// advance.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private Rectangle freeSpace;
                
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public Rectangle initialBounds;
                
                /// <summary>
                /// Cell given to the last control positioned through GetContentLocation; it is
                /// passed to NodeControlData for FillFreeSpace controls.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private Rectangle cellBounds;
                
                /// <summary>
                /// Set once a control is positioned through GetContentLocation, and reset only when
                /// enumeration starts. It enables the right-padding trim and the cellBounds form of
                /// NodeControlData.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private bool boundsClipped;
                
                /// <summary>
                /// Set after a FillFreeSpace control takes the rest of the width; from then on
                /// ForceDisplay no longer bypasses the no-space check.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private bool fillFreeSpaceUsed;
                
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int controlCount;
                
                /// <summary>
                /// From ClipRight: a zero or negative width alone does not count as no space.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private bool keepZeroWidth;
                
                /// <summary>
                /// From ForceDisplay: skips the initial no-space exit and the clipping of visible
                /// areas to freeSpace.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private bool skipIntersect;
                
                /// <summary>
                /// From RearrangeLevels: a control's visible area is its whole advance by the row
                /// height, not a content rectangle placed inside the cell.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private bool useFixedWidth;
                
                /// <summary>
                /// From Wrap: freeSpace height is set to each control's measured height, then
                /// restored to baseHeight before the next control.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private bool fitHeight;

                /// <summary>
                /// baseX, baseWidth and baseHeight keep the row's starting free space. An expander
                /// is placed from this origin, and fitHeight restores the height from it.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int baseX;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int baseWidth;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int nodeLevel;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int baseHeight;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int controlIndex;

                /// <summary>
                /// Horizontal advance of the control just yielded; it is applied when state 4
                /// resumes.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int consumedWidth;

                /// <summary>
                /// Advance of an expander placeholder; it is applied when state 2 resumes.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int indentOffset;

                [DebuggerHidden]
                public ControlLayoutEnumerator(int a)
                {
                    state = a;

                    initialThreadId = Environment.CurrentManagedThreadId;
                }

                /// <summary>
                /// Each call first applies the advance recorded by the previous yield and then lays
                /// out the control at controlIndex. This way freeSpace always describes the space
                /// to the right of the last placed control.
                /// </summary>
                bool IEnumerator.MoveNext()
                {
                    NodeControl control;

                    NodeLayoutHelper helper = treeView;
                    switch (state)
                    {
                        default:
                            return false;
                        case 0:
                            {
                                state = -1;

                                // Cleared at the start, since the cell and these flags are only
                                // set during the walk.
                                cellBounds = Rectangle.Empty;

                                boundsClipped = false;

                                fillFreeSpaceUsed = false;

                                controlCount = controls.Count;
                                if (controlCount == 0)
                                {
                                    return false;
                                }
                                // FillFreeSpace hands the whole list to the helper's
                                // LayoutNodeControls and yields its single result, if there is
                                // one; state 1 then ends the enumeration.
                                if ((layoutFlags & ControlPartFilter.FillFreeSpace) != 0)
                                {
                                    NodeControlData filled = helper.LayoutNodeControls(parentNode, controls, freeSpace);
                                    if (filled != null)
                                    {

                                        current = filled;

                                        state = 1;

                                        return true;
                                    }
                                    return false;
                                }
                                keepZeroWidth = (layoutFlags & ControlPartFilter.ClipRight) != 0;
                                skipIntersect = (layoutFlags & ControlPartFilter.ForceDisplay) != 0;
                                // Unless ForceDisplay is set, having no room ends the row before
                                // any control is measured. Zero height always counts as no room;
                                // zero width counts only without ClipRight.
                                if (!skipIntersect && (freeSpace.Width <= 0 && !keepZeroWidth || freeSpace.Height <= 0))
                                {
                                    return false;
                                }
                                useFixedWidth = (layoutFlags & ControlPartFilter.RearrangeLevels) != 0;
                                fitHeight = (layoutFlags & ControlPartFilter.Wrap) != 0;
                                baseX = freeSpace.X;
                                baseWidth = freeSpace.Width;
                                nodeLevel = parentNode.Level;
                                baseHeight = freeSpace.Height;
                                controlIndex = 0;
                                break;
                            }
                        case 1:
                            state = -1;
                            return false;
                        case 2:
                            state = -1;
                            // Moves past the expander placeholder; a zero offset leaves the
                            // position unchanged.
                            if (indentOffset > 0)
                            {
                                freeSpace.X += indentOffset;
                                freeSpace.Width -= indentOffset;
                            }
                            controlIndex++;
                            break;
                        case 3:
                            state = -1;
                            // A control that found no room takes no width, so only the index
                            // advances.
                            controlIndex++;
                            break;
                        case 4:
                            {
                                state = -1;
                                // Restores the full row height, which the last control's measured
                                // height had replaced.
                                if (fitHeight)
                                {
                                    freeSpace.Height = baseHeight;
                                }
                                freeSpace.X += consumedWidth;
                                freeSpace.Width -= consumedWidth;
                                controlIndex++;
                                break;
                            }
                    }
                    if (controlIndex < controlCount)
                    {
                        control = controls[controlIndex];
                        bool isExpander = control is NodePlusMinus;

                        // An expander is repositioned from the row origin by the node's level
                        // indent, no matter where earlier controls ended.
                        if (isExpander)
                        {
                            int indent = helper.owner.CalculateNodeIndent(nodeLevel, false);

                            freeSpace.X = baseX + indent;

                            freeSpace.Width = baseWidth - indent;

                            bool hasIndent = helper.owner.GetNodeIndentFlag(parentNode);

                            // When the node lacks the indent flag or the expander should not be
                            // drawn, a zero-size placeholder is yielded instead of measuring the
                            // control.
                            if (!hasIndent || !helper.ShouldDrawControl(parentNode, control))
                            {
                                // The placeholder still reserves NodeIndent when the node has the
                                // indent flag or sits below level 0, so later controls line up. At
                                // level 0 without the flag it reserves nothing. The advance is
                                // stored in measuredHeight.
                                indentOffset = ((hasIndent || nodeLevel > 0) ? helper.owner.NodeIndent : 0);

                                current = new NodeControlData(control, Size.Empty, new Rectangle(freeSpace.Location, Size.Empty))
                                {
                                    measuredHeight = indentOffset
                                };

                                state = 2;

                                return true;
                            }
                        }
                        // With no room left, the control gets a zero-width, full-height entry at
                        // the current location. ForceDisplay bypasses this only until a
                        // FillFreeSpace control has used up the width.
                        if ((!skipIntersect | fillFreeSpaceUsed) && (freeSpace.Width <= 0 && !keepZeroWidth || freeSpace.Height <= 0))
                        {
                            Size emptySize = new Size(0, freeSpace.Height);

                            current = new NodeControlData(control, emptySize, new Rectangle(freeSpace.Location, emptySize));

                            state = 3;

                            return true;
                        }
                        // The shared draw context carries the current free space into the
                        // measurement, so it is set before each call.
                        helper.drawContext.Bounds = freeSpace;

                        Size size = control.MeasurePaddedSize(parentNode, helper.drawContext);

                        // Taken before FillFreeSpace can widen size; it is stored later as
                        // measuredHeight for controls that are not expanders.
                        int measuredWidth = size.Width;

                        if (fitHeight)
                        {
                            freeSpace.Height = size.Height;
                        }
                        // A normal control advances by its measured width. A FillFreeSpace control
                        // takes all the remaining width, and its zero dimensions default to the
                        // free space: free width 120 and a measured size of 0 by 16 give 120 by
                        // 16.
                        if (!control.FillFreeSpace)
                        {
                            consumedWidth = size.Width;
                        }
                        else
                        {
                            consumedWidth = freeSpace.Width;
                            if (size.Width == 0)
                            {
                                size.Width = consumedWidth;
                            }
                            if (size.Height == 0)
                            {
                                size.Height = freeSpace.Height;
                            }

                            fillFreeSpaceUsed = true;
                        }

                        Rectangle visibleArea;
                        // A control with a zero dimension is placed at the current location
                        // without a cell.
                        if (size.Width != 0 && size.Height != 0)
                        {
                            if (useFixedWidth)
                            {
                                visibleArea = new Rectangle(freeSpace.X, freeSpace.Y, consumedWidth, freeSpace.Height);
                            }
                            else
                            {
                                // The cell spans the control's advance and the row height.
                                // GetContentLocation receives both the cell and the measured size
                                // by reference and returns where the content goes.
                                cellBounds = freeSpace;

                                cellBounds.Width = consumedWidth;

                                visibleArea = new Rectangle(control.GetContentLocation(ref cellBounds, ref size), size);

                                boundsClipped = true;

                            }
                        }
                        else
                        {
                            visibleArea = new Rectangle(freeSpace.Location, size);
                        }
                        // Unless ForceDisplay is set, the visible area is clipped to the free
                        // space, and after a cell placement the right padding is kept clear.
                        // freeSpace.Right 200, Padding.Right 4, X 150 and width 60 give min(60,
                        // 46) = 46; a negative result becomes 0.
                        if (!skipIntersect)
                        {
                            visibleArea.Intersect(freeSpace);
                            if (boundsClipped)
                            {
                                bool hasRightPadding = control.Padding.Right > 0;
                                if (hasRightPadding)
                                {
                                    visibleArea.Width = Math.Min(visibleArea.Width, freeSpace.Right - control.Padding.Right - visibleArea.X);
                                    if (visibleArea.Width < 0)
                                    {
                                        visibleArea.Width = 0;
                                    }
                                }
                            }
                        }
                        NodeControlData data;
                        // FillFreeSpace controls placed in a cell also record the cell bounds.
                        if (!control.FillFreeSpace || !boundsClipped)
                        {
                            data = new NodeControlData(control, size, visibleArea);
                        }
                        else
                        {
                            data = new NodeControlData(control, size, cellBounds, visibleArea);
                        }
                        // An expander advances by exactly NodeIndent, whatever its measured width.
                        if (isExpander)
                        {
                            consumedWidth = helper.owner.NodeIndent;

                            data.measuredHeight = consumedWidth;
                        }
                        else
                        {
                            data.measuredHeight = measuredWidth;
                        }

                        current = data;

                        // State 4 applies consumedWidth on the next call.
                        state = 4;

                        return true;
                    }
                    return false;
                }
            }

            internal sealed partial class ColumnLayoutEnumerator : IDisposable, IEnumerable, IEnumerator<NodeControlData>, IEnumerator, System.Collections.Generic.IEnumerable<NodeControlData>
            {
                /// <summary>
                /// Holds the node, control and TreeColumn inputs plus the working fields for
                /// another layout enumeration. States 1 to 4 and -3 to -6 each mark a phase that
                /// owns columnEnumerator, which Dispose releases.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int state;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private NodeControlData current;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int initialThreadId;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private ControlPartFilter drawOptions;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public ControlPartFilter flags;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public NodeLayoutHelper Owner;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private Node node;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public Node startNode;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private System.Collections.Generic.List<NodeControl> controls;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public System.Collections.Generic.List<NodeControl> allControls;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private Rectangle clipBounds;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public Rectangle initialBounds;

                /// <summary>
                /// Set from columnCount by GetEnumerator.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int columnIndex;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public int columnCount;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private System.Collections.Generic.List<TreeColumn> columns;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public System.Collections.Generic.List<TreeColumn> allColumns;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int columnPosition;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private bool columnsWrapped;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private System.Collections.Generic.List<NodeControl> pendingControls;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private Rectangle columnBounds;

                /// <summary>
                /// Inner enumerator that Dispose releases in any of the states that own it.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private System.Collections.Generic.IEnumerator<NodeControlData> columnEnumerator;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private NodeControlData currentData;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private int controlIndex;

                [DebuggerHidden]
                public ColumnLayoutEnumerator(int a)
                {
                    state = a;

                    initialThreadId = Environment.CurrentManagedThreadId;
                }


            }

                internal sealed partial class WrapLayoutEnumerator
                {
                    /// <summary>
                    /// Returns the entry from the last MoveNext call that returned true.
                    /// </summary>
                    NodeControlData IEnumerator<NodeControlData>.Current
                    {
                        get { return current; }
                    }

                    object IEnumerator.Current
                    {
                        get { return current; }
                    }

                    /// <summary>
                    /// Resetting is not supported; call GetEnumerator again to start over.
                    /// </summary>
                    void IEnumerator.Reset()
                    {
                        throw new NotSupportedException();
                    }

                    /// <summary>
                    /// Disposes the inner enumerator only in states where one is active or
                    /// suspended; other states have nothing to release.
                    /// </summary>
                    void IDisposable.Dispose()
                    {
                        switch (state)
                        {
                            case -3:
                            case 1:
                                DisposeWrappedEnumerator();
                                break;
                            case -4:
                            case 2:
                                DisposeRemainingEnumerator();
                                break;
                        }
                    }

                    /// <summary>
                    /// An instance created with state -2 serves as its own first enumerator when
                    /// asked on the constructing thread. Any other call gets a fresh instance in
                    /// state 0 that shares treeView. Either way the public inputs are copied into
                    /// the working fields, so enumerating twice starts from the same inputs.
                    /// </summary>
                    IEnumerator<NodeControlData> IEnumerable<NodeControlData>.GetEnumerator()
                    {
                        WrapLayoutEnumerator result;
                        if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                        {
                            state = 0;
                            result = this;
                        }
                        else
                        {
                            result = new WrapLayoutEnumerator(0);
                            result.treeView = treeView;
                        }
                        result.parentNode = startNode;
                        result.freeSpace = bounds;
                        result.containerBounds = initialBounds;
                        result.layoutFlags = flags;
                        return result;
                    }

                    IEnumerator IEnumerable.GetEnumerator()
                    {
                        return ((IEnumerable<NodeControlData>)this).GetEnumerator();
                    }

                    /// <summary>
                    /// Sets state -1 so later MoveNext calls return false, then disposes
                    /// childEnumerator when one is present.
                    /// </summary>
                    private void DisposeWrappedEnumerator()
                    {
                        state = -1;
                        if (childEnumerator != null)
                            childEnumerator.Dispose();
                    }

                    /// <summary>
                    /// Takes the same steps as DisposeWrappedEnumerator; it serves the final row's
                    /// states.
                    /// </summary>
                    private void DisposeRemainingEnumerator()
                    {
                        state = -1;
                        if (childEnumerator != null)
                            childEnumerator.Dispose();
                    }
                }

                internal sealed partial class ControlLayoutEnumerator
                {
                    NodeControlData IEnumerator<NodeControlData>.Current
                    {
                        get { return current; }
                    }

                    object IEnumerator.Current
                    {
                        get { return current; }
                    }

                    void IEnumerator.Reset()
                    {
                        throw new NotSupportedException();
                    }

                    /// <summary>
                    /// Holds no inner enumerator, so there is nothing to release.
                    /// </summary>
                    void IDisposable.Dispose()
                    {
                    }

                    /// <summary>
                    /// Uses the same reuse rule as WrapLayoutEnumerator; allControls and
                    /// initialBounds become the working controls and freeSpace.
                    /// </summary>
                    IEnumerator<NodeControlData> IEnumerable<NodeControlData>.GetEnumerator()
                    {
                        ControlLayoutEnumerator result;
                        if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                        {
                            state = 0;
                            result = this;
                        }
                        else
                        {
                            result = new ControlLayoutEnumerator(0);
                            result.treeView = treeView;
                        }
                        result.parentNode = startNode;
                        result.controls = allControls;
                        result.freeSpace = initialBounds;
                        result.layoutFlags = flags;
                        return result;
                    }

                    IEnumerator IEnumerable.GetEnumerator()
                    {
                        return ((IEnumerable<NodeControlData>)this).GetEnumerator();
                    }
                }

                internal sealed partial class ColumnLayoutEnumerator
                {
                    NodeControlData IEnumerator<NodeControlData>.Current
                    {
                        get { return current; }
                    }

                    object IEnumerator.Current
                    {
                        get { return current; }
                    }

                    void IEnumerator.Reset()
                    {
                        throw new NotSupportedException();
                    }

                    /// <summary>
                    /// Maps each pair of running and suspended states to a disposal helper; each
                    /// helper sets state -1 and disposes columnEnumerator.
                    /// </summary>
                    void IDisposable.Dispose()
                    {
                        switch (state)
                        {
                            case -3:
                            case 1:
                                DisposeControlEnumerator();
                                break;
                            case -4:
                            case 2:
                                DisposeLeadingControlEnumerator();
                                break;
                            case -5:
                            case 3:
                                DisposeColumnControlEnumerator();
                                break;
                            case -6:
                            case 4:
                                DisposeSpanControlEnumerator();
                                break;
                        }
                    }

                    /// <summary>
                    /// Copies the inputs the way the other enumerators do; columnIndex starts at
                    /// columnCount.
                    /// </summary>
                    IEnumerator<NodeControlData> IEnumerable<NodeControlData>.GetEnumerator()
                    {
                        ColumnLayoutEnumerator result;
                        if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                        {
                            state = 0;
                            result = this;
                        }
                        else
                        {
                            result = new ColumnLayoutEnumerator(0);
                            result.Owner = Owner;
                        }
                        result.node = startNode;
                        result.controls = allControls;
                        result.clipBounds = initialBounds;
                        result.drawOptions = flags;
                        result.columns = allColumns;
                        result.columnIndex = columnCount;
                        return result;
                    }

                    IEnumerator IEnumerable.GetEnumerator()
                    {
                        return ((IEnumerable<NodeControlData>)this).GetEnumerator();
                    }

                    /// <summary>
                    /// All four helpers take the same steps: set state -1, then dispose
                    /// columnEnumerator if it is set.
                    /// </summary>
                    private void DisposeControlEnumerator()
                    {
                        state = -1;
                        if (columnEnumerator != null)
                            columnEnumerator.Dispose();
                    }

                    private void DisposeLeadingControlEnumerator()
                    {
                        state = -1;
                        if (columnEnumerator != null)
                            columnEnumerator.Dispose();
                    }

                    private void DisposeColumnControlEnumerator()
                    {
                        state = -1;
                        if (columnEnumerator != null)
                            columnEnumerator.Dispose();
                    }

                    private void DisposeSpanControlEnumerator()
                    {
                        state = -1;
                        if (columnEnumerator != null)
                            columnEnumerator.Dispose();
                    }
                }

            #endregion
        }

        #endregion
    }
}
