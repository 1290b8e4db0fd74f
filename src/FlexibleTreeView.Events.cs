/*
 * Declares the tree view's public events and the internal helpers that raise them. Handlers are
 * not kept in compiler-generated delegate fields but in a keyed registry, so every add and remove
 * accessor passes through eventRegistry with its EventKey. The raise helpers resolve the delegate
 * for a key, do nothing extra when none is found, and otherwise fill event args, invoke the
 * handler and hand the outcome back to the caller as a cancel flag, fetched value, formatted
 * string or adjusted size. Several helpers reuse shared args instances (nodeControlValueArgs,
 * measureObjectArgs, nodeControlDrawArgs) instead of allocating per call, so a handler that keeps
 * one after returning sees it re-initialized by the next call.
 */
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.Events.Nodes;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Events;

namespace QuataVik.FlexibleTreeView
{
    public partial class FlexibleTreeView : Control, IMessageFilter
    {

        /// <summary>
        /// The Description and Category attributes are read by the Windows Forms designer to label
        /// and group the event in the property grid.
        /// </summary>
        [Description("Occurs after a new column has been added into the treeview."), Category("Column")]
        [TreeviewPersonalEvent]
        public event ColumnActionEventHandler ColumnInserted
        {
            // Subscribing stores the delegate in the registry under this event's key, and
            // unsubscribing removes it under the same key, so every accessor pair must use one
            // matching EventKey or handlers would be added and removed from different slots.
            add { eventRegistry.AddHandler(EventKey.ColumnInserted, value); }
            remove { eventRegistry.RemoveHandler(EventKey.ColumnInserted, value); }
        }

        [Description("Occurs after a column has been removed from the treeview."), Category("Column")]
        [TreeviewPersonalEvent]
        public event ColumnActionEventHandler ColumnRemoved
        {
            add { eventRegistry.AddHandler(EventKey.ColumnRemoved, value); }
            remove { eventRegistry.RemoveHandler(EventKey.ColumnRemoved, value); }
        }
        
