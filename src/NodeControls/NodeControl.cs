/*
 * Abstract base for the per-node content pieces hosted in a tree view: it holds layout settings
 * (column, alignment, padding, span, wrap, visibility) and reports most setting changes through a
 * change handler supplied by BindHost, so the host can react. Subclasses supply MeasureSize and
 * Draw. The base adds padding around measuring in MeasurePaddedSize and places content with
 * GetContentLocation. Mouse and key hooks are mostly empty virtuals, except that with the
 * SupportHtml flag the base handles link hover and click through GetHtmlTag, which subclasses must
 * override. Fonts and colors resolve from the control style first, then the node, then the draw
 * context.
 */
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Text.Html;
using QuataVik.FlexibleTreeView.Themes;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.NodeControls
{
	[DesignTimeVisible(false)]
	[ToolboxItem(false)]
	public abstract partial class NodeControl : Component, ITreeviewReference
	{
		/// <summary>
		/// Callback installed only by BindHost; while it is null, OnControlChanged does nothing, so
		/// changes made before binding reach no one.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private NodeControlChanged changeHandler;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private FlexibleTreeView treeview;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object tag;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool volatileSize;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool fillFreeSpace;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ObjectVisibilityManager visibilityManager;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isInternal;
		/// <summary>
		/// Bit set read through HasFlag and written through SetFlag or ExcludeFromSelection; the
		/// Fixed* bits make the ContentAlign and Padding setters ignore new values.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private EditFlag editFlags;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool staticContent;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Cursor cursor;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool wrap;
		/// <summary>
		/// Node currently under the mouse for this control: set by MouseEnter and MouseMove,
		/// cleared by MouseLeave.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Node hostingHotNode;

		protected abstract Size MeasureSize(Node node, DrawContext context);

		protected internal abstract void Draw(Node node, DrawContext context);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int columnId = -1;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ContentAlignment contentAlign = ContentAlignment.MiddleLeft;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Padding padding = new Padding(3);
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool visible = true;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private eObjectVisibility visibility = eObjectVisibility.Always;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool sortable = true;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int columnSpan = 1;

		protected NodeControl()
		{
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FlexibleTreeView Treeview
		{
			get
			{
				return treeview;
			}
			set
			{
				// Reference comparison, so assigning the same tree view again does nothing;
				// otherwise the control leaves the old collection, joins the new one, and only
				// then stores the field.
				if ((object)value != (object)treeview)
				{
					treeview?.NodeControls.Remove(this);
					value?.NodeControls.Add(this);
					treeview = value;
				}
			}
		}

		[DefaultValue(null)]
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		[DefaultValue(-1)]
		[Category("Column")]
		[Editor("QuataVik.FlexibleTreeView.Design.Editors.ColumnIdReferenceEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public int ColumnId
		{
			get
			{
				return columnId;
			}
			set
			{
				// There is no equality check, so even an unchanged id raises a ColumnId change,
				// with the previous id passed as the change data.
				int previousId = columnId;
				columnId = value;
				OnControlChanged(eNodeControlChangeType.ColumnId, previousId);
			}
		}

		protected internal TreeColumn Column
		{
			get
			{
				if (ColumnId == -1)
				{
					return null;
				}
				if (Treeview == null)
				{
					return null;
				}
				// The column is looked up by id on every access rather than cached, so renumbered
				// or removed columns are reflected at once.
				return Treeview.Columns.Find(ColumnId);
			}
		}

		[Category("Appearance")]
		public virtual ContentAlignment ContentAlign
		{
			get
			{
				return contentAlign;
			}
			set
			{
				// With FixedContentAlign set, the assignment is dropped silently and no change is
				// reported.
				if (HasFlag(EditFlag.FixedContentAlign))
				{
					return;
				}
				contentAlign = value;
				OnControlChanged(eNodeControlChangeType.Align);
			}
		}

		private bool ShouldSerializeContentAlign()
		{
			return ContentAlign != ContentAlignment.MiddleLeft;
		}

		[Category("Appearance")]
		public Padding Padding
		{
			get
			{
				return padding;
			}
			set
			{
				if (HasFlag(EditFlag.FixedPadding))
				{
					return;
				}
				// Negative sides are clamped on the local struct copy before storing, e.g.
				// Padding(-2, 3, 3, 3) is stored as (0, 3, 3, 3).
				if (value.Left < 0)
				{
					value.Left = 0;
				}
				if (value.Right < 0)
				{
					value.Right = 0;
				}
				if (value.Top < 0)
				{
					value.Top = 0;
				}
				if (value.Bottom < 0)
				{
					value.Bottom = 0;
				}
				padding = value;
				OnControlChanged(eNodeControlChangeType.Padding);
			}
		}

		private bool ShouldSerializePadding()
		{
			// Matches the field initializer of 3 on every side, so only non-default padding is
			// serialized.
			return Padding != new Padding(3);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal bool VolatileSize
		{
			get
			{
				return volatileSize;
			}
			set
			{
				if (volatileSize != value)
				{
					volatileSize = value;
					OnControlChanged(eNodeControlChangeType.IsVolatileSize);
				}
			}
		}

		[DefaultValue(false)]
		[Category("Appearance")]
		public bool FillFreeSpace
		{
			get
			{
				return fillFreeSpace;
			}
			set
			{
				if (fillFreeSpace != value)
				{
					fillFreeSpace = value;
					OnControlChanged(eNodeControlChangeType.FillFreeSpace);
				}
			}
		}

		[DefaultValue(true)]
		[Category("Behavior")]
		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				if (visible != value)
				{
					visible = value;
					OnControlChanged(eNodeControlChangeType.Visible);
				}
			}
		}

		[Category("Behavior")]
		[Editor("QuataVik.FlexibleTreeView.Design.Editors.ObjectVisibilityEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		[Description("Gets or sets a mode indicating when to show this node control in the node.")]
		public eObjectVisibility Visibility
		{
			get
			{
				// An enabled manager overrides the local field, and the setter below refuses
				// assignments while it is enabled.
				if (visibilityManager != null && visibilityManager.Enabled)
				{
					return visibilityManager.Visibility;
				}
				return visibility;
			}
			set
			{
				// Assignments made while an enabled manager is present are discarded, not
				// remembered for later.
				if (visibility != value && (VisibilityManager == null || !VisibilityManager.Enabled))
				{
					visibility = value;
					OnControlChanged(eNodeControlChangeType.Visibility);
				}
			}
		}

		private bool ShouldSerializeVisibility()
		{
			return Visibility != eObjectVisibility.Always;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ObjectVisibilityManager VisibilityManager
		{
			get
			{
				return visibilityManager;
			}
			set
			{
				if ((object)visibilityManager != (object)value)
				{
					if (visibilityManager != null && Treeview != null)
					{
						visibilityManager.VisibilityChanged -= OnVisibilityManagerChanged;
					}
					visibilityManager = value;
					if (visibilityManager != null)
					{
						// After subscribing, visibility changes in the manager are forwarded as
						// Visibility changes through OnVisibilityManagerChanged.
						visibilityManager.VisibilityChanged += OnVisibilityManagerChanged;
					}
					OnControlChanged(eNodeControlChangeType.Visibility);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool IsInternal
		{
			get
			{
				return isInternal;
			}
			set
			{
				isInternal = value;
			}
		}

		[Category("Behavior")]
		[DefaultValue(true)]
		public virtual bool Sortable
		{
			get
			{
				return sortable;
			}
			set
			{
				if (sortable != value)
				{
					sortable = value;
					// Sortability is reported to the tree view as a sort-order change, not through
					// the change handler.
					Treeview?.RaiseColumnSortOrderChanged(null, true);
				}
			}
		}

		protected internal virtual bool StaticContent
		{
			get
			{
				return staticContent;
			}
			set
			{
				staticContent = value;
			}
		}

		[DefaultValue(false)]
		[Category("Appearance")]
		public bool ExcludeFromSelection
		{
			get
			{
				// Stored as a bit in editFlags rather than its own field; toggling it is reported
				// as a Style change.
				return (editFlags & EditFlag.ExcludeFromSelection) != 0;
			}
			set
			{
				if (value != ExcludeFromSelection)
				{
					if (value)
					{
						editFlags |= EditFlag.ExcludeFromSelection;
					}
					else
					{
						editFlags &= ~EditFlag.ExcludeFromSelection;
					}
					OnControlChanged(eNodeControlChangeType.Style);
				}
			}
		}

		[Description("Gets or sets the mouse cursor for this node control.")]
		[Category("Appearance")]
		public Cursor Cursor
		{
			get
			{
				return cursor;
			}
			set
			{
				cursor = value;
			}
		}

		protected virtual bool ShouldSerializeCursor()
		{
			return Cursor != null;
		}

		[Category("Column")]
		[DefaultValue(1)]
		[Description("Gets or sets the columns count to span by this node control.")]
		public int ColumnSpan
		{
			get
			{
				return columnSpan;
			}
			set
			{
				// Only -1 or a positive count is accepted; 0 or other negatives leave the previous
				// span in place without notice.
				if (columnSpan != value && (value == -1 || value > 0))
				{
					columnSpan = value;
					OnControlChanged(eNodeControlChangeType.ColumnSpan);
				}
			}
		}

		[Category("Appearance")]
		[Description("Gets or sets a value indicating whether to move this node control under all previous node controls.")]
		[DefaultValue(false)]
		public virtual bool Wrap
		{
			get
			{
				return wrap;
			}
			set
			{
				if (wrap != value)
				{
					wrap = value;
					OnControlChanged(eNodeControlChangeType.Wrap);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected Node HostingHotNode
		{
			get
			{
				return hostingHotNode;
			}
			private set
			{
				hostingHotNode = value;
			}
		}

		protected internal virtual void Invalidate()
		{
			// Refreshes the whole tree view rather than just this control's area; does nothing
			// while detached.
			Treeview?.ViewUpdate();
		}

		/// <summary>
		/// Both arguments are changed in place: the measured size loses its padding and the bounds
		/// shrink by the padding. If the padded area collapses its top-left corner is returned;
		/// otherwise the content is aligned by ContentAlign and clamped so it never starts left of
		/// or above the padded area, which matters when the content is larger than the area.
		/// </summary>
		internal Point GetContentLocation(ref Rectangle bounds, ref Size controlBounds)
		{
			AdjustSizeForPadding(ref controlBounds, inverse: false);
			if (ApplyPaddingToRect(ref bounds, add: false))
			{
				return bounds.Location;
			}
			Point result = GraphicsHelper.CalculatePoint(ContentAlign, ref bounds, controlBounds);
			return new Point(Math.Max(result.X, bounds.X), Math.Max(result.Y, bounds.Y));
		}

		/// <summary>
		/// With add true the rectangle grows outward by the padding; otherwise it shrinks, clamped
		/// at zero, and an already empty rectangle is left as is. Returns true when the result has
		/// no area, e.g. width 5 with padding 3 on each side shrinks to 0 and returns true.
		/// </summary>
		protected bool ApplyPaddingToRect(ref Rectangle bounds, bool add)
		{
			if (add)
			{
				bounds.Offset(0 - Padding.Left, 0 - Padding.Top);
				bounds.Width += Padding.Horizontal;
				bounds.Height += Padding.Vertical;
			}
			else if (bounds.Width != 0 && bounds.Height != 0)
			{
				bounds.Offset(Padding.Left, Padding.Top);
				bounds.Width = Math.Max(bounds.Width - Padding.Horizontal, 0);
				bounds.Height = Math.Max(bounds.Height - Padding.Vertical, 0);
			}
			return bounds.Width == 0 || bounds.Height == 0;
		}

		/// <summary>
		/// No clamping here, so shrinking a size smaller than the padding gives negative
		/// dimensions.
		/// </summary>
		private void AdjustSizeForPadding(ref Size controlBounds, bool inverse)
		{
			if (inverse)
			{
				controlBounds.Width += Padding.Horizontal;
				controlBounds.Height += Padding.Vertical;
			}
			else
			{
				controlBounds.Width -= Padding.Horizontal;
				controlBounds.Height -= Padding.Vertical;
			}
		}

		/// <summary>
		/// With PaddingAffectMeasuring, context.Bounds is shrunk in place before measuring, so the
		/// caller's context keeps the smaller bounds. Padding is added back only to a non-empty
		/// result, so a control measuring (0, 0) stays (0, 0) instead of taking up just its
		/// padding.
		/// </summary>
		internal Size MeasurePaddedSize(Node node, DrawContext context)
		{
			if (HasFlag(EditFlag.PaddingAffectMeasuring))
			{
				ApplyPaddingToRect(ref context.Bounds, add: false);
			}
			Size result = MeasureSize(node, context);
			if (result.Width > 0 || result.Height > 0)
			{
				AdjustSizeForPadding(ref result, inverse: true);
			}
			return result;
		}

		protected Size MeasureText(string text, DrawContext context, Font font, bool supportHtml, bool wrapText)
		{
			eTextOptions textOptions = supportHtml ? eTextOptions.SupportHtml : eTextOptions.None;
			// Wrapping is used only when both the caller asks for it and the draw state does not
			// carry NoWrapText.
			if (wrapText && (context.drawState & DrawFlags.NoWrapText) == 0)
			{
				textOptions = (textOptions | eTextOptions.WrapText);
			}
			return TextLayoutHelper.MeasureText(text, context, font, textOptions);
		}

		protected internal virtual void MouseDown(MouseActionArgs args, DrawContext context)
		{
		}

		protected internal virtual void MouseDownPreProcess(MouseActionArgs args, DrawContext context)
		{
			// Link handling applies only to non-internal controls with SupportHtml on enabled
			// nodes; any other click passes through untouched.
			if (IsInternal || !args.Node.Enabled || !HasFlag(EditFlag.SupportHtml))
			{
				return;
			}
			HtmlTextTag htmlTag = GetHtmlTag(args.Node, context);
			if (htmlTag == null || htmlTag.Link == null)
			{
				return;
			}
			// Optionally focuses the node before raising the link event, then marks the click
			// handled so later processing skips it.
			if (Treeview.Options.Selection.FocusNodeOnLinkClick && args.Node.Enabled && args.Node.Selectable && !args.Node.IsFocused)
			{
				Treeview.ToggleNodeSelection(args.Node, true);
			}
			Treeview.OnLinkClicked(args.Node, this, htmlTag.Link);
			args.Handled = true;
		}

		protected internal virtual void MouseUp(MouseActionArgs args)
		{
		}

		protected internal virtual void MouseUpOutside(MouseActionArgs args)
		{
		}

		protected internal virtual void MouseCaptureLost()
		{
		}

		protected internal virtual void MouseDoubleClick(MouseActionArgs args)
		{
		}

		protected internal virtual void MouseMove(MouseActionArgs args, DrawContext context)
		{
			// The hot node is recorded before any checks, so it is updated even for internal
			// controls.
			HostingHotNode = args.Node;
			if (!IsInternal && HasFlag(EditFlag.SupportHtml) && Treeview.CanStartDragDrop())
			{
				HtmlTextTag htmlTag = GetHtmlTag(args.Node, context);
				if (htmlTag?.Link != null && args.Node.Enabled)
				{
					// Over a link on an enabled node the text style's link cursor is shown;
					// elsewhere the control's own cursor, or the default when it has none.
					Treeview.SetCursorSafely(context.textStyle.LinkCursor);
				}
				else
				{
					ChangeCursor(Cursor);
				}
				// Repaints on every qualifying move so link hover appearance follows the mouse.
				Invalidate();
			}
		}

		protected virtual void ChangeCursor(Cursor cursor)
		{
			if (Treeview == null)
			{
				return;
			}
			// A null cursor restores the tree view's default cursor instead of setting nothing.
			if (cursor != null)
			{
				Treeview.SetCursorSafely(cursor);
			}
			else
			{
				Treeview.ResetCursor();
			}
		}

		protected internal virtual void MouseEnter(MouseActionArgs args)
		{
			HostingHotNode = args.Node;
			// The cursor changes on entry only when one is configured, while MouseLeave resets it
			// for every non-internal control.
			if (!IsInternal && Cursor != null)
			{
				ChangeCursor(Cursor);
			}
		}

		protected internal virtual void MouseLeave(MouseActionArgs args)
		{
			HostingHotNode = null;
			if (IsInternal)
			{
				return;
			}
			Treeview.ResetCursor();
			if (HasFlag(EditFlag.SupportHtml))
			{
				// Repaint on leaving only for HTML controls, clearing any link hover look.
				Invalidate();
			}
		}

		protected internal virtual void KeyDown(KeyEventArgs args)
		{
		}

		protected internal virtual void KeyUp(KeyEventArgs args)
		{
		}

		/// <summary>
		/// Sets the field directly, bypassing the Treeview setter, so no collection Add or Remove
		/// happens here.
		/// </summary>
		internal void BindHost(FlexibleTreeView treeview, NodeControlChanged invoker)
		{
			changeHandler = invoker;
			this.treeview = treeview;
		}

		public virtual eCompareResult CompareNodes(Node node1, Node node2)
		{
			ArgumentChecks.RequireNotNull(node1, "node1");
			ArgumentChecks.RequireNotNull(node2, "node2");
			// Equal for the same instance or equal Text, including both null.
			if ((object)node1 == (object)node2 || node1.Text == node2.Text)
			{
				return eCompareResult.Equal;
			}
			if (node1.Text != null)
			{
				// The sign of the culture-sensitive string comparison is cast straight to
				// eCompareResult.
				return (eCompareResult)node1.Text.CompareTo(node2.Text);
			}
			// Here node1.Text is null and node2.Text is not, so the reversed comparison is
			// negated; "a".CompareTo(null) is positive, so a null text sorts first.
			return (eCompareResult)(-node2.Text.CompareTo(node1.Text));
		}

		protected virtual NodeControlStyle GetStyle()
		{
			return null;
		}

		protected Font GetFont(Node node, DrawContext context, bool checkHover)
		{
			ArgumentChecks.RequireNotNull(node, "node");
			ArgumentChecks.RequireNotNull(context, "context");
			CheckIsAttached();
			Font font = GetFont(node, context);
			// Hot-tracked hot nodes get an underlined variant, created as a new Font on each call;
			// fonts already underlined are returned as is.
			if (checkHover && (context.SelectionState & eNodeSelectionState.IsHot) != 0 && Treeview.HotNodeStyle.HotTrack && (font.Style & FontStyle.Underline) == 0)
			{
				return new Font(font, font.Style | FontStyle.Underline);
			}
			return font;
		}

		public virtual Font GetFont(Node node, DrawContext context)
		{
			ArgumentChecks.RequireNotNull(node, "node");
			ArgumentChecks.RequireNotNull(context, "context");
			CheckIsAttached();
			// A font from the control style wins; otherwise the node chooses one for this control.
			return GetStyle()?.Font ?? node.GetFont(this, context);
		}

		public virtual Color GetTextColor(Node node, DrawContext context)
		{
			ArgumentChecks.RequireNotNull(node, "node");
			ArgumentChecks.RequireNotNull(context, "context");
			// The context picks which text color applies, and GetColorById resolves its value.
			eTextColor textColorId = context.GetTextColorId();
			return GetColorById(node, context, (eColor)textColorId);
		}

		/// <summary>
		/// Each level returns Color.Empty for "not set", which sends the lookup on from style to
		/// node to context.
		/// </summary>
		protected Color GetColorById(Node node, DrawContext context, eColor color)
		{
			Color empty = Color.Empty;
			NodeControlStyle style = GetStyle();
			if (style != null)
			{
				empty = style.GetColor((int)color);
			}
			if (empty.IsEmpty)
			{
				empty = node.GetColor(this, color);
				if (empty.IsEmpty)
				{
					empty = context.GetColor(color);
				}
			}
			return empty;
		}

		protected internal virtual void OnControlChanged(eNodeControlChangeType changeType)
		{
			// Same as the two-argument overload with null data.
			changeHandler?.Invoke(this, changeType, null);
		}

		protected virtual void OnControlChanged(eNodeControlChangeType changeType, object data)
		{
			changeHandler?.Invoke(this, changeType, data);
		}

		protected internal virtual string GetTooltipText(Node node, DrawContext drawContext)
		{
			return null;
		}

		/// <summary>
		/// Only updates the bits; it calls neither OnFlagsChanged nor OnControlChanged.
		/// </summary>
		internal void SetFlag(EditFlag flags, bool value)
		{
			if (value)
			{
				editFlags |= flags;
			}
			else
			{
				editFlags &= ~flags;
			}
		}

		internal virtual void OnFlagsChanged(EditFlag flags)
		{
		}

		internal bool HasFlag(EditFlag flag)
		{
			// A combined mask is true only when every one of its bits is set.
			return (editFlags & flag) == flag;
		}

		public NodeControl AttachToColumn(TreeColumn column)
		{
			// A null column detaches the control (-1); returns this so calls can be chained.
			ColumnId = column?.Id ?? (-1);
			return this;
		}

		public NodeControl AttachTo(FlexibleTreeView treeview)
		{
			ArgumentChecks.RequireNotNull(treeview, "treeview");
			// Joins the tree view through its collection and returns this for chaining.
			treeview.NodeControls.Add(this);
			return this;
		}

		public Rectangle GetBounds(Node node)
		{
			ArgumentChecks.RequireNotNull(node, "node");
			if (Treeview == null)
			{
				throw new InvalidOperationException("Node control is not attached to the treeview control.");
			}
			// Throws when detached and returns Rectangle.Empty when the control is not shown for
			// that node.
			if (Treeview.IsNodeControlVisible(node, this))
			{
				return Treeview.GetControlBounds(node, this, false);
			}
			return Rectangle.Empty;
		}

		protected void CheckIsAttached()
		{
			if (Treeview == null)
			{
				throw new InvalidOperationException("Node control is not attached to the treeview control.");
			}
		}

		public override string ToString()
		{
			return GetType().Name;
		}

		protected void OnContentChanged()
		{
			OnControlChanged(eNodeControlChangeType.Content);
		}

		private void OnVisibilityManagerChanged(ObjectVisibilityManager manager)
		{
			OnControlChanged(eNodeControlChangeType.Visibility);
		}

		/// <summary>
		/// The base returns null for every node; subclasses may return a definite true or false.
		/// </summary>
		protected internal virtual bool? IsVisibleForNode(Node node)
		{
			return null;
		}

		protected virtual HtmlTextTag GetHtmlTag(Node node, DrawContext context)
		{
			// Throws in the base, so any subclass that sets SupportHtml must override it, since
			// MouseDownPreProcess and MouseMove call it only then.
			throw new InvalidOperationException();
		}
	}
}
