/*
 * Maps points to node controls, decides per node whether a control is shown, and exposes the
 * control's layout, scroll, editor and style state through properties and small accessor pairs.
 * Many boolean facts live as keyed entries in two shared flag stores, measureCache and stateFlags,
 * so every getter and setter pair must keep its own key. Several values are cached with -1 meaning
 * "not yet computed" and are filled lazily on the next read. Setters that change what is drawn
 * compare the old and new values first, store the new value, and only then refresh through
 * ViewUpdate or ScheduleViewUpdate, raising change events where the code fires them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Diagnostics;

using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Nodes.Styles;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.DragDrop;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.Nodes;
using QuataVik.FlexibleTreeView.Events.NodeControls;


namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Represents a Windows tree view control.
    /// </summary>
    public partial class FlexibleTreeView : Control, IMessageFilter
    {

        #region METHODS

        /// <summary>
        /// Gets the node control data at the specified location in the node item area.
        /// </summary>
        /// <param name="node">Node.</param>
        /// <param name="location"></param>
        /// <returns>NodeControlData.Empty - None node control exist at location.</returns>
        public NodeControlData GetNodeControlAt(Node node, Point location)
        {
            // A null node has no controls to hit, so it falls straight through to
            // NodeControlData.Empty.
            if (node != null)
            {
                // The point is shifted by the scroll offset before any test, so it is compared in
                // the same space as the control bounds.
                location = OffsetPointForScroll(location, false);

                // Controls are tested in the order the selector yields them, and the first one
                // that matches wins.
                foreach (NodeControlData data in Selector(node, ControlPartFilter.ActualBounds))
                {
                    if (data.BodyBounds.Contains(location) == true)
                    {
                        // A static-content control only counts as hit inside its content bounds.
                        // For example, a point in the body padding but outside the content skips
                        // that control, and the loop tries the next one that may overlap.
                        if (data.Control.StaticContent)
                        {
                            if (data.ContentBounds.Contains(location) == false)
                                continue;
                        }

                        return data;
                    }
                }
            }

            return NodeControlData.Empty;
        }

        /// <summary>
        /// Decides visibility with a fixed precedence: the control's own per-node answer, then the
        /// static filter table or the dynamic filter event, then the hot draw context's check
        /// against ctrl.Visibility.
        /// </summary>
        internal bool IsNodeControlVisible(Node node, NodeControl ctrl)
        {
            // A non-null answer from the control overrides every filter below.
            bool? visible = ctrl.IsVisibleForNode(node);

            if (visible != null)
                return visible == true;

            eNodeControlVisibility visibility = eNodeControlVisibility.Unknown;

            switch (controlFilterMode)
            {
                case eNodeControlFilterMode.Static:

                    if (controlFilter != null)
                        visibility = controlFilter[node, ctrl];

                    break;

                // In dynamic mode the filter event decides. With no handler attached, the control
                // is visible.
                case eNodeControlFilterMode.Dynamic:

                    TreeEventHandler<FilterNodeControlEventArgs> evh = eventRegistry.GetHandler<TreeEventHandler<FilterNodeControlEventArgs>>(EventKey.FilterNodeControl);

                    if (evh != null)
                    {
                        // The event args object is a shared instance, so it is reset with the
                        // current node and control before each call. The handler's
                        // ControlVisibility is then read back from it.
                        filterNodeControlEventArgs.Set(node, ctrl, visibility);
                        evh(this, filterNodeControlEventArgs);

                        visibility = filterNodeControlEventArgs.ControlVisibility;
                    }
                    else return true;

                    break;
            }

            // Only an Unknown result falls back to the hot draw context. If that also gives null,
            // visibility stays Unknown, and the final check returns false.
            if (visibility == eNodeControlVisibility.Unknown)
            {
                visible = hotDrawContext.IsNodeVisible(node, ctrl.Visibility, true);

                if (visible != null)
                    return visible == true;
            }

            return visibility == eNodeControlVisibility.Visible || visibility == eNodeControlVisibility.VisibleForThisNodeOnly;
        }

        #endregion

        /// <summary>
        /// Returns false when there are no node controls. Otherwise it returns true when a
        /// volatile-size control exists or any control has exclusive visibility.
        /// </summary>
        bool ShouldPaintNodes()
        {
            if (!HasNodeControls())
                return false;

            if (HasVolatileSizeControl())
                return true;

            return HasExclusiveVisibility();
        }

        public new bool IsDisposed
        {
            // While hasPendingRedraw is set, this reports the control as disposed whatever the
            // base state is.
            get
            {
                if (hasPendingRedraw) return true;

                return base.IsDisposed;
            }
        }

        /// <summary>
        /// Pending work means at least one column is still queued for auto-sizing.
        /// </summary>
        bool HasPendingItems()
        {
            return pendingAutoSizeColumns.Count != 0;
        }

        /// <summary>
        /// Reads and writes one key of measureCache. Every accessor pair below uses its own key, so
        /// two pairs sharing a key would overwrite each other.
        /// </summary>
        bool IsSettingCursor()
        {
            return measureCache[256];
        }
        void SetSettingCursor(bool value)
        {
            measureCache[256] = value;
        }

        /// <summary>
        /// Gets the node highlight mode.
        /// </summary>
        /// <returns>eNodeHighlightMode.</returns>
        eNodeHighlightMode GetHighlightMode()
        {
            // The stored mode is overridden to FullRow when columns exist and the plus-minus
            // control has no column or a hidden one. For example, with three columns and the
            // expander column hidden, FullRow is returned even if highlightMode holds another
            // value.
            if (NodeControls.GetPlusMinus() != null)
            {
                if (Columns.Count > 0)
                {
                    TreeColumn column = NodeControls.GetPlusMinus().Column;

                    if (column == null || !column.Visible)
                        return eNodeHighlightMode.FullRow;
                }
            }

            return highlightMode;
        }
        /// <summary>
        /// Only stores the value. The override in GetHighlightMode still applies on read.
        /// </summary>
        void SetHighlightMode(eNodeHighlightMode value)
        {
            highlightMode = value;
        }

        internal NodeRef GetDragDropHandler() { return dropTarget; }
        internal void SetDragDropHandler(NodeRef target) { dropTarget = target; }
        /// <summary>
        /// Gets or sets the zero-based index of the first displayed/visible node.
        /// </summary>
        [Browsable(false), DebuggerBrowsable(DebuggerBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal int DisplayRevision
        {
            get { return visibleCount; }
            // A change clears the row cache, which also re-seeds the bounds calculator. The view
            // is then redrawn and TopNodeChanged is raised. Assigning the same value does nothing.
            set
            {
                if (visibleCount != value)
                {
                    visibleCount = value;

                    ResetRowCache(-1);

                    ViewUpdate();

                    eventRegistry.GetHandler<TreeEventHandler>(EventKey.TopNodeChanged)?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// hoverColumnId caches the visible row count, and -1 marks it as stale, so a reset forces
        /// a recompute on the next read.
        /// </summary>
        internal int GetVisibleRowCount()
        {
            if (hoverColumnId == -1)
            {
                ComputeLastVisibleRow();
            }

            return hoverColumnId;
        }

        /// <summary>
        /// Passing -1 invalidates the cache and also resets the bounds calculator from
        /// visibleCount. Any other value is stored as the cached count.
        /// </summary>
        void ResetRowCache(int value)
        {
            if (value == -1)
            {
                boundsCalculator.SetNodeIndent(visibleCount, visibleCount);
            }

            hoverColumnId = value;
        }

        bool IsLayoutDirty()
        {
            return HasFocusWithin();
        }

        internal bool CanStartDrag()
        {
            return measureCache[512];
        }

        internal void SetCanStartDrag(bool value)
        {
            measureCache[512] = value;
        }

        /// <summary>
        /// The timer is created on first use and the same instance is returned afterwards.
        /// </summary>
        System.Windows.Forms.Timer GetScrollTimer()
        {
            return editTimer ?? (editTimer = CreateTickTimer());
        }

        /// <summary>
        /// Header space is reserved only when stateFlags key 4 is set and at least one column is
        /// visible. For example, with a header height of 28 and two visible columns it returns 28,
        /// and with every column hidden it returns 0.
        /// </summary>
        internal int GetColumnHeaderSpace()
        {
            if (this.stateFlags[4] == true)
            {
                if (this.Columns.Count > 0)
                {
                    if (this.Columns.VisibleColumnsCount > 0)
                        return defaultRowHeight;
                }
            }

            return 0;
        }

        /// <summary>
        /// Gets the editor that is shown for editing.
        /// </summary>
        internal ChangeTracker GetNodeEditor()
        {
            return changes;
        }

        /// <summary>
        /// Sets the editor that is shown for editing.
        /// </summary>
        internal void SetNodeEditor(ChangeTracker ctrl)
        {
            // Compares references, so assigning the current tracker again does nothing.
            if ((object)changes != (object)ctrl)
            {
                ChangeTracker prev = changes;

                // The new tracker is stored before the old one is disposed, so the field never
                // points at a disposed tracker. A null argument simply clears it.
                changes = ctrl;

                if (prev != null)
                    prev.Dispose();

                changes?.BeginCapture();

                ViewUpdate();
            }
        }

        internal bool CanStartDragDrop()
        {
            // Drag-drop may start only when the current editor is the same reference as scrolling,
            // HitTester is 0, and no drag is already running.
            if ((object)GetNodeEditor() == (object)scrolling && HitTester == 0)
            {
                return !DragDropState.IsDragging;
            }

            return false;
        }

        /// <summary>
        /// Gets the horizontal scroll bar x-shift.
        /// </summary>
        [Browsable(false)]
        public int ScrollXShift
        {
            get { return pageIndex; }
        }

        void ApplyScrollXShift(int value)
        {
            // An unchanged shift raises no event and causes no redraw. Otherwise the change event
            // fires before the view updates.
            if (pageIndex != value)
            {
                pageIndex = value;

                RaiseHorzScrollPosChanged();

                ViewUpdate();
            }
        }

        internal bool NeedsVerticalScroll()
        {
            // A visible scroll bar is always reported as needed. When stateFlags key 262144 is set
            // and the bar is hidden, the answer is false.
            if (VertScrollBar.Visible)
                return true;

            if (stateFlags[262144] == false)
            {
                // Scrolling is needed if the view is not at its first position or fewer rows are
                // visible than expanded children minus one. For example, with 10 expanded children
                // and 8 visible rows, 8 < 9 returns true.
                if (DisplayRevision > 0 || GetVisibleRowCount() < Root.ExpandedChildrenCount - 1)
                    return true;

                // Otherwise the bottom edge of the last visible row is checked against the node
                // display height.
                return boundsCalculator.GetObjectBounds((Node)null, GetVisibleRowCount()).EndPos >= NodeDisplayRectangle.Height;
            }

            return false;
        }

        internal bool IsScrolling()
        {
            return VertScrollBar.IsScrolling || HorzScrollBar.IsScrolling;
        }

        /// <summary>
        /// Gets or sets the NodeVisibilityFilter function.
        /// </summary>
        /// <value></value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<Node, bool> NodeVisibilityFilter
        {
            get { return nodeFilter; }
            set
            {
                // Node visibility is invalidated only when a different delegate is assigned.
                if (nodeFilter != value)
                {
                    nodeFilter = value;

                    InvalidateNodesVisibility();
                }
            }
        }


        internal bool HasNodeControls()
        {
            return measureCache[1];
        }
        void SetHasNodeControls(bool value)
        {
            measureCache[1] = value;
        }

        internal bool HasAutoSizeControl()
        {
            return measureCache[2];
        }
        void SetHasAutoSizeControl(bool value)
        {
            measureCache[2] = value;
        }

        internal bool HasWrap()
        {
            return measureCache[4];
        }
        void SetHasWrap(bool value)
        {
            measureCache[4] = value;
        }

        internal bool UsesExpandControl()
        {
            return measureCache[8];
        }
        void SetUsesExpandControl(bool value)
        {
            measureCache[8] = value;
        }

        internal bool HasFillControl()
        {
            return measureCache[16];
        }
        void SetHasFillControl(bool value)
        {
            measureCache[16] = value;
        }

        internal bool UsesDynamicColumnSpan()
        {
            return measureCache[32];
        }
        void SetUsesDynamicColumnSpan(bool value)
        {
            measureCache[32] = value;
        }

        internal bool HasVolatileSizeControl()
        {
            return measureCache[64];
        }
        void SetHasVolatileSizeControl(bool value)
        {
            measureCache[64] = value;
        }

        internal bool HasExclusiveVisibility()
        {
            return measureCache[128];
        }
        void SetHasExclusiveVisibility(bool value)
        {
            measureCache[128] = value;
        }

        internal bool HasExtendedColumnControls()
        {
            return measureCache[2048];
        }
        void SetHasExtendedColumnControls(bool value)
        {
            measureCache[2048] = value;
        }

        internal bool IsTooltipVisible()
        {
            return stateFlags[32768];
        }

        internal bool IsSelectionLocked()
        {
            return stateFlags[256];
        }

        /// <summary>
        /// dragColumnId is a lazy cache with -1 as its empty marker. It is filled from
        /// GetBoldFontHeight on first read.
        /// </summary>
        int GetCachedNodeWidth()
        {
            if (dragColumnId == -1)
                dragColumnId = GetBoldFontHeight();

            return dragColumnId;
        }

        /// <summary>
        /// Gets the flexible treeview options.
        /// </summary>
        [Category("Behavior"), Description("Gets the treeview options.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TreeOptions Options
        {
            get { return options; }
        }

        /// <summary>
        /// Gets the treecolumns collection.
        /// </summary>
        [Category("Column"), Description("Gets the treeview column collection.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TreeColumnCollection Columns { get { return columns; } }

        /// <summary>
        /// Gets or sets the height of the column header in pixels.
        /// </summary>
        [Category("Column"), Description("Gets or sets the treeview column header height in pixels."), DefaultValue(28), Localizable(true)]
        public int ColumnHeaderHeight
        {
            // The same field is returned by GetColumnHeaderSpace when the header is shown.
            get { return defaultRowHeight; }
            set
            {
                // The display rectangle is recomputed before a view update is scheduled, so the
                // update uses the new header size. Values are not range-checked here.
                if (defaultRowHeight != value)
                {
                    defaultRowHeight = value;

                    UpdateDisplayRectangle();
                    ScheduleViewUpdate();
                }
            }
        }

        /// <summary>
        /// Gets the flexible treeview drag-and-drop options.
        /// </summary>
        [Category("Behavior"), Description("Gets the treeview drag-and-drop settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DragDropOptions DragDropOptions
        {
            get { return dragOptions; }
        }

        /// <summary>
        /// Gets the flexible treeview node control collection.
        /// </summary>
        [Category("Appearance"), Description("Gets the treeview node controls.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.NodeControlCollectionEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NodeControlCollection NodeControls
        {
            get { return nodeControls; }
        }

        /// <summary>
        /// Gets or sets height of the node in static node height mode.
        /// </summary>
        [Category("Appearance"), Description("Gets or sets the preferred height of a node row for the static node height mode."), DefaultValue(22), Localizable(true)]
        public int PreferredNodeHeight
        {
            get { return defaultIndentWidth; }
            set
            {
                // Zero or negative heights are rejected. An accepted value always schedules a view
                // update, even when it is unchanged.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("PreferredNodeHeight");

                defaultIndentWidth = value;

                ScheduleViewUpdate();
            }
        }

        /// <summary>
        /// Gets or sets the focused node style.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Category("Appearance"), Description("Gets or sets the style settings of the selected and focused node.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FocusedNodeStyle FocusedNodeStyle
        {
            get { return focusedStyle; }
            set
            {
                // Only the focused node's row is refreshed, because this style affects only that
                // node.
                if ((object)focusedStyle != (object)value)
                {
                    focusedStyle = value;

                    if (FocusedNode != null)
                        RefreshNodeRow(FocusedNode, -1);
                }
            }
        }

        /// <summary>
        /// Gets the selected node style.
        /// </summary>
        [Category("Appearance"), Description("Gets or sets the style settings of the selected node.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public SelectedNodeStyle SelectedNodeStyle
        {
            get { return selectedStyle; }
            set
            {
                // A full view update is done only when there is a selection that would show the
                // new style.
                if ((object)selectedStyle != (object)value)
                {
                    selectedStyle = value;

                    if (HasSelection)
                        ViewUpdate();
                }
            }
        }

        /// <summary>
        /// Gets the hot node style.
        /// </summary>
        [Category("Appearance"), Description("Gets or sets the style settings of the node under the mouse cursor.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public HotNodeStyle HotNodeStyle
        {
            get { return hotStyle; }
            set
            {
                // The view is redrawn only while a node is hot.
                if ((object)hotStyle != (object)value)
                {
                    hotStyle = value;

                    if (HotNode != null)
                        ViewUpdate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the path separator of the node path item.
        /// </summary>
        [Category("Appearance"), Description("Gets or sets the separator string of the node path item."), DefaultValue("\\")]
        public string PathSeparator
        {
            get { return defaultText; }
            // Stored without any redraw or event.
            set { defaultText = value; }
        }

        /// <summary>
        /// Gets or sets edit start delay. 
        /// </summary>
        [Category("Behavior"), Description("Gets or sets the delay in milliseconds after the mouse click and before the node control editor is shown."), DefaultValue(600)]
        public int EditStartDelay
        {
            get { return defaultMaxWidth; }
            set
            {
                if (defaultMaxWidth != value)
                {
                    // Negative delays are clamped to 0. For example, -50 is stored as 0.
                    if (value < 0)
                        value = 0;

                    defaultMaxWidth = value;

                    // The timer interval is updated only for positive values, because a WinForms
                    // Timer rejects an interval below 1. With a delay of 0 the timer keeps its
                    // previous interval.
                    if (value > 0)
                        animationTimer.Interval = value;
                }
            }
        }


        /// <summary>
        /// Gets the soft-selected node style.
        /// </summary>
        [Category("Appearance"), Description("Gets or sets the soft-selected node style settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public SoftSelectedNodeStyle SoftSelectedNodeStyle
        {
            get { return softSelectedStyle; }
        }

        /// <summary>
        /// Follows the ShouldSerialize naming pattern, so the designer writes out this style only
        /// when immediate soft-select is off.
        /// </summary>
        bool ShouldSerializeSoftSelectedNodeStyle()
        {
            return SoftSelectedNodeStyle.IsImmediateSoftSelect() == false;
        }
    }
}
