/*
 * Exposes the tree view's node-control and node events and keeps all of their handlers in the
 * shared eventRegistry, keyed by EventKey, instead of in delegate fields. Each public event's add
 * and remove accessors only register or unregister with that registry. The matching On... or
 * Get/Resolve method looks up the handler when the event is raised, invokes it with this as
 * sender, and does nothing when none is registered. Several raisers feed handler results back to
 * the drawing and layout code: measurement through a ref size, column span and image lookup
 * through return values.
 */
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.Events.Nodes;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Columns;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Drawing;

namespace QuataVik.FlexibleTreeView
{
	public partial class FlexibleTreeView : Control, IMessageFilter
	{
		[Description("Occurs when the node control that supports owner drawing measures own size.")]
		[Category("NodeControl")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<MeasureObjectEventArgs> MeasureNodeControl
		{
			add { eventRegistry.AddHandler(EventKey.MeasureNodeControl, value); }
			remove { eventRegistry.RemoveHandler(EventKey.MeasureNodeControl, value); }
		}
		/// <summary>
		/// Lets an owner-drawing handler replace the control's measured size. The incoming size is
		/// loaded into the args, and the handler's Size is copied back into the ref parameter
		/// afterwards. With no handler registered, the caller's size passes through untouched.
		/// </summary>
		internal void OnMeasureNodeControl(Node node, NodeControl control, DrawContext context, ref Size size)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<MeasureObjectEventArgs>>(EventKey.MeasureNodeControl);
			if (handler != null)
			{
				// measureObjectArgs is a single instance reused for every measurement, so its
				// contents are overwritten on the next call. A handler must read what it needs
				// during the call rather than keep the args object.
				measureObjectArgs.SetMeasuredSize(node, control, context, ref size);
				handler(this, measureObjectArgs);
				size = measureObjectArgs.Size;
			}
		}
		[Description("Occurs when the treeview need to paint a node control that supports owner drawing.")]
		[Category("NodeControl")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<NodeControlDrawEventArgs> PaintNodeControl
		{
			add { eventRegistry.AddHandler(EventKey.PaintNodeControl, value); }
			remove { eventRegistry.RemoveHandler(EventKey.PaintNodeControl, value); }
		}
		/// <summary>
		/// Paint handlers draw through the supplied DrawContext. Nothing is returned, so the
		/// control cannot learn whether a handler actually painted.
		/// </summary>
		internal void OnPaintNodeControl(Node node, NodeControl control, DrawContext context)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<NodeControlDrawEventArgs>>(EventKey.PaintNodeControl);
			if (handler != null)
			{
				// nodeControlDrawArgs is likewise reused across paints and re-initialised for each
				// node and control, which avoids allocating during drawing.
				nodeControlDrawArgs.Initialize(node, control, context);
				handler(this, nodeControlDrawArgs);
			}
		}
		[Description("Occurs when the treeview filters node controls within a node.")]
		[Category("NodeControl")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<FilterNodeControlEventArgs> FilterNodeControl
		{
			add { eventRegistry.AddHandler(EventKey.FilterNodeControl, value); }
			remove { eventRegistry.RemoveHandler(EventKey.FilterNodeControl, value); }
		}

		[Description("Occurs when a link in the node control's HTML text has been clicked.")]
		[Category("NodeControl")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<LinkEventArgs> LinkClicked
		{
			add { eventRegistry.AddHandler(EventKey.LinkClicked, value); }
			remove { eventRegistry.RemoveHandler(EventKey.LinkClicked, value); }
		}
		/// <summary>
		/// Links inside a node control carry a node and control but no column.
		/// </summary>
		internal void OnLinkClicked(Node node, NodeControl control, string link)
		{
			OnLinkClicked(node, control, null, link);
		}
		/// <summary>
		/// Links in a column header carry only the column, with null node and control, so a handler
		/// tells the two sources apart by which values are set.
		/// </summary>
		internal void OnLinkClicked(TreeColumn column, string link)
		{
			OnLinkClicked(null, null, column, link);
		}

		private void OnLinkClicked(Node node, NodeControl control, TreeColumn column, string link)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<LinkEventArgs>>(EventKey.LinkClicked);
			if (handler != null)
			{
				// Unlike the measure and paint args, link args are allocated per click, so a
				// handler may keep them.
				var args = new LinkEventArgs(node, control, column, link);
				handler(this, args);
			}
		}
		[Description("Occurs when a node control need to span columns and columns dynamic span mode is enabled.")]
		[Category("NodeControl")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<NodeControlColumnSpanEventArgs> NodeControlColumnSpan
		{
			add { eventRegistry.AddHandler(EventKey.NodeControlColumnSpan, value); }
			remove { eventRegistry.RemoveHandler(EventKey.NodeControlColumnSpan, value); }
		}
		/// <summary>
		/// Works out how many columns a node control spans. A registered handler decides through
		/// fresh args; otherwise the control's own ColumnSpan is used.
		/// </summary>
		internal int GetColumnSpan(Node node, NodeControl control)
		{
			int span;
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<NodeControlColumnSpanEventArgs>>(EventKey.NodeControlColumnSpan);
			if (handler != null)
			{
				var args = new NodeControlColumnSpanEventArgs(node, control);
				handler(this, args);
				span = args.ColumnSpan;
			}
			else
			{
				span = control.ColumnSpan;
			}
			// Values below -1 are clamped to 0, while -1 and all non-negative values pass through
			// unchanged. For example, -5 yields 0, -1 stays -1 and 3 stays 3.
			if (span < -1) return 0;
			return span;
		}
		[Description("Occurs when treeview needs to display an image either in a node or node control.")]
		[Category("NodeControl")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<ResolveNodeImageEventArgs> GetDynamicImage
		{
			add { eventRegistry.AddHandler(EventKey.GetDynamicImage, value); }
			remove { eventRegistry.RemoveHandler(EventKey.GetDynamicImage, value); }
		}
		/// <summary>
		/// Returns null when no handler is registered. Otherwise it returns whatever the handler
		/// stored in args.Image for this image name and node.
		/// </summary>
		internal Image ResolveNodeImage(string imageName, Node node)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<ResolveNodeImageEventArgs>>(EventKey.GetDynamicImage);
			if (handler == null)
			{
				return null;
			}
			// Args are built only after a handler is found, so image lookups cost no allocation
			// when the event is unused.
			var args = new ResolveNodeImageEventArgs(imageName, node);
			handler(this, args);
			return args.Image;
		}
		[Description("Occurs when a button that's handled by the NodeButton node control has been clicked.")]
		[Category("NodeControl")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<NodeControlEventArgs> NodeButtonClicked
		{
			add { eventRegistry.AddHandler(EventKey.NodeButtonClicked, value); }
			remove { eventRegistry.RemoveHandler(EventKey.NodeButtonClicked, value); }
		}

		internal void OnNodeButtonClicked(Node node, NodeControl control)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<NodeControlEventArgs>>(EventKey.NodeButtonClicked);
			if (handler != null)
			{
				var args = new NodeControlEventArgs(node, control);
				handler(this, args);
			}
		}
		[Description("Occurs when the node Node.CheckState property is changing.")]
		[Category("Node")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<NodeCheckStateChangingEventArgs> NodeCheckStateChanging
		{
			add { eventRegistry.AddHandler(EventKey.NodeCheckStateChanging, value); }
			remove { eventRegistry.RemoveHandler(EventKey.NodeCheckStateChanging, value); }
		}
		/// <summary>
		/// The caller builds and keeps the args object. Any values handlers set on it therefore
		/// remain visible to the caller once this returns, and that is how a handler's response to
		/// the pending change gets back to the caller.
		/// </summary>
		internal void OnNodeCheckStateChanging(NodeCheckStateChangingEventArgs args)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<NodeCheckStateChangingEventArgs>>(EventKey.NodeCheckStateChanging);
			if (handler != null)
			{
				handler(this, args);
			}
		}
		[Description("Occurs after the node CheckState property has changed.")]
		[Category("Node")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<Node> NodeCheckStateChanged
		{
			add { eventRegistry.AddHandler(EventKey.NodeCheckStateChanged, value); }
			remove { eventRegistry.RemoveHandler(EventKey.NodeCheckStateChanged, value); }
		}
		/// <summary>
		/// Handlers receive the node itself as the event argument, with no EventArgs wrapper.
		/// </summary>
		internal void OnNodeCheckStateChanged(Node node)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<Node>>(EventKey.NodeCheckStateChanged);
			if (handler != null)
			{
				handler(this, node);
			}
		}
		[Description("Occurs prior to a node expanding. The expansion could be canceled.")]
		[Category("Node")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<NodeExpandingEventArgs> NodeExpanding
		{
			add { eventRegistry.AddHandler(EventKey.NodeExpanding, value); }
			remove { eventRegistry.RemoveHandler(EventKey.NodeExpanding, value); }
		}
		/// <summary>
		/// As with check-state changing, the caller supplies the args and can inspect what handlers
		/// set on them after this call, before it goes on to expand.
		/// </summary>
		private void OnNodeExpanding(NodeExpandingEventArgs args)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<NodeExpandingEventArgs>>(EventKey.NodeExpanding);
			if (handler != null)
			{
				handler(this, args);
			}
		}
		[Description("Occurs after the node has been expanded or collapsed.")]
		[Category("Node")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<Node> NodeExpanded
		{
			add { eventRegistry.AddHandler(EventKey.NodeExpanded, value); }
			remove { eventRegistry.RemoveHandler(EventKey.NodeExpanded, value); }
		}
		/// <summary>
		/// This is raised with just the node, so the handler reads the node's current state to tell
		/// an expansion from a collapse.
		/// </summary>
		private void OnNodeExpanded(Node node)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<Node>>(EventKey.NodeExpanded);
			if (handler != null)
			{
				handler(this, node);
			}
		}
		[Description("Occurs after a new node has been inserted into the treeview.")]
		[Category("Node")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<Node> NodeInserted
		{
			add { eventRegistry.AddHandler(EventKey.NodeInserted, value); }
			remove { eventRegistry.RemoveHandler(EventKey.NodeInserted, value); }
		}
		/// <summary>
		/// This is private, so only code inside this class raises the insertion notification,
		/// passing the inserted node directly.
		/// </summary>
		private void OnNodeInserted(Node node)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<Node>>(EventKey.NodeInserted);
			if (handler != null)
			{
				handler(this, node);
			}
		}
		[Description("Occurs after a new node has been removed from the treeview.")]
		[Category("Node")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<Node> NodeRemoved
		{
			add { eventRegistry.AddHandler(EventKey.NodeRemoved, value); }
			remove { eventRegistry.RemoveHandler(EventKey.NodeRemoved, value); }
		}

		/// <summary>
		/// The removed node is handed to handlers as is, letting them read it after it has left the
		/// tree.
		/// </summary>
		private void OnNodeRemoved(Node node)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<Node>>(EventKey.NodeRemoved);
			if (handler != null)
			{
				handler(this, node);
			}
		}
		[Description("Occurs when the node index within current parent node has changed.")]
		[Category("Node")]
		[TreeviewPersonalEvent]
		public event TreeEventHandler<NodeIndexChangedEventArgs> NodeIndexChanged
		{
			add { eventRegistry.AddHandler(EventKey.NodeIndexChanged, value); }
			remove { eventRegistry.RemoveHandler(EventKey.NodeIndexChanged, value); }
		}
		/// <summary>
		/// Bundles the node with its old and new positions within its parent into fresh args. For
		/// example, moving a node from index 2 to 0 gives handlers oldIndex 2 and newIndex 0.
		/// </summary>
		internal void OnNodeIndexChanged(Node node, int oldIndex, int newIndex)
		{
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<NodeIndexChangedEventArgs>>(EventKey.NodeIndexChanged);
			if (handler != null)
			{
				var args = new NodeIndexChangedEventArgs(node, oldIndex, newIndex);
				handler(this, args);
			}
		}
	}
}
