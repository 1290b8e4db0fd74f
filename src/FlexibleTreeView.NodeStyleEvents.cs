/*
 * Exposes node styling, row and summary painting, editing and combo-box item events, and raises
 * them for the rest of the control. Each event's add and remove accessors store handlers in the
 * shared eventRegistry under an EventKey, and each Raise method resolves the handler under the
 * same key. If one is registered, the method fills an event-args object, invokes the handler, then
 * copies the results back to the caller through a ref parameter or a return value. With no
 * handler, every method leaves its ref values unchanged and returns a default that lets normal
 * behaviour proceed.
 */
using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events.Nodes;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.Events.Summaries;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Summaries.Items;
using QuataVik.FlexibleTreeView.Themes;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace QuataVik.FlexibleTreeView
{
	public partial class FlexibleTreeView : Control, IMessageFilter
	{
		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		[Description("Occurs when the treeview's VirtualNodeStyle option is enabled and a node requests the font to display some text data.")]
		[Category("Node")]
		public event TreeEventHandler<NodeFontEventArgs> NodeStyleGetFont
		{
			add
			{
				// Handlers are kept in eventRegistry rather than in a compiler-generated field, so
				// adding and removing go through the registry keyed by EventKey.NodeStyleGetFont,
				// and the matching Raise method must resolve with the same key.
				this.eventRegistry.AddHandler(EventKey.NodeStyleGetFont, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.NodeStyleGetFont, value);
			}
		}

		/// <summary>
		/// Lets a subscriber override the font for a node and node control; the caller's font goes
		/// in and whatever the handler leaves in the args comes back out.
		/// </summary>
		internal void RaiseNodeStyleGetFont(Nodes.Node node, NodeControls.NodeControl nodeControl, ref Font font)
		{
			// A null result means nobody subscribed, in which case font stays exactly as the
			// caller passed it.
			TreeEventHandler<NodeFontEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<NodeFontEventArgs>>(EventKey.NodeStyleGetFont);
			if (treeEventHandler != null)
			{
				// The same nodeFontArgs instance is reinitialized on every raise instead of
				// allocating a new one, so a handler that keeps a reference to it will see its
				// values overwritten by the next raise.
				this.nodeFontArgs.Initialize(node, nodeControl, font);
				treeEventHandler(this, this.nodeFontArgs);
				// If several handlers are attached, the multicast delegate runs them in order on
				// the same args, so the font read here is the one set by the last handler that
				// wrote it.
				font = this.nodeFontArgs.Font;
			}
		}

		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		[Description("Occurs when the treeview's VirtualNodeStyle option is enabled and a node requests the color to display some data.")]
		[Category("Node")]
		public event TreeEventHandler<QuataVik.FlexibleTreeView.Events.Nodes.NodeColorEventArgs> NodeStyleGetColor
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.NodeStyleGetColor, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.NodeStyleGetColor, value);
			}
		}

		/// <summary>
		/// Same pattern as the font request, for a colour of the given colorType; color is replaced
		/// only when a handler is registered.
		/// </summary>
		internal void RaiseNodeStyleGetColor(Nodes.Node node, NodeControls.NodeControl nodeControl, QuataVik.FlexibleTreeView.Themes.eColor colorType, ref Color color)
		{
			TreeEventHandler<NodeColorEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<NodeColorEventArgs>>(EventKey.NodeStyleGetColor);
			if (treeEventHandler != null)
			{
				// The shared nodeColorArgs object is reused across raises, like nodeFontArgs, and
				// is seeded with the current colour so that a handler that does nothing returns it
				// unchanged.
				this.nodeColorArgs.Initialize(node, nodeControl, colorType, ref color);
				treeEventHandler(this, this.nodeColorArgs);
				color = this.nodeColorArgs.Color;
			}
		}

		[Description("Occurs when treeview's VirtualNodeStyle option is enabled and a node requests the color gradient to display some area.")]
		[Category("Node")]
		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		public event TreeEventHandler<NodeColorGradientEventArgs> NodeStyleGetColorGradient
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.NodeStyleGetColorGradient, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.NodeStyleGetColorGradient, value);
			}
		}

		/// <summary>
		/// Unlike the font and colour requests, this returns the gradient instead of using a ref
		/// parameter, and gives null when no handler is registered.
		/// </summary>
		internal ColorGradient RaiseNodeStyleGetColorGradient(Nodes.Node node, QuataVik.FlexibleTreeView.Themes.eColorGradient gradientType)
		{
			TreeEventHandler<NodeColorGradientEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<NodeColorGradientEventArgs>>(EventKey.NodeStyleGetColorGradient);
			if (treeEventHandler != null)
			{
				// The gradient is seeded with null, so a handler that does not set Gradient also
				// yields null; callers must treat null as "no override" in both cases.
				this.nodeColorGradientEventArgs.Initialize(node, gradientType, null);
				treeEventHandler(this, this.nodeColorGradientEventArgs);
				// The shared nodeColorGradientEventArgs instance is handed back only through its
				// Gradient value, so a later raise cannot change what this call returned.
				return this.nodeColorGradientEventArgs.Gradient;
			}
			return null;
		}

		[Category("Node")]
		[Description("Occurs when treeview is sorting nodes, GroupsAlwaysOnTop property is enabled and the treeview need to know which node to put on top.")]
		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		public event TreeEventHandler<GroupNodeEventArgs> IsGroupNodes
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.IsGroupNodes, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.IsGroupNodes, value);
			}
		}

		/// <summary>
		/// Returns a delegate for the group-ordering callback instead of raising it, so the caller
		/// can invoke it repeatedly, for example during a sort, without resolving the registry each
		/// time.
		/// </summary>
		internal TreeEventHandler<GroupNodeEventArgs> GetIsGroupNodesHandler()
		{
			// Only the first entry of the invocation list is returned, so when several handlers
			// are subscribed just the earliest one is used; the null-conditional gives null when
			// none is registered.
			return (TreeEventHandler<GroupNodeEventArgs>)this.eventRegistry.ResolveHandler<TreeEventHandler<GroupNodeEventArgs>>(EventKey.IsGroupNodes)?.GetInvocationList()[0];
		}

		[Description("Occurs when treeview paints the node row background.")]
		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		[Category("Node")]
		public event TreeEventHandler<PaintRowBackgroundEventArgs> PaintRowBackground
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.PaintRowBackground, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.PaintRowBackground, value);
			}
		}

		/// <summary>
		/// Returns true when a handler marked the row background as handled; with no handler, or
		/// when Handled stays false, the result is false.
		/// </summary>
		private bool RaisePaintRowBackground(Nodes.Node node, QuataVik.FlexibleTreeView.Drawing.DrawContext context)
		{
			TreeEventHandler<PaintRowBackgroundEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<PaintRowBackgroundEventArgs>>(EventKey.PaintRowBackground);
			if (treeEventHandler != null)
			{
				// A fresh args object is created per row, unlike the style requests, so each paint
				// call gets its own Handled flag starting from the args' default.
				PaintRowBackgroundEventArgs paintRowBackgroundEventArgs = new PaintRowBackgroundEventArgs(node, context);
				treeEventHandler(this, paintRowBackgroundEventArgs);
				return paintRowBackgroundEventArgs.Handled;
			}
			return false;
		}

		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		[Category("Edit")]
		[Description("Occurs before the node edit starts.")]
		public event TreeEventHandler<NodeEditingEventArgs> NodeEditing
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.NodeEditing, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.NodeEditing, value);
			}
		}

		/// <summary>
		/// Returns whether editing may proceed; the order of arguments here is nodeControl then
		/// node, while the args constructor takes node first.
		/// </summary>
		internal bool RaiseNodeEditing(NodeControls.NodeControl nodeControl, Nodes.Node node)
		{
			TreeEventHandler<NodeEditingEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<NodeEditingEventArgs>>(EventKey.NodeEditing);
			if (treeEventHandler != null)
			{
				NodeEditingEventArgs nodeEditingEventArgs = new NodeEditingEventArgs(node, nodeControl);
				treeEventHandler(this, nodeEditingEventArgs);
				// A handler vetoes the edit by setting Cancel; the result is inverted so true
				// means "go ahead".
				return !nodeEditingEventArgs.Cancel;
			}
			// With no subscriber the edit is always allowed.
			return true;
		}

		[Category("Edit")]
		[Description("Occurs after the node edit has been completed.")]
		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		public event TreeEventHandler<NodeEditedEventArgs> NodeEdited
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.NodeEdited, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.NodeEdited, value);
			}
		}

		/// <summary>
		/// Notification only: the old and new values are passed through and nothing the handler
		/// changes is read back.
		/// </summary>
		internal void RaiseNodeEdited(NodeControls.NodeControl nodeControl, Nodes.Node node, object oldValue, object newValue)
		{
			TreeEventHandler<NodeEditedEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<NodeEditedEventArgs>>(EventKey.NodeEdited);
			if (treeEventHandler != null)
			{
				treeEventHandler(this, new NodeEditedEventArgs(node, nodeControl, oldValue, newValue));
			}
		}

		[Description("Occurs when the node's edit control validates an edit value.")]
		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		[Category("Edit")]
		public event TreeEventHandler<NodeControlEditValidateEventArgs> NodeEditValidate
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.NodeEditValidate, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.NodeEditValidate, value);
			}
		}

		/// <summary>
		/// Returns true when the new value is accepted; a handler rejects it by setting Cancel, and
		/// with no handler every value is accepted.
		/// </summary>
		internal bool RaiseNodeEditValidate(NodeControls.NodeControl nodeControl, Nodes.Node node, object oldValue, object newValue)
		{
			TreeEventHandler<NodeControlEditValidateEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<NodeControlEditValidateEventArgs>>(EventKey.NodeEditValidate);
			if (treeEventHandler != null)
			{
				NodeControlEditValidateEventArgs nodeControlEditValidateEventArgs = new NodeControlEditValidateEventArgs(nodeControl, node, oldValue, newValue);
				// Cancel is set to false explicitly before the handler runs, so acceptance is the
				// starting state whatever the args constructor sets.
				nodeControlEditValidateEventArgs.Cancel = false;
				treeEventHandler(this, nodeControlEditValidateEventArgs);
				return !nodeControlEditValidateEventArgs.Cancel;
			}
			return true;
		}

		[Description("Occurs after the node editor control was shown.")]
		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		[Category("Edit")]
		public event TreeEventHandler<NodeEditorEventArgs> NodeEditorShown
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.NodeEditorShown, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.NodeEditorShown, value);
			}
		}

		/// <summary>
		/// Notification only, with a new args object per call and nothing read back.
		/// </summary>
		internal void RaiseNodeEditorShown(Nodes.Node node, NodeControls.NodeControl nodeControl, Components.Editors.IEditorControl editor)
		{
			TreeEventHandler<NodeEditorEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<NodeEditorEventArgs>>(EventKey.NodeEditorShown);
			if (treeEventHandler != null)
			{
				treeEventHandler(this, new NodeEditorEventArgs(node, nodeControl, editor));
			}
		}

		[Description("Occurs after the node editor control was shown.")]
		[Category("Edit")]
		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		public event TreeEventHandler<NodeEditorAdjustEventArgs> NodeEditorAdjust
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.NodeEditorAdjust, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.NodeEditorAdjust, value);
			}
		}

		/// <summary>
		/// Gives a handler a chance to move the editor before it is placed; location carries the
		/// proposed position in and the possibly adjusted one out.
		/// </summary>
		internal bool RaiseNodeEditorAdjust(Nodes.Node node, NodeControls.NodeControl nodeControl, Components.Editors.IEditorControl editor, ref System.Drawing.Point location)
		{
			TreeEventHandler<NodeEditorAdjustEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<NodeEditorAdjustEventArgs>>(EventKey.NodeEditorAdjust);
			if (treeEventHandler != null)
			{
				NodeEditorAdjustEventArgs nodeEditorAdjustEventArgs = new NodeEditorAdjustEventArgs(node, nodeControl, editor, location);
				treeEventHandler(this, nodeEditorAdjustEventArgs);
				// location is copied back whether or not Handled was set, so a handler can
				// reposition the editor without claiming to have handled it.
				location = nodeEditorAdjustEventArgs.EditorLocation;
				// The Handled flag is returned separately from the location so the caller can tell
				// the two outcomes apart; with no handler the result is false and location is
				// untouched.
				return nodeEditorAdjustEventArgs.Handled;
			}
			return false;
		}

		[Description("Occurs after the node editor control was hidden.")]
		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		[Category("Edit")]
		public event TreeEventHandler<NodeEditorEventArgs> NodeEditorHidden
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.NodeEditorHidden, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.NodeEditorHidden, value);
			}
		}

		/// <summary>
		/// Mirror of RaiseNodeEditorShown for the moment the editor is hidden; the same
		/// NodeEditorEventArgs type is used for both events.
		/// </summary>
		internal void RaiseNodeEditorHidden(Nodes.Node node, NodeControls.NodeControl nodeControl, Components.Editors.IEditorControl editor)
		{
			TreeEventHandler<NodeEditorEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<NodeEditorEventArgs>>(EventKey.NodeEditorHidden);
			if (treeEventHandler != null)
			{
				treeEventHandler(this, new NodeEditorEventArgs(node, nodeControl, editor));
			}
		}

		[Description("Occurs when the combo box editor control requests a dropdown items list.")]
		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		[Category("Edit")]
		public event TreeEventHandler<NodeComboBoxGetItemsEventArgs> NodeComboBoxGetItems
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.NodeComboBoxGetItems, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.NodeComboBoxGetItems, value);
			}
		}

		/// <summary>
		/// items is passed by ref so a handler can either fill the list it was given or assign a
		/// different list to Items, which then replaces the caller's reference.
		/// </summary>
		internal void RaiseNodeComboBoxGetItems(Nodes.Node node, NodeControls.NodeComboBox comboBox, ref System.Collections.IList items)
		{
			TreeEventHandler<NodeComboBoxGetItemsEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<NodeComboBoxGetItemsEventArgs>>(EventKey.NodeComboBoxGetItems);
			if (treeEventHandler != null)
			{
				NodeComboBoxGetItemsEventArgs nodeComboBoxGetItemsEventArgs = new NodeComboBoxGetItemsEventArgs(node, comboBox, items);
				treeEventHandler(this, nodeComboBoxGetItemsEventArgs);
				// Whatever the args hold after the handlers run, including null if a handler
				// assigned it, becomes the caller's items.
				items = nodeComboBoxGetItemsEventArgs.Items;
			}
		}

		[Category("Summary")]
		[Description("Occurs when the treeview paints the summary background.")]
		[QuataVik.FlexibleTreeView.Events.Treeviews.TreeviewPersonalEvent]
		public event TreeEventHandler<PaintSummaryBgndEventArgs> PaintSummaryBackground
		{
			add
			{
				this.eventRegistry.AddHandler(EventKey.PaintSummaryBackground, value);
			}
			remove
			{
				this.eventRegistry.RemoveHandler(EventKey.PaintSummaryBackground, value);
			}
		}

		/// <summary>
		/// Same handled-flag pattern as RaisePaintRowBackground, but for a summary item, with the
		/// node passed alongside it.
		/// </summary>
		internal bool RaisePaintSummaryBackground(SummaryItem summaryItem, Nodes.Node node, QuataVik.FlexibleTreeView.Drawing.DrawContext context)
		{
			TreeEventHandler<PaintSummaryBgndEventArgs> treeEventHandler = this.eventRegistry.ResolveHandler<TreeEventHandler<PaintSummaryBgndEventArgs>>(EventKey.PaintSummaryBackground);
			if (treeEventHandler != null)
			{
				PaintSummaryBgndEventArgs paintSummaryBgndEventArgs = new PaintSummaryBgndEventArgs(summaryItem, node, context);
				treeEventHandler(this, paintSummaryBgndEventArgs);
				// True only when a subscriber set Handled; otherwise the caller gets false, just
				// as it does when no handler is registered.
				return paintSummaryBgndEventArgs.Handled;
			}
			return false;
		}
	}
}