        [Description("Occurs when the column's TreeColumn.SortOrder property is changing."), Category("Column")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<ColumnSortOrderChangingEventArgs> ColumnSortOrderChanging
        {
            add { eventRegistry.AddHandler(EventKey.ColumnSortOrderChanging, value); }
            remove { eventRegistry.RemoveHandler(EventKey.ColumnSortOrderChanging, value); }
        }

        [Description("Occurs after the column's sort order has changed."), Category("Column")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<ColumnSortOrderChangedEventArgs> ColumnSortOrderChanged
        {
            add { eventRegistry.AddHandler(EventKey.ColumnSortOrderChanged, value); }
            remove { eventRegistry.RemoveHandler(EventKey.ColumnSortOrderChanged, value); }
        }
        
        [Description("Occurs after the column width has changed."), Category("Column")]
        [TreeviewPersonalEvent]
        public event ColumnActionEventHandler ColumnWidthChanged
        {
            add { eventRegistry.AddHandler(EventKey.ColumnWidthChanged, value); }
            remove { eventRegistry.RemoveHandler(EventKey.ColumnWidthChanged, value); }
        }

        [Description("Occurs after the column visibility has changed."), Category("Column")]
        [TreeviewPersonalEvent]
        public event ColumnActionEventHandler ColumnVisibilityChanged
        {
            add { eventRegistry.AddHandler(EventKey.ColumnVisibilityChanged, value); }
            remove { eventRegistry.RemoveHandler(EventKey.ColumnVisibilityChanged, value); }
        }


        [Description("Occurs when the column index is changing."), Category("Column")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<ColumnIndexChangingEventArgs> ColumnIndexChanging
        {
            add { eventRegistry.AddHandler(EventKey.ColumnIndexChanging, value); }
            remove { eventRegistry.RemoveHandler(EventKey.ColumnIndexChanging, value); }
        }
        /// <summary>
        /// Asks subscribers whether a column may move, returning true when a handler set Cancel;
        /// with no handler it returns false, meaning the move goes ahead. The old index is read
        /// from column.Index here, so this must run before the index is changed: a column at 2
        /// being moved to 5 yields args carrying 2 and 5.
        /// </summary>
        internal bool RaiseColumnIndexChanging(TreeColumn column, int newIndex)
        {
            // ResolveHandler yields null when nothing is registered for the key, which is why each
            // helper tests the result before building any args.
            var projected = eventRegistry.ResolveHandler<TreeEventHandler<ColumnIndexChangingEventArgs>>(EventKey.ColumnIndexChanging);
            if (projected != null)
            {
                var e = new ColumnIndexChangingEventArgs(column, column.Index, newIndex);
                projected.Invoke(this, e);
                return e.Cancel;
            }
            return false;
        }


        [Description("Occurs after the column's index has changed."), Category("Column")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<ColumnIndexChangedEventArgs> ColumnIndexChanged
        {
            add { eventRegistry.AddHandler(EventKey.ColumnIndexChanged, value); }
            remove { eventRegistry.RemoveHandler(EventKey.ColumnIndexChanged, value); }
        }


        #region Nodes events

        /// <summary>
        /// This event occurs after two nodes is in the process of comparison for their sorting.
        /// </summary>
        /// <remarks>This is most useful for programmers to sort some nodes by a specific sort.</remarks>
        [Description("Occurs when the treeview is sorting nodes, just after two nodes has been compared to allow to change the compare result and change nodes position."), Category("Sorting")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<NodeCompareEventArgs> NodePostCompareAudit
        {
            add { eventRegistry.AddHandler(EventKey.NodePostCompareAudit, value); }
            remove { eventRegistry.RemoveHandler(EventKey.NodePostCompareAudit, value); }
        }

        /// <summary>
        /// Gives the sorting code the post-compare handler only while bit 0x2000000 of stateFlags
        /// is set; otherwise it returns null even if a handler is registered, so callers can skip
        /// the per-comparison event entirely with one null check.
        /// </summary>
        internal TreeEventHandler<NodeCompareEventArgs> GetNodePostCompareHandler()
        {
            if (stateFlags[0x2000000UL])
            {
                return eventRegistry.ResolveHandler<TreeEventHandler<NodeCompareEventArgs>>(EventKey.NodePostCompareAudit);
            }
            return null;
        }

        #endregion


        #region Drag and Drop events

        /// <summary>
        /// Occurs when the user is starting a drag operation.
        /// </summary>
        [Description("Occurs when the node drag-and-drop operation starting."), Category("Drag and Drop")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<DragStartingEventArgsEx> DragStarting
        {
            add { eventRegistry.AddHandler(EventKey.DragStarting, value); }
            remove { eventRegistry.RemoveHandler(EventKey.DragStarting, value); }
        }
        /// <summary>
        /// Always returns the args object, whether or not a handler ran, so the caller reads the
        /// handler's decisions from it; with no subscriber the caller simply gets back the button,
        /// nodes and effect it passed in.
        /// </summary>
        private DragStartingEventArgsEx RaiseDragStarting(MouseButtons button, List<Node> nodes, DragDropEffects effect)
        {
            DragStartingEventArgsEx e = new DragStartingEventArgsEx(button, nodes, effect);
            // The null-conditional invoke lets the args be built unconditionally while still
            // tolerating an empty registry slot.
            eventRegistry.ResolveHandler<TreeEventHandler<DragStartingEventArgsEx>>(EventKey.DragStarting)?.Invoke(this, e);
            return e;
        }


        /// <summary>
        /// Occurs when the system query for what image to show during drag-and-drop when the drag-and-drop start.
        /// </summary>
        [Description("Occurs when the treeview need a drag-and-drop image to show near the mouse cursor."), Category("Drag and Drop")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<ResolveImageEventArgs> DragGetImage
        {
            add { eventRegistry.AddHandler(EventKey.DragGetImage, value); }
            remove { eventRegistry.RemoveHandler(EventKey.DragGetImage, value); }
        }

        /// <summary>
        /// Occurs when the system query for what image to show during drag-and-drop using the node controls when the drag-and-drop start.
        /// </summary>
        [Description("Occurs when the treeview starts the drag-and-drop and need to show a thumbnail image near the mouse cursor with node controls of the nodes being dragged."), Category("Drag and Drop")]
        [TreeviewPersonalEvent]
        public event FilterDragNodeControlEventHandler FilterDragNodeControl
        {
            add { eventRegistry.AddHandler(EventKey.FilterDragNodeControl, value); }
            remove { eventRegistry.RemoveHandler(EventKey.FilterDragNodeControl, value); }
        }

        #endregion

        #region NodeControl events (most important events)

        /// <summary>
        /// Occurs when the node control must get the value from a node field.
        /// </summary>
        [Description("Occurs when a bindable node control has the VirtualMode property enabled and requests the node's field value."), Category("NodeControl")]
        [TreeviewPersonalEvent]
        public event NodeControlValueGetEventHandler NodeControlValueGet
        {
            add { eventRegistry.AddHandler(EventKey.NodeControlValueGet, value); }
            remove { eventRegistry.RemoveHandler(EventKey.NodeControlValueGet, value); }
        }
        /// <summary>
        /// Fetches a node field's value for a virtual-mode node control from the subscriber. The
        /// handler's bool return decides success: true copies the args' Value out, while no handler
        /// or a false return sets value to null and returns false, so the caller knows to fall
        /// back.
        /// </summary>
        internal bool GetNodeControlValue(Node node, NodeControl control, string field, out object value)
        {
            var projected = eventRegistry.ResolveHandler<NodeControlValueGetEventHandler>(EventKey.NodeControlValueGet);
            if (projected != null)
            {
                // The shared args instance is re-initialized with this call's node, control and
                // field before invocation so nothing from a previous get or set leaks into the
                // handler.
                nodeControlValueArgs.Initialize(node, control, field);
                if (projected(this, nodeControlValueArgs))
                {
                    value = nodeControlValueArgs.Value;
                    return true;
                }
            }
            value = null;
            return false;
        }


        /// <summary>
        /// Occurs when the node control must set the value into a node field.
        /// </summary>
        [Description("Occurs when a bindable node control has the BindableControl.VirtualMode property enabled and changes the need to save a node's field value."), Category("NodeControl")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<NodeControlValueEventArgs> NodeControlValueSet
        {
            add { eventRegistry.AddHandler(EventKey.NodeControlValueSet, value); }
            remove { eventRegistry.RemoveHandler(EventKey.NodeControlValueSet, value); }
        }
        /// <summary>
        /// Pushes an edited value back to the subscriber for a virtual-mode node control; when no
        /// handler is registered the call does nothing and the value is not stored anywhere by this
        /// method.
        /// </summary>
        internal void SetNodeControlValue(Node node, NodeControl control, string field, object value)
        {
            var projected = eventRegistry.ResolveHandler<TreeEventHandler<NodeControlValueEventArgs>>(EventKey.NodeControlValueSet);
            if (projected != null)
            {
                nodeControlValueArgs.Initialize(node, control, field);
                // Value is assigned after Initialize, so the new value is what the handler sees
                // regardless of what Initialize does to Value.
                nodeControlValueArgs.Value = value;
                projected(this, nodeControlValueArgs);
            }
        }


        /// <summary>
        /// Occurs when a node control need to format and display the bound data but does not have a custom display format specified in the BindableControl.DisplayFormat or BindableControl.DisplayMember property.
        /// </summary>
        [Description("Occurs when a node control need to format and display the bound data and doesn't have a custom display format specified in the DisplayFormat property."), Category("NodeControl")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<FormatValueEventArgs> NodeControlFormatValue
        {
            add { eventRegistry.AddHandler(EventKey.NodeControlFormatValue, value); }
            remove { eventRegistry.RemoveHandler(EventKey.NodeControlFormatValue, value); }
        }
        /// <summary>
        /// Lets a subscriber format a bound value for display. Unlike the value get and set helpers
        /// it allocates fresh args per call. Success depends only on FormattedValue being non-null
        /// after the handler runs, so an empty string counts as a result; if the handler leaves it
        /// null the method returns false and formattedValue is null.
        /// </summary>
        internal bool FormatNodeControlValue(Node node, NodeControl control, string field, object value, out string formattedValue)
        {
            var projected = eventRegistry.ResolveHandler<TreeEventHandler<FormatValueEventArgs>>(EventKey.NodeControlFormatValue);
            if (projected != null)
            {
                // The value to format is placed on the args before invocation, while
                // FormattedValue starts unset so a handler that ignores the call leaves it null.
                var e = new FormatValueEventArgs(node, control, field) { Value = value };
                projected(this, e);
                if (e.FormattedValue != null)
                {
                    formattedValue = e.FormattedValue;
                    return true;
                }
            }
            formattedValue = null;
            return false;
        }
        #endregion

        #region NodeControl measuring and drawing events

        /// <summary>
        /// Occurs when the node control measures the custom area of several node controls derived from NodeExpandable.
        /// </summary>
        [Description("Occurs when the NodeExpandablePanel node control measures the custom area size under a title."), Category("NodeControl")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<MeasureObjectEventArgs> MeasureNodeControlCustomArea
        {
            add { eventRegistry.AddHandler(EventKey.MeasureNodeControlCustomArea, value); }
            remove { eventRegistry.RemoveHandler(EventKey.MeasureNodeControlCustomArea, value); }
        }
        /// <summary>
        /// Lets a subscriber resize the custom area of an expandable node control. The proposed
        /// size goes into the shared args by ref, the handler may change the args' Size, and that
        /// size is copied back into the caller's variable; for example a proposed 100x40 that the
        /// handler changes to 100x80 reaches the caller as 100x80. Without a handler the size is
        /// left untouched.
        /// </summary>
        internal void MeasureCustomArea(Node node, ExpandableControl control, DrawContext context, ref Size proposedAreaSize)
        {
            var projected = eventRegistry.ResolveHandler<TreeEventHandler<MeasureObjectEventArgs>>(EventKey.MeasureNodeControlCustomArea);
            if (projected != null)
            {
                // The size is passed by ref into the args so the handler starts from the caller's
                // proposal rather than a default.
                measureObjectArgs.SetMeasuredSize(node, control, context, ref proposedAreaSize);
                projected(this, measureObjectArgs);
                proposedAreaSize = measureObjectArgs.Size;
            }
        }


        /// <summary>
        /// Occurs when the <see cref="NodeExpandablePanel"/> node control paints the custom area under a title.
        /// </summary>
        [Description("Occurs when the NodeExpandablePanel node control paints the custom area under a title."), Category("NodeControl")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<NodeControlDrawEventArgs> PaintNodeControlCustomArea
        {
            add { eventRegistry.AddHandler(EventKey.PaintNodeControlCustomArea, value); }
            remove { eventRegistry.RemoveHandler(EventKey.PaintNodeControlCustomArea, value); }
        }
        /// <summary>
        /// Forwards painting of an expandable node control's custom area to the subscriber using
        /// the shared draw args; when no handler is registered nothing is drawn by this method.
        /// </summary>
        internal void PaintCustomArea(Node node, ExpandableControl control, DrawContext context)
        {
            var projected = eventRegistry.ResolveHandler<TreeEventHandler<NodeControlDrawEventArgs>>(EventKey.PaintNodeControlCustomArea);
            if (projected != null)
            {
                // Initialize refreshes the reused args with the current node, control and draw
                // context before each paint, since the same instance serves every node.
                nodeControlDrawArgs.Initialize(node, control, context);
                projected(this, nodeControlDrawArgs);
            }
        }
        #endregion
    }
}
