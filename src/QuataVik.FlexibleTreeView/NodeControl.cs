using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView
{
	// Summary:
	//     Represents an abstract base class of a node control responsible for displaying
	//     and engaging with the user.
	[ToolboxItem(false), DesignTimeVisible(false)]
	public abstract class NodeControl : Component
	{
		// Fields
		private int columnId;
		private ContentAlignment contentAlign;
		private Padding padding;
		private bool styleState;
		private bool fillFreeSpace;
		private bool visible;
		private bool sortable;
		private eNodeControlFeature features;
		private az controlChangedHandler;
		private FlexibleTreeView treeView;

		// Summary:
		//     Initializes a new instance of the NodeControl class.
		protected NodeControl()
		{
			// -1 matches the DefaultValue attribute on ColumnId; change both together.
			this.columnId = -1;
			this.contentAlign = ContentAlignment.MiddleLeft;
			// Keep this default in step with ShouldSerializePadding, which treats Padding(3) as
			// the value not to serialize.
			this.padding = new Padding(3);
			this.visible = true;
			this.sortable = true;
		}

		// Summary:
		//     Gets or sets the FlexibleTreeView instance associated with this control.
		//     Setting it moves the control to the NodeControls collection of the new tree.
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public FlexibleTreeView TreeView
		{
			get
			{
				return this.treeView;
			}
			set
			{
				// Assigning the same tree does nothing. Otherwise the control leaves the old
				// tree's NodeControls before joining the new one, so it is never listed in both.
				if (this.treeView != value)
				{
					if (this.treeView != null)
					{
						this.treeView.NodeControls.Remove(this);
					}
					if (value != null)
					{
						value.NodeControls.Add(this);
					}
					this.treeView = value;
				}
			}
		}

		// Summary:
		//     Gets or sets the column ID in which the control should be displayed.
		[DefaultValue(-1), Category("Column")]
		public int ColumnId
		{
			get
			{
				return this.columnId;
			}
			set
			{
				// There is no equality check, so the notification fires even when the id is
				// unchanged. The previous id goes along as pData.
				int oldId = this.columnId;
				this.columnId = value;
				this.OnControlChanged(eNodeControlChangeType.ColumnId, (object)oldId);
			}
		}

		// Summary:
		//     Gets or sets the alignment of the visualized content.
		[Category("Appearance"), DefaultValue(ContentAlignment.MiddleLeft)]
		public virtual ContentAlignment ContentAlign
		{
			get
			{
				return this.contentAlign;
			}
			set
			{
				this.contentAlign = value;
				this.OnControlChanged(eNodeControlChangeType.Align);
			}
		}

		// Summary:
		//     Gets or sets the space surrounding the visualized content.
		[Category("Appearance")]
		public Padding Padding
		{
			get
			{
				return this.padding;
			}
			set
			{
				// Padding is a struct, so only this copy is clamped. Negative sides become 0, e.g.
				// (-2,3,3,3) is stored as (0,3,3,3).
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
				this.padding = value;
				this.OnControlChanged(eNodeControlChangeType.Padding);
			}
		}

		/// <summary>
		/// Designer convention: Padding is serialized only when it differs from the constructor
		/// default of 3 on every side.
		/// </summary>
		private bool ShouldSerializePadding()
		{
			return this.Padding != new Padding(3);
		}

		internal bool GetStyleState()
		{
			return this.styleState;
		}

		internal void SetStyleState(bool value)
		{
			// Raises Style only on an actual change.
			if (GetStyleState() != value)
			{
				this.styleState = value;
				this.OnControlChanged(eNodeControlChangeType.Style);
			}
		}

		// Summary:
		//     Gets or sets a value indicating whether the visible content should stretch
		//     the free space in its column.
		[DefaultValue(false), Category("Appearance")]
		public bool FillFreeSpace
		{
			get
			{
				return this.fillFreeSpace;
			}
			set
			{
				if (this.fillFreeSpace != value)
				{
					this.fillFreeSpace = value;
					this.OnControlChanged(eNodeControlChangeType.FillFreeSpace);
				}
			}
		}

		// Summary:
		//     Gets or sets a value indicating whether the control is currently visible.
		[DefaultValue(true), Category("Behavior")]
		public bool Visible
		{
			get
			{
				return this.visible;
			}
			set
			{
				if (this.visible != value)
				{
					this.visible = value;
					this.OnControlChanged(eNodeControlChangeType.Visible);
				}
			}
		}

		// Summary:
		//     Gets a value indicating that the control is used internally by the tree.
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool IsInternal
		{
			get
			{
				return false;
			}
		}

		// Summary:
		//     Gets or sets a value indicating that tree column can be sorted by this control.
		[DefaultValue(true), Category("Behavior")]
		public virtual bool Sortable
		{
			get
			{
				return this.sortable;
			}
			set
			{
				if (this.sortable != value)
				{
					this.sortable = value;
					if (this.TreeView != null)
					{
						// Sortable bypasses the change handler and notifies the tree through pm
						// with a null column. While detached, nothing is notified.
						this.TreeView.pm((TreeColumn)null, true);
					}
				}
			}
		}

		// Summary:
		//     Indicates if the displayed content is static.
		protected internal virtual bool StaticContent
		{
			get
			{
				return false;
			}
		}

		// Summary:
		//     Gets or sets a value indicating that the node content should not be selectable.
		[Category("Appearance"), DefaultValue(false)]
		public bool ExcludeFromSelection
		{
			get
			{
				// Stored as a bit in features rather than in its own field.
				return ((this.features & eNodeControlFeature.ExcludeFromSelection) != 0);
			}
			set
			{
				if (value != this.ExcludeFromSelection)
				{
					if (value)
					{
						this.features |= eNodeControlFeature.ExcludeFromSelection;
					}
					else
					{
						this.features &= ~(eNodeControlFeature.ExcludeFromSelection);
					}
					this.OnControlChanged(eNodeControlChangeType.Style);
				}
			}
		}

		// Summary:
		//     Invalidate the tree and redraw all the nodes.
		protected internal virtual void Invalidate()
		{
		}

		/// <summary>
		/// Both free and size are shrunk by the padding in place. With Padding(3), free
		/// (0,0,100,20) becomes (3,3,94,14). If nothing is left of free, its location is returned
		/// without alignment.
		/// </summary>
		internal Point GetContentLocation(ref Rectangle free, ref Size size)
		{
			this.ApplyPadding(ref size, false);
			if (this.ApplyPadding(ref free, false))
			{
				return free.Location;
			}
			else
			{
				Point p = GraphicsHelper.us(this.ContentAlign, ref free, size);
				// Clamped so the content never starts left of or above the free area, even when it
				// is larger than the area.
				return new Point(Math.Max(p.X, free.X), Math.Max(p.Y, free.Y));
			}
		}

		/// <summary>
		/// adjustSize grows the rectangle outward by the padding. Otherwise it shrinks inward with
		/// width and height clamped at 0, and an already empty rectangle is left untouched. Returns
		/// true when the result has no area, e.g. width 4 with horizontal padding 6 gives width 0.
		/// </summary>
		private bool ApplyPadding(ref Rectangle value, bool adjustSize)
		{
			if (adjustSize)
			{
				value.Offset(-this.Padding.Left, -this.Padding.Top);
				value.Width += this.Padding.Horizontal;
				value.Height += this.Padding.Vertical;
			}
			else if (value.Width != 0 && value.Height != 0)
			{
				value.Offset(this.Padding.Left, this.Padding.Top);
				value.Width = Math.Max(value.Width - this.Padding.Horizontal, 0);
				value.Height = Math.Max(value.Height - this.Padding.Vertical, 0);
			}

			return value.Width == 0 || value.Height == 0;
		}

		/// <summary>
		/// There is no clamping here. Shrinking Size(2,10) by Padding(3) gives (-4,4).
		/// </summary>
		private void ApplyPadding(ref Size value, bool expand)
		{
			if (expand)
			{
				value.Width += this.Padding.Horizontal;
				value.Height += this.Padding.Vertical;
			}
			else
			{
				value.Width -= this.Padding.Horizontal;
				value.Height -= this.Padding.Vertical;
			}
		}

		internal Size MeasureControl(Node pNode, DrawContext pContext)
		{
			// With WrapContent, pContext.Bounds is shrunk by the padding before measuring, so
			// wrapping uses the inner width.
			if (this.HasFeature(eNodeControlFeature.WrapContent))
			{
				this.ApplyPadding(ref pContext.Bounds, false);
			}

			Size l = this.MeasureSize(pNode, pContext);
			// Padding is added only to non-empty content, so an empty control takes no space. With
			// Padding(3), 40x16 becomes 46x22.
			if (l.Width > 0 || l.Height > 0)
			{
				this.ApplyPadding(ref l, true);
			}

			return l;
		}

		// Summary:
		//     When overridden in a derived class, measures the size required to draw this
		//     node control.
		//
		// Parameters:
		//   pNode:
		//     Specifies the node that should be measured.
		//
		//   pContext:
		//     The DrawContext that hold the current drawing state.
		//
		// Returns:
		//     The size of the content without padding.
		protected abstract Size MeasureSize(Node pNode, DrawContext pContext);

		// Summary:
		//     When overridden in a derived class, draws this node control.
		protected internal abstract void Draw(Node pNode, DrawContext pContext);

		// Summary:
		//     Measures the size required to draw a text.
		//
		// Parameters:
		//   pText:
		//     Specifies the text to measure.
		//
		//   pContext:
		//     The DrawContext that hold the current drawing state.
		//
		//   pFont:
		//     Specifies the font that should be used when measuring the text.
		//
		//   pSupportHtml:
		//     A boolean value specifying if the text should be measured as HTML.
		//
		//   pWrapText:
		//     A boolean value specifying if the text could be wrapped onto next line.
		//
		// Returns:
		//     The size of the text.
		protected Size MeasureText(string pText, DrawContext pContext, Font pFont, bool pSupportHtml, bool pWrapText)
		{
			eTextOptions l = eTextOptions.None;
			if (pSupportHtml)
			{
				l |= eTextOptions.SupportHtml;
			}
			if (pWrapText)
			{
				// A wrap request is honoured only while cj.DisableWrapText is clear in og.
				if ((pContext.og & cj.DisableWrapText) == 0)
				{
					l |= eTextOptions.WrapText;
				}
			}

			return TextHelper.MeasureText(pText, pContext, pFont, l);
		}

		private void RefreshTreeView()
		{
			if (this.TreeView != null)
			{
				this.TreeView.qd();
			}
		}

		// Summary:
		//     Fire when any mouse button is clicked over this control.
		protected internal virtual void MouseDown(MouseActionArgs pArgs, DrawContext pContext)
		{
		}

		// Summary:
		//     Processes the mouse press before MouseDown; follows HTML links when supported.
		//
		// Parameters:
		//   pArgs:
		//
		//   pContext:
		//     The DrawContext that hold the current drawing state.
		protected internal virtual void MouseDownPreProcess(MouseActionArgs pArgs, DrawContext pContext)
		{
			// The base GetHtmlTag throws, so any control that sets SupportHtml must override it. A
			// link hit is passed to alf and marks the press as handled.
			if (!this.IsInternal && this.HasFeature(eNodeControlFeature.SupportHtml))
			{
				HtmlTextTag l = this.GetHtmlTag(pArgs.Node, pContext);
				if (l != null && l.Link != null)
				{
					this.TreeView.alf(pArgs.Node, this, l.Link);
					pArgs.Handled = true;
				}
			}
		}

		// Summary:
		//     When any mouse button is released over this control.
		protected internal virtual void MouseUp(MouseActionArgs pArgs)
		{
		}

		// Summary:
		//     When any mouse button is double clicked over this control. By default this does
		//     nothing.
		protected internal virtual void MouseDoubleClick(MouseActionArgs pArgs)
		{
		}

		// Summary:
		//     Fires when the mouse pointer moves over the node on MouseMove event of FlexibleTreeView.
		//
		// Parameters:
		//   pArgs:
		//     The standard mouse event arguments.
		//
		//   pContext:
		//     The DrawContext that hold the current drawing state.
		protected internal virtual void MouseMove(MouseActionArgs pArgs, DrawContext pContext)
		{
			// Shows LinkCursor over a link, otherwise calls ald, then refreshes the tree on every
			// move.
			if (!this.IsInternal && this.HasFeature(eNodeControlFeature.SupportHtml) && TreeView.akr())
			{
				HtmlTextTag l = GetHtmlTag(pArgs.Node, pContext);
				if (l != null && l.Link != null)
				{
					TreeView.pm(pContext.oh.LinkCursor);
				}
				else
				{
					TreeView.ald();
				}

				RefreshTreeView();
			}
		}

		// Summary:
		//     When the mouse pointer enter this control.
		protected internal virtual void MouseEnter(MouseActionArgs pArgs)
		{
		}

		// Summary:
		//     When the mouse pointer leaves this control.
		protected internal virtual void MouseLeave(MouseActionArgs pArgs)
		{
			// Internal controls skip this. All others call ald, but refresh only when HTML is
			// supported.
			if (this.IsInternal)
			{
				return;
			}

			this.TreeView.ald();
			if (this.HasFeature(eNodeControlFeature.SupportHtml))
			{
				this.RefreshTreeView();
			}
		}

		// Summary:
		//     Fired when the key is pressed and the node control is active.
		protected internal virtual void KeyDown(KeyEventArgs pArgs)
		{
		}

		// Summary:
		//     Fired when the key is released and the node control is active.
		protected internal virtual void KeyUp(KeyEventArgs pArgs)
		{
		}

		// Summary:
		//     Gets the node control style set for this node or null if the control has no
		//     style. By default, null is returned. Reimplement to change this behavior.
		protected virtual NodeControlStyle GetStyle()
		{
			return null;
		}

		/// <summary>
		/// Unlike the TreeView setter, this sets the field without touching NodeControls. The
		/// handler is the only receiver of OnControlChanged, so changes made before this call are
		/// not reported.
		/// </summary>
		internal void Attach(FlexibleTreeView pTreeView, az pChanged)
		{
			this.controlChangedHandler = pChanged;
			this.treeView = pTreeView;
		}

		// Summary:
		//     Compares two nodes and provides information about which one of them is higher.
		//     Default implementation compares the Node.Text properties.
		//
		// Parameters:
		//   pNode1:
		//     Specifies the node to compare to the second one.
		//
		//   pNode2:
		//     Specifies the node to compare to the first one.
		//
		// Returns:
		//     A value of the CompareResult indicating the comparison result.
		protected internal virtual eCompareResult CompareNodes(Node pNode1, Node pNode2)
		{
			// Both arguments are required. The same node, or equal Text (including both null), is
			// Equal.
			if (pNode1 == null)
			{
				throw new ArgumentNullException("pNode1");
			}

			if (pNode2 == null)
			{
				throw new ArgumentNullException("pNode2");
			}

			if (object.ReferenceEquals(pNode1, pNode2) || pNode1.Text == pNode2.Text)
			{
				return eCompareResult.Equal;
			}

			if (pNode1.Text != null)
			{
				// This is a culture-sensitive string comparison. Its raw result is cast to
				// eCompareResult.
				return (eCompareResult)pNode1.Text.CompareTo(pNode2.Text);
			}
			else
			{
				// Here pNode1.Text is null and pNode2.Text is not, so the comparison is reversed
				// and negated. Null text therefore sorts before any string.
				return (eCompareResult)(-pNode2.Text.CompareTo(pNode1.Text));
			}
		}

		// Summary:
		//     Gets the font that is used to draw the content. If the pCheckHover argument
		//     is true, the node is hot and the tree's hot tracking is enabled, a newly
		//     allocated underlined font is returned, which needs to be disposed.
		//
		// Parameters:
		//   pNode:
		//     The node for which we want to get the font.
		//
		//   pContext:
		//     The DrawContext with the default font.
		//
		//   pCheckHover:
		//     If true, the mouse activity is also taken into account (hot tracking style).
		//
		// Returns:
		//     A font that should be used to draw a content.
		protected Font GetFont(Node pNode, DrawContext pContext, bool pCheckHover)
		{
			Font font = this.GetFont(pNode, pContext);
			// Requires an attached tree. A new Font is returned only when the font is not already
			// underlined; the caller must dispose that one, but not the shared font returned
			// otherwise.
			if (pCheckHover && ((pContext.SelectionState & eNodeSelectionState.IsHot) != 0) && this.TreeView.HotNodeStyle.HotTrack && (font.Style & FontStyle.Underline) == FontStyle.Regular)
			{
				return new Font(font, font.Style | FontStyle.Underline);
			}

			return font;
		}

		protected Font GetFont(Node pNode, DrawContext pContext)
		{
			// Throws when detached, even if the style could supply a font.
			if (this.TreeView == null)
			{
				throw new InvalidOperationException();
			}

			// A font in the control style overrides the node's font.
			NodeControlStyle l = this.GetStyle();
			if (l != null && l.Font != null)
			{
				return l.Font;
			}
			else
			{
				return pNode.GetFont(this, pContext);
			}
		}

		// Summary:
		//     This returns the color of the node text. First, tries to find the text color
		//     in the control style and next in the node. If not found it takes the color
		//     from pContext.
		//
		// Parameters:
		//   pNode:
		//     The node for which we want to find the color.
		//
		//   pContext:
		//     The DrawContext with the default text colors.
		//
		// Returns:
		//     A color that should be used to draw a text for a pNode in a given context.
		protected virtual Color GetTextColor(Node pNode, DrawContext pContext)
		{
			// Lookup order is style, then node, then context. At each level Color.Empty means not
			// set, and the same state value is used as the key in all three.
			eTextColor textColorState = this.GetTextColorState(pContext);
			Color color = Color.Empty;
			NodeControlStyle l = this.GetStyle();
			if (l != null)
			{
				color = l.GetColor((uint)textColorState);
			}

			if (color.IsEmpty)
			{
				color = pNode.GetColor(this, textColorState);
				if (color.IsEmpty)
				{
					color = pContext.GetColor((eColor)textColorState);
				}
			}

			return color;
		}

		private eTextColor GetTextColorState(DrawContext pContext)
		{
			// Disabled focused and focused-inactive share one color, and likewise for selected and
			// hot. SoftSelect is treated as Hot. Any other state falls back to enabled and focus.
			eNodeSelectionState selState = pContext.SelectionState;
			switch (selState)
			{
			case eNodeSelectionState.Focused:
				if (!pContext.Enabled)
				{
					return eTextColor.TextDisabledFocused;
				}
				return eTextColor.TextEnabledFocused;
			case eNodeSelectionState.FocusedInactive:
				if (!pContext.Enabled)
				{
					return eTextColor.TextDisabledFocused;
				}
				return eTextColor.TextEnabledFocusedInactive;
			case eNodeSelectionState.Selected:
				if (!pContext.Enabled)
				{
					return eTextColor.TextDisabledSelected;
				}
				return eTextColor.TextEnabledSelected;
			case eNodeSelectionState.SelectedInactive:
				if (!pContext.Enabled)
				{
					return eTextColor.TextDisabledSelected;
				}
				return eTextColor.TextEnabledSelectedInactive;
			case eNodeSelectionState.Hot:
			case eNodeSelectionState.SoftSelect:
				if (!pContext.Enabled)
				{
					return eTextColor.TextDisabledHot;
				}
				return eTextColor.TextEnabledHot;
			case eNodeSelectionState.HotInactive:
			case eNodeSelectionState.SoftSelectInactive:
				if (!pContext.Enabled)
				{
					return eTextColor.TextDisabledHot;
				}
				return eTextColor.TextEnabledHotInactive;
			default:
				if (!pContext.Enabled)
				{
					return eTextColor.TextDisabled;
				}
				if (!pContext.IsFocused)
				{
					return eTextColor.TextEnabledInactive;
				}
				return eTextColor.TextEnabled;
			}
		}

		// Summary:
		//     This method raises the control change notification. It is used always after
		//     node control's properties change.
		protected void OnControlChanged(eNodeControlChangeType pChangeType)
		{
			this.OnControlChanged(pChangeType, null);
		}

		// Summary:
		//     This method raises the control change notification with additional data. It
		//     is used always after node control's properties change.
		protected void OnControlChanged(eNodeControlChangeType pChangeType, object pData)
		{
			if (this.controlChangedHandler != null)
			{
				this.controlChangedHandler(this, pChangeType, pData);
			}
		}

		protected internal virtual string GetTooltipText(Node pNode, DrawContext pDrawContext)
		{
			return null;
		}

		// Summary:
		//     Sets the state of the feature.
		//
		// Parameters:
		//   pFeature:
		//     The feature for which we set the state.
		//
		//   pSupports:
		//     The state of the feature. If set to true (supports a feature) the appropriate
		//     bit mask is set otherwise masked out.
		protected void SetFeatureState(eNodeControlFeature pFeature, bool pSupports)
		{
			// Clearing removes every bit of pFeature, so a combined value clears all of them.
			if (pSupports)
			{
				this.features |= pFeature;
			}
			else
			{
				this.features = (eNodeControlFeature)((int)this.features & ~(int)pFeature);
			}
		}

		// Summary:
		//     Used to forcefully disable some feature. By default this does nothing.
		//
		// Parameters:
		//   pFeature:
		//     The feature that should be disabled.
		protected virtual void DisableFeature(eNodeControlFeature pFeature)
		{
		}

		internal bool HasFeature(eNodeControlFeature pFeature)
		{
			// True only when every bit of pFeature is set, so a combined value requires all of
			// them.
			return (int)(this.features & pFeature) == (int)pFeature;
		}

		protected virtual HtmlTextTag GetHtmlTag(Node pNode, DrawContext pContext)
		{
			throw new InvalidOperationException();
		}
	}
}
