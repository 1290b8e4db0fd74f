/*
 * Declares the tree control's summary, popup, column-menu and data-binding population events. It
 * also covers a handful of wrapper properties for tooltips, data binding, mouse-wheel scrolling
 * and inherited appearance members. Every event keeps its handlers in eventRegistry under an
 * EventKey constant rather than in a delegate field. Each internal Raise or Create method looks up
 * the handler under the same key, builds the matching event args and invokes it. It then reads
 * back results such as Handled, Cancel, a formatted string or popup content, and falls back to a
 * fixed default when nothing is subscribed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Components.Tooltips;
using QuataVik.FlexibleTreeView.Controls.Popup;
using QuataVik.FlexibleTreeView.DataBinding;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.Events.DataBinding;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.Events.Summaries;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Summaries.Collections;
using QuataVik.FlexibleTreeView.Summaries.Items;

namespace QuataVik.FlexibleTreeView
{
	public partial class FlexibleTreeView : Control, IMessageFilter
	{
		/// <summary>
		/// Handlers live in eventRegistry under cPaintSummary, so they are only reachable through
		/// ResolveHandler with that same key; changing the key in one accessor but not in
		/// RaisePaintSummary would silently stop the event from firing.
		/// </summary>
		[TreeviewPersonalEvent]
		[Category("Summary")]
		[Description("Occurs when the treeview paints the summary value.")]
		public event TreeEventHandler<QuataVik.FlexibleTreeView.Events.Summaries.PaintSummaryEventArgs> PaintSummary
		{
			add
			{
				eventRegistry.AddHandler(EventKey.cPaintSummary, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.cPaintSummary, value);
			}
		}

		/// <summary>
		/// Returns the Handled flag the subscribers left on the args. With no subscriber it returns
		/// false, exactly as if the handler had declined to paint.
		/// </summary>
		internal bool RaisePaintSummary(SummaryItem summary, Node rowDefinition, DrawContext context)
		{
			TreeEventHandler<QuataVik.FlexibleTreeView.Events.Summaries.PaintSummaryEventArgs> treeEventHandler = eventRegistry.ResolveHandler<TreeEventHandler<QuataVik.FlexibleTreeView.Events.Summaries.PaintSummaryEventArgs>>(EventKey.cPaintSummary);
			if (treeEventHandler != null)
			{
				QuataVik.FlexibleTreeView.Events.Summaries.PaintSummaryEventArgs paintSummaryEventArgs = new QuataVik.FlexibleTreeView.Events.Summaries.PaintSummaryEventArgs(summary, rowDefinition, context);
				treeEventHandler.Invoke(this, paintSummaryEventArgs);
				// Handled is read only after Invoke returns, so with several subscribers the value
				// set by the last one to write it is what counts.
				return paintSummaryEventArgs.Handled;
			}
			else
				return false;
		}

		[Category("Summary")]
		[TreeviewPersonalEvent]
		[Description("Occurs when the treeview paints the summary value.")]
		public event TreeEventHandler<QuataVik.FlexibleTreeView.Events.Summaries.SummaryCreatedEventArgs> SummaryCreated
		{
			add
			{
				eventRegistry.AddHandler(EventKey.cSummaryCreated, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.cSummaryCreated, value);
			}
		}

		/// <summary>
		/// Pure notification: the args are built, passed to the subscribers and discarded, so
		/// nothing a handler changes on them flows back here.
		/// </summary>
		internal void RaiseSummaryCreated(ISummaryItem summary, ISummaryStorage storage)
		{
			TreeEventHandler<QuataVik.FlexibleTreeView.Events.Summaries.SummaryCreatedEventArgs> treeEventHandler = eventRegistry.ResolveHandler<TreeEventHandler<QuataVik.FlexibleTreeView.Events.Summaries.SummaryCreatedEventArgs>>(EventKey.cSummaryCreated);
			if (treeEventHandler != null)
			{
				QuataVik.FlexibleTreeView.Events.Summaries.SummaryCreatedEventArgs summaryCreatedEventArgs = new QuataVik.FlexibleTreeView.Events.Summaries.SummaryCreatedEventArgs(summary, storage);
				treeEventHandler.Invoke(this, summaryCreatedEventArgs);
			}
		}

		[TreeviewPersonalEvent]
		[Category("Summary")]
		[Description("Occurs when the treeview need to format the summary value for displaying.")]
		public event TreeEventHandler<QuataVik.FlexibleTreeView.Events.Summaries.FormatSummaryValueEventArgs> FormatSummaryValue
		{
			add
			{
				eventRegistry.AddHandler(EventKey.cFormatSummaryValue, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.cFormatSummaryValue, value);
			}
		}

		/// <summary>
		/// The three ref parameters let subscribers rewrite the pattern, operation name and
		/// delimiter in the caller's own variables. With no subscriber they stay as passed in and
		/// formattedvalue is null, which the out parameter requires to be assigned on both
		/// branches.
		/// </summary>
		internal void RaiseFormatSummaryValue(ISummaryItem summary, Node e, ref string FormatPattern, ref string operation, ref string delimiter, object value, out string formattedvalue)
		{
			TreeEventHandler<QuataVik.FlexibleTreeView.Events.Summaries.FormatSummaryValueEventArgs> treeEventHandler = eventRegistry.ResolveHandler<TreeEventHandler<QuataVik.FlexibleTreeView.Events.Summaries.FormatSummaryValueEventArgs>>(EventKey.cFormatSummaryValue);
			if (treeEventHandler != null)
			{
				QuataVik.FlexibleTreeView.Events.Summaries.FormatSummaryValueEventArgs args = new QuataVik.FlexibleTreeView.Events.Summaries.FormatSummaryValueEventArgs(summary, e, FormatPattern, operation, delimiter, value);
				treeEventHandler.Invoke(this, args);
				// Whatever the args hold after all handlers have run overwrites the caller's
				// variables, including values no handler touched.
				FormatPattern = args.FormatPattern;
				formattedvalue = args.FormattedValue;
				operation = args.OperationName;
				delimiter = args.OperationDelimiter;
			}
			else
				formattedvalue = null;
		}

		/// <summary>
		/// The shown-state is a flag kept in measureCache under key 1024ul; SetTooltipShown writes
		/// the same key, so the two must keep using an identical key.
		/// </summary>
		private bool IsTooltipShown()
		{
			return measureCache[1024ul];
		}

		private void SetTooltipShown(bool value)
		{
			measureCache[1024ul] = value;
		}

		/// <summary>
		/// Redeclared with only a getter and hidden from the property grid, IntelliSense and
		/// designer serialization; the value read is still base.AllowDrop.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AllowDrop
		{
			get
			{
				return base.AllowDrop;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Obsolete("To change background settings use the Background property instead.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color BackColor
		{
			get
			{
				return base.BackColor;
			}
		}

		/// <summary>
		/// Internal write path for the background colour, since the public BackColor above exposes
		/// only a getter.
		/// </summary>
		internal void ApplyBackColor(Color value)
		{
			base.BackColor = value;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Obsolete("Use the Colors property to change every treeview's part colors instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
		}

		[Browsable(false)]
		[Obsolete("To change background settings use the Background property instead.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Image BackgroundImage
		{
			get
			{
				return base.BackgroundImage;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("To change background settings use the Background property instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public ImageLayout BackgroundImageLayout
		{
			get
			{
				return base.BackgroundImageLayout;
			}
		}

		/// <summary>
		/// Content serialization makes the designer write out the BindingProvider's own properties
		/// instead of assigning a new object, and the getter always returns the same
		/// bindingProvider instance.
		/// </summary>
		[Category("Data")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Description("Gets the treeview data binding settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BindingProvider DataBinding
		{
			get
			{
				return bindingProvider;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Appearance")]
		[Description("Gets the treeview tooltip settings.")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public TooltipSettings Tooltips
		{
			get
			{
				return tooltipOptions;
			}
		}

		/// <summary>
		/// Not shown in the property grid or serialized by the designer, so it has to be assigned
		/// in code.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITooltipProvider TooltipProvider
		{
			get
			{
				return tooltipProvider;
			}
			set
			{
				// A null value or the instance already set is ignored, so the provider cannot be
				// cleared by assigning null. On a real swap the old provider is hidden before the
				// new one is stored and attached to this control.
				if (tooltipProvider != value && value != null)
				{
					if (tooltipProvider != null)
						tooltipProvider.Hide();
					tooltipProvider = value;
					tooltipProvider.AttachTo(this);
				}
			}
		}

		/// <summary>
		/// Stored in lastHotColumnId. The value -1 is kept as is to mean the OS setting.
		/// </summary>
		[DefaultValue(-1)]
		[Category("Input")]
		[Description("Gets a signed count of the detents the mouse wheel has rotated to scroll the treeview on one node row. " + "A detent is one notch of the mouse wheel. Adjust to -1 for using the OS settings value")]
		public int MouseWheelDelta
		{
			get
			{
				return lastHotColumnId;
			}
			set
			{
				// Any other value below 1 is raised to 1: 0 and -5 both become 1, while 3 stays 3.
				if (value != -1)
					value = Math.Max(value, 1);
				lastHotColumnId = value;
			}
		}

		[DefaultValue(-1)]
		[Category("Input")]
		[Description("Gets a count of node rows to scroll when mouse wheel has rotated.")]
		public int MouseWheelScrollRows
		{
			get
			{
				return lastFocusedColumnId;
			}
			set
			{
				// Anything below -1 is clamped to -1, so -3 becomes -1, while 0 and positive
				// counts are stored unchanged in lastFocusedColumnId.
				lastFocusedColumnId = Math.Max(value, -1);
			}
		}

		[TreeviewPersonalEvent]
		[Category("Column")]
		[Description("Occurs when column's context menu shows.")]
		public event TreeEventHandler<ColumnMenuShowingEventArgs> ColumnMenuShowing
		{
			add
			{
				eventRegistry.AddHandler(EventKey.cShowingColumnMenu, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.cShowingColumnMenu, value);
			}
		}

		/// <summary>
		/// Returns the Cancel flag set by subscribers, which are given the column, the menu strip
		/// and the point. Without a subscriber it returns false, so the menu is not cancelled.
		/// </summary>
		internal bool RaiseColumnMenuShowing(TreeColumn c, ContextMenuStrip menu, Point p)
		{
			TreeEventHandler<ColumnMenuShowingEventArgs> treeEventHandler = eventRegistry.ResolveHandler<TreeEventHandler<ColumnMenuShowingEventArgs>>(EventKey.cShowingColumnMenu);
			if (treeEventHandler != null)
			{
				ColumnMenuShowingEventArgs clmnMenuShowingEventArgs = new ColumnMenuShowingEventArgs(c, menu, p);
				treeEventHandler.Invoke(this, clmnMenuShowingEventArgs);
				return clmnMenuShowingEventArgs.Cancel;
			}
			else
				return false;
		}

		[Description("Occurs when a popupable node control showing the popup.")]
		[TreeviewPersonalEvent]
		[Category("NodeControl")]
		public event TreeEventHandler<PopupShowingEventArgs> NodeControlPopupShowing
		{
			add
			{
				eventRegistry.AddHandler(EventKey.cNcPopupShowing, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.cNcPopupShowing, value);
			}
		}

		/// <summary>
		/// Always returns a new PopupContent, even when nobody handles the event, in which case its
		/// Control and size are left at their defaults.
		/// </summary>
		internal PopupContent CreatePopupContent(Node row, NodeControl nodecontrol)
		{
			PopupContent popupContent = new PopupContent();
			TreeEventHandler<PopupShowingEventArgs> treeEventHandler = eventRegistry.ResolveHandler<TreeEventHandler<PopupShowingEventArgs>>(EventKey.cNcPopupShowing);
			if (treeEventHandler != null)
			{
				PopupShowingEventArgs popupShowingEventArgs = new PopupShowingEventArgs(row, nodecontrol);
				treeEventHandler.Invoke(this, popupShowingEventArgs);
				popupContent.Control = popupShowingEventArgs.PopupContent;
				// A non-empty size from the handler wins; otherwise the content control's own size
				// is used. For example, a handler setting 200x150 gets 200x150, while one leaving
				// the size empty with a 120x80 control gets 120x80. If the handler sets neither,
				// PopupSize is left untouched.
				if (!popupShowingEventArgs.PopupSize.IsEmpty)
					popupContent.PopupSize = popupShowingEventArgs.PopupSize;
				else if (popupContent.Control != null)
				{
					popupContent.PopupSize = popupContent.Control.Size;
				}
			}
			return popupContent;
		}

		[TreeviewPersonalEvent]
		[Description("Occurs when a popupable node control's popup shown.")]
		[Category("NodeControl")]
		public event TreeEventHandler<PopupShownEventArgs> NodeControlPopupShown
		{
			add
			{
				eventRegistry.AddHandler(EventKey.cNcPopupShown, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.cNcPopupShown, value);
			}
		}

		/// <summary>
		/// The current popup is assigned through the PopupContent property after construction,
		/// because the args constructor takes only the row and node control.
		/// </summary>
		internal void RaiseNodeControlPopupShown(Node row, NodeControl nodecontrol, Control currentpopup)
		{
			TreeEventHandler<PopupShownEventArgs> treeEventHandler = eventRegistry.ResolveHandler<TreeEventHandler<PopupShownEventArgs>>(EventKey.cNcPopupShown);
			if (treeEventHandler != null)
			{
				PopupShownEventArgs popupShownEventArgs = new PopupShownEventArgs(row, nodecontrol);
				popupShownEventArgs.PopupContent = currentpopup;
				treeEventHandler.Invoke(this, popupShownEventArgs);
			}
		}

		[Category("NodeControl")]
		[TreeviewPersonalEvent]
		[Description("Occurs when the popupable node control's popup has been hidden.")]
		public event TreeEventHandler<PopupHideEventArgs> NodeControlPopupHide
		{
			add
			{
				eventRegistry.AddHandler(EventKey.cNcPopupHide, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.cNcPopupHide, value);
			}
		}

		/// <summary>
		/// Only notifies: the hide args carry the popup that was shown, and nothing is read back
		/// from them.
		/// </summary>
		internal void RaiseNodeControlPopupHide(Node row, NodeControl nodecontrol, Control currentpopup)
		{
			TreeEventHandler<PopupHideEventArgs> treeEventHandler = eventRegistry.ResolveHandler<TreeEventHandler<PopupHideEventArgs>>(EventKey.cNcPopupHide);
			if (treeEventHandler != null)
			{
				PopupHideEventArgs e = new PopupHideEventArgs(row, nodecontrol, currentpopup);
				treeEventHandler.Invoke(this, e);
			}
		}

		[Description("Notifies about created column when treeview bind the data source.")]
		[TreeviewPersonalEvent]
		[Category("DataBinding")]
		public event TreeEventHandler<ColumnPopulatingEventArgs> ColumnPopulating
		{
			add
			{
				eventRegistry.AddHandler(EventKey.cColumnPopulating, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.cColumnPopulating, value);
			}
		}

		/// <summary>
		/// Inverts Cancel so the caller gets "keep this column". It is true when no one is
		/// subscribed and false only when a handler cancelled, e.g. Cancel = true gives false.
		/// </summary>
		internal bool RaiseColumnPopulating(string name, TreeColumn column)
		{
			TreeEventHandler<ColumnPopulatingEventArgs> treeEventHandler = eventRegistry.ResolveHandler<TreeEventHandler<ColumnPopulatingEventArgs>>(EventKey.cColumnPopulating);
			if (treeEventHandler != null)
			{
				ColumnPopulatingEventArgs columnPopulatingEventArgs = new ColumnPopulatingEventArgs(name, column);
				treeEventHandler.Invoke(this, columnPopulatingEventArgs);
				return !columnPopulatingEventArgs.Cancel;
			}
			else
				return true;
		}

		[Description("Notifies that the new node control will be added to the treeview when new data source is applied.")]
		[TreeviewPersonalEvent]
		[Category("DataBinding")]
		public event TreeEventHandler<NodeControlPopulatingEventArgs> NodeControlPopulating
		{
			add
			{
				eventRegistry.AddHandler(EventKey.cNodeControlPopulating, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.cNodeControlPopulating, value);
			}
		}

		/// <summary>
		/// Same inversion as RaiseColumnPopulating: true lets the node control be added, and it is
		/// true when nobody is subscribed.
		/// </summary>
		internal bool RaiseNodeControlPopulating(string name, TreeColumn column, NodeControl nodecontrol)
		{
			TreeEventHandler<NodeControlPopulatingEventArgs> treeEventHandler = eventRegistry.ResolveHandler<TreeEventHandler<NodeControlPopulatingEventArgs>>(EventKey.cNodeControlPopulating);
			if (treeEventHandler != null)
			{
				NodeControlPopulatingEventArgs controlPopulatingEventArgs = new NodeControlPopulatingEventArgs(name, column, nodecontrol);
				treeEventHandler.Invoke(this, controlPopulatingEventArgs);
				return !controlPopulatingEventArgs.Cancel;
			}
			else
				return true;
		}

		/// <summary>
		/// Registered under cNodePopulating, so any code raising it must resolve the handler with
		/// that same key.
		/// </summary>
		[TreeviewPersonalEvent]
		[Category("DataBinding")]
		[Description("Notifies that a new node will be added to the treeview.")]
		public event TreeEventHandler<NodePopulatingEventArgs> NodePopulating
		{
			add
			{
				eventRegistry.AddHandler(EventKey.cNodePopulating, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.cNodePopulating, value);
			}
		}
	}
}
