using System;
using System.ComponentModel;
using System.Drawing;
using eStringAlignment = System.Drawing.StringAlignment;
using eFontStyle = System.Drawing.FontStyle;
using eStringFormat = System.Drawing.StringFormat;

namespace QuataVik.FlexibleTreeView
{
	/// <summary>Represents an base class of all custom node controls that can be in the expanded state.</summary>
	/// <remarks> Use this class as a <b>base class</b> for all your own custom drawn node controls.
	/// If a node control can be resized on mouse drag (like the <see cref="ImageRowControl">ImageRowControl</see>), please,
	/// use the <see cref="ResizableControl">ResizableControl</see> class instead of this class, because it is already
	/// derived from this class.</remarks>
	public abstract class ExpandableControl : BindableControl
	{
		protected ExpandableControl()
		{
			// This default must match the "Title" value tested in ShouldSerializeDataFieldName, or
			// the default gets serialized.
			DataFieldName = "Title";
			IsMultiRow = true;
			m_Alignment = new eStringFormat();
			m_Alignment.Alignment = eStringAlignment.Near;
			// This StringFormat also backs TitleTrimming and TitleAlign, and is used for drawing
			// and HTML hit testing.
			m_Alignment.Trimming = StringTrimming.EllipsisCharacter;
			m_TitleCollapsedStyle = new FontStyleEx();
			// Both title styles route their changes through OnTitleStyleChanged, which raises a
			// Style change.
			m_TitleCollapsedStyle.StyleChanged = new TreeAction<FontStyleEx>(OnTitleStyleChanged);
			m_TitleExpandedStyle = new FontStyleEx();
			// The bold default must match the Bold baseline in ShouldSerializeExpandedTitleStyle.
			m_TitleExpandedStyle.Bold = true; 
			m_TitleExpandedStyle.StyleChanged = new TreeAction<FontStyleEx>(OnTitleStyleChanged);
		}

		private bool m_AutoExpand = true;
		private bool m_AllowExpand = true;
		private bool m_TitleSupportHtml;
		private eTextWrapMode m_TitleWrapMode;
		private eStringFormat m_Alignment;
		private int m_TitleBottomPadding = 5;
		private FontStyleEx m_TitleCollapsedStyle;
		private FontStyleEx m_TitleExpandedStyle;
		private bool m_ShowTitleWhenExpanded = true;

		/// <summary>The measured size of the custom area.</summary>
		protected Size CustomAreaSize;

		/// <summary>Measures the size of the custom area.</summary>
		/// <param name="pNode">The measured node.</param>
		/// <param name="pContext">The draw context.</param>
		protected abstract Size MeasureCustomArea(Node pNode, DrawContext pContext);

		/// <summary>Draws the custom area.</summary>
		/// <param name="pNode">The drawn node.</param>
		/// <param name="pContext">The draw context.</param>
		protected abstract void DrawCustomArea(Node pNode, DrawContext pContext);

		/// <summary>
		/// Gets or sets whether the custom area is automatically expanded.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool AutoExpand
		{
			get { return m_AutoExpand; }
			set
			{
				if (m_AutoExpand != value)
				{
					m_AutoExpand = value;
					this.OnControlChanged(eNodeControlChangeType.AutoExpand);
				}
			}
		}

		/// <summary>Gets or sets whether the node can expand.</summary>
		/// <remarks>If this property is set to <c>false</c>, the node is always in the non expanded state
		/// (since it cannot expand). This property only affect the items that are DIRECTLY using this class.
		/// The child items of such items are still allowed to expand.</remarks>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AllowExpand
		{
			get { return m_AllowExpand; }
			set
			{
				if (m_AllowExpand != value)
				{
					m_AllowExpand = value;
					this.OnControlChanged(eNodeControlChangeType.AllowExpand);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the title can display a HTML text.
		/// </summary>
		[DefaultValue(false)]
		[Description("Gets or sets a value indicating whether the title can display a HTML text.")]
		[Category("Title")]
		public bool TitleSupportHtml
		{
			get { return m_TitleSupportHtml; }
			set
			{
				if (m_TitleSupportHtml != value)
				{
					m_TitleSupportHtml = value;
					// The feature flag and the Style change are raised together so HTML handling
					// and layout are refreshed.
					this.SetFeatureState(eNodeControlFeature.SupportHtml, value);
					this.OnControlChanged(eNodeControlChangeType.Style);
				}
			}
		}
		
		/// <summary>Gets or sets the title text wrap mode.</summary>
		[Description("Gets or sets the title text wrap mode.")]
		[DefaultValue(eTextWrapMode.Disabled)]
		[Category("Title")]
		public eTextWrapMode TitleWrapMode
		{
			get { return m_TitleWrapMode; }
			set
			{
				if (m_TitleWrapMode != value)
				{
					m_TitleWrapMode = value;
					// The feature state comes from the virtual IsSupportWrapping, so overrides in
					// derived controls decide whether wrapping is reported.
					this.SetFeatureState(eNodeControlFeature.WrapContent, IsSupportWrapping());
					this.OnControlChanged(eNodeControlChangeType.WrapMode);
				}
			}
		}

		/// <summary>Gets or sets the number of pixels between the bottom border of the title text and the top
		/// border of the custom area, in the expanded state.</summary>
		[Category("Title")]
		[DefaultValue(5)]
		public int TitleBottomPadding
		{
			get { return m_TitleBottomPadding; }
			set
			{
				if (m_TitleBottomPadding != value)
				{
					m_TitleBottomPadding = value;
					this.OnControlChanged(eNodeControlChangeType.TitleBottomPadding);
				}
			}
		}

		/// <summary>Gets or sets a node control`s title text trimming mode.</summary>
		[Category("Title")]
		[DefaultValue(eStringTrimming.EllipsisCharacter)]
		[Localizable(true)]
		[Description("Gets or sets a node control`s title text trimming mode.")]
		public eStringTrimming TitleTrimming
		{
			get { return (eStringTrimming) m_Alignment.Trimming; }
			set
			{
				// The getter and setter cast between eStringTrimming and StringTrimming, which
				// needs both enums to share numeric values.
				if (TitleTrimming != value)
				{
					m_Alignment.Trimming = (StringTrimming) value;
					this.OnControlChanged(eNodeControlChangeType.Look);
				}
			}
		}

		/// <summary>Gets or sets a node control`s title text alignment.</summary>
		[Description("Gets or sets a node control`s title text alignment.")]
		[DefaultValue(eStringAlignment.Near)]
		[Localizable(true)]
		[Category("Title")]
		public eStringAlignment TitleAlign
		{
			get { return m_Alignment.Alignment; }
			set
			{
				if (TitleAlign != value)
				{
					m_Alignment.Alignment = value;
					OnControlChanged(eNodeControlChangeType.Look);
				}
			}
		}

		/// <summary>Gets or sets a value indicating whether the title should be the part of
		/// the node when it is expanded or whether it should be hidden.</summary>
		/// <remarks>If this value is set to <c>true</c>, the title will always be visible, otherwise it will only be
		/// visible when the node is not expanded </remarks>
		[DefaultValue(true)]
		[Category("Title")]
		public bool ShowTitleWhenExpanded
		{
			get { return m_ShowTitleWhenExpanded; }
			set
			{
				if (m_ShowTitleWhenExpanded != value)
				{
					m_ShowTitleWhenExpanded = value;
					this.OnControlChanged(eNodeControlChangeType.ShowTitleWhenExpanded);
				}
			}
		}

		/// <summary>Gets the title text style of the non expanded node control.</summary>
		/// <remarks>If the node is not expanded the non expanded title text settings will be used.</remarks>
		[Category("Title")]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Gets the title text style of the non expanded node control.")]
		public FontStyleEx TitleStyle
		{
			get { return m_TitleCollapsedStyle; }
		}
		/// <summary>
		/// Regular is the baseline because the collapsed style starts with no changes.
		/// </summary>
		private bool ShouldSerializeTitleStyle() { return !TitleStyle.IsEmpty(eFontStyle.Regular); }

		/// <summary>Gets the title text style of the expanded node control.</summary>
		/// <remarks>If the node is expanded the expanded title text settings will be used.</remarks>
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Gets the title text style of the expanded node control.")]
		[Category("Title")]
		public FontStyleEx ExpandedTitleStyle
		{
			get { return m_TitleExpandedStyle; }
		}
		/// <summary>
		/// Bold is the baseline here because the constructor makes the expanded style bold.
		/// </summary>
		private bool ShouldSerializeExpandedTitleStyle() { return !ExpandedTitleStyle.IsEmpty(eFontStyle.Bold); }

		/// <summary>
		/// Determines whether to serialize the <see cref="TreeView.ValueMemberName">DataFieldName</see> property.
		/// </summary>
		protected override bool ShouldSerializeDataFieldName() { return DataFieldName != "Title"; }

		/// <summary>
		/// If the node is not expanded, the size must be equal or greater than the size of the title text.
		/// If the node is expanded, the size can be also equal or greater than the size of the custom area.
		/// <seealso cref="DefaultSize"/>
		/// <seealso cref="MeasureText"/>
		/// </summary>
		protected override Size MeasureSize(Node pNode, DrawContext pContext)
		{
			Size vSize;

			bool vIsExpanded = this.IsExpanded(pNode, pContext);
			bool vShowTitle = !vIsExpanded || this.ShowTitleWhenExpanded;
			if (vShowTitle)
				vSize = this.GetTitleSize(pNode, pContext);
			else
				vSize = Size.Empty;

			if (vIsExpanded)
			{
				// GetTitleSize reaches GetTitleFont, which may already have measured the custom
				// area. The area is measured again only when the title was skipped or when the
				// int.MinValue marker shows nothing was measured. Keep the title measurement
				// before this check.
				if (!vShowTitle || this.CustomAreaSize.Width == int.MinValue)
					this.CustomAreaSize = this.MeasureCustomArea(pNode, pContext);

				vSize.Height += this.CustomAreaSize.Height;
				// The padding goes between title and custom area. It is added only when both are
				// present, so a hidden title or an empty area adds no gap.
				if (this.CustomAreaSize.Height > 0)
				{
					if (vShowTitle)
						vSize.Height += this.TitleBottomPadding;
				}

				if (this.CustomAreaSize.Width > vSize.Width)
					vSize.Width = this.CustomAreaSize.Width;
			}

			// When neither title nor custom area gives any size, the default font height is used
			// so the row keeps a visible height.
			if (vSize.Width == 0 &&
				vSize.Height == 0)
			{
				vSize.Height = pContext.DefaultFont.Height;
			}

			return vSize;
		}

		/// <summary>
		/// Draws the title text and the custom area in the cell rectangle.
		/// </summary>
		internal protected override void Draw(Node pNode, DrawContext pContext)
		{
			// see if there is a point in drawing
			Rectangle vBounds = pContext.Bounds;
			// Nothing is drawn into an empty rectangle.
			if (vBounds.Width == 0 || vBounds.Height == 0)
				return;

			bool vIsExpanded = this.IsExpanded(pNode, pContext);
			bool vShowTitle = !vIsExpanded || this.ShowTitleWhenExpanded;
			int vTitleHeight;

			if (vShowTitle)
			{
				// init title text options
				eTextOptions vTextOptions = eTextOptions.Default;
				if (this.TitleSupportHtml)
					vTextOptions |= eTextOptions.SupportHtml;

				if (this.TitleWrapMode != eTextWrapMode.Disabled)
					vTextOptions |= eTextOptions.WrapText;

				// In design mode the tag highlight option is added to the title.
				if (TreeView.IsDesignMode)
					vTextOptions |= eTextOptions.HighlightTag;
				
				// init title text data
				string vTitleText = this.GetTitleText(pNode);
				Font vTitleFont = this.GetTitleFont(pNode, pContext);
				vTitleHeight = this.GetTitleSize(vTitleText, vTitleFont, pContext).Height;
				// The title is drawn in a strip of its own measured height at the top of the cell.
				vBounds.Height = vTitleHeight;
				
				// draw the title text
				pContext.SaveAndSetBounds(ref vBounds);
				TextHelper.DrawText(vTitleText, pContext, vTitleFont, this.GetTextColor(pNode, pContext), m_Alignment, vTextOptions);
				pContext.RestoreBounds();
			}
			else
				vTitleHeight = 0;

			// draw custom area
			if (vIsExpanded && vBounds.Height > 0)
			{
				if (vShowTitle)
				{
					// The custom area starts below the title plus padding and runs to the original
					// bottom. Example: bounds Y=10, Height=60, title 16, padding 5 gives Y=31,
					// Height=39.
					vBounds.Y += vTitleHeight + this.TitleBottomPadding;
					vBounds.Height = pContext.Bounds.Bottom - vBounds.Y;
				}

				pContext.SaveAndSetBounds(ref vBounds);
				this.DrawCustomArea(pNode, pContext);
				pContext.RestoreBounds();
			}
		}
	
		private void OnTitleStyleChanged(FontStyleEx obj)
		{
			this.OnControlChanged(eNodeControlChangeType.Style);
		}
		
		/// <summary>Indicates whether the title supports word wrapping.</summary>
		/// <remarks>Please, override this method if derived from this class. The base implementation returns
		/// <c>false</c> if the title wrap-mode is set to disabled. Otherwise, it returns <c>true</c>.</remarks>
		protected virtual bool IsSupportWrapping()
		{
			return this.TitleWrapMode != eTextWrapMode.Disabled;
		}

		
		/// <summary>
		/// Measures the size of the title text.
		/// </summary>
		protected Size GetTitleSize(Node pNode, DrawContext pContext)
		{
			string vText = this.GetTitleText(pNode);
			Font vFont = this.GetTitleFont(pNode, pContext);
			return this.GetTitleSize(vText, vFont, pContext);
		}
		private Size GetTitleSize(string pText, Font pFont, DrawContext pContext)
		{
			return this.MeasureText(pText, pContext, pFont, this.TitleSupportHtml, this.TitleWrapMode != eTextWrapMode.Disabled);
		}

		/// <summary>Gets the title text of the node. By default, it returns the value of <see cref="BindableControl.GetValueAsString">BindableControl.GetValueAsString</see> method.</summary>
		/// <param name="pNode">The reference to the node object.</param>
		protected string GetTitleText(Node pNode)
		{
			return this.GetValueAsString(pNode);
		}

		private Font GetTitleFont(Node pNode, DrawContext pContext)
		{
			Font vFont = this.GetFont(pNode, pContext, true);
			bool vAutoResize;
			FontStyleEx vStyle;

			if (this.IsExpanded(pNode, pContext))
			{
				vStyle = this.ExpandedTitleStyle;
				vAutoResize = true;
			}
			else
			{
				vStyle = this.TitleStyle;
				// When not expanded, the area is measured only if AutoExpand is off.
				vAutoResize = !this.AutoExpand;
			}

			if (vAutoResize)
			{
				// This call has a side effect that MeasureSize relies on. It stores the measured
				// custom area in CustomAreaSize. In the else branch the Width is set to
				// int.MinValue, which marks the area as not measured.
				this.CustomAreaSize = this.MeasureCustomArea(pNode, pContext);
				// If the custom area is empty (height 0 or less), the collapsed style is used even
				// when expanded. An expanded node with nothing to show then keeps its collapsed
				// title look.
				if (this.CustomAreaSize.Height <= 0)
					vStyle = this.TitleStyle;
			}
			else
				this.CustomAreaSize.Width = int.MinValue;

			eFontStyle vFontStyle = vStyle.ToFontStyle(vFont.Style);
			if (vFont.Style != vFontStyle)
				vFont = new Font(vFont, vFontStyle);

			return vFont;
		}
		
		/// <summary>Indicates whether the custom area should be exanded.</summary>
		/// <remarks> <para>The node control is automatically considered as expandable node control by
		/// the <see cref="TreeView">TreeView</see> class. However, the node control can still provide
		/// the information about whether the node should be expanded or not, since it is responsible
		/// for measuring the node, measuring the child items and drawing the node.</para>
		/// <para> Please, note that if the node is expandable this method is not called at all. If the node
		/// will never be expandable, the node control shouldn`t support the expand option. To find 
		/// the expanded/collapsed state of a node use the <see cref="TreeView.IsNodeExpanded">TreeView.IsNodeExpanded</see> or the
		/// <see cref="TreeView.IsNodeExpanded">TreeView.IsNodeExpanded(pNode, pControl)</see>
		/// method. <see cref="TreeView.IsNodeExpanded">TreeView.IsNodeExpanded</see> method can be
		/// called from any method in your node control implementation.</para>
		/// </remarks>
		/// <param name="pNode">The measured node.</param>
		/// <param name="pContext">The draw context.</param>
		protected bool IsExpanded(Node pNode, DrawContext pContext)
		{
			if (!this.AllowExpand)
				return false;

			// If AllowExpand is false the node is never expanded; otherwise, if AutoExpand is
			// false it is always expanded. With both on, the node is expanded when the focused
			// flag is set, or when the selection state is exactly SoftSelect.
			if (!this.AutoExpand)
				return true;

			// this is soft/extended selected node. Expand it if the control is focused.
			if ((pContext.SelectionState & eNodeSelectionState.IsFocused) == 0)
				return pContext.SelectionState == eNodeSelectionState.SoftSelect;

			// The focused flag is set, so the node expands.
			return true;
		}

		/// <summary>Compares the title strings.</summary>
		/// <param name="pNode1">The first node.</param>
		/// <param name="pNode2">The second node.</param>
		protected internal override eCompareResult CompareNodes(Node pNode1, Node pNode2)
		{
			// The same node always compares Equal without reading its title.
			if (ReferenceEquals(pNode1, pNode2))
				return eCompareResult.Equal;

			string vValue1 = GetTitleText(pNode1);
			string vValue2 = GetTitleText(pNode2);
			// Two null titles compare as Equal. One null first title sorts Higher.
			if (vValue1 == vValue2)
				return eCompareResult.Equal;
			else if (vValue1 == null)
				return eCompareResult.Higher;

			// The CompareTo result is cast straight to eCompareResult.
			return (eCompareResult) vValue1.CompareTo(vValue2);
		}

		/// <summary>
		/// Gets the node data as the string.
		/// </summary>
		/// <remarks>
		/// For example, the <see cref="TextColumn.GetTooltipText" qualify="true" />
		/// method is based on the return value of this method.
		/// </remarks>
		protected internal override string GetTooltipText(Node pNode, DrawContext pDrawContext)
		{
			return this.GetValueAsString(pNode);
		}

		protected override HtmlTextTag GetHtmlTag(Node pNode, DrawContext pContext)
		{
			int vTitleHeight;
			// Only the tag is needed here; the title height is discarded.
			return this.FindHtmlTag(pNode, pContext, out vTitleHeight);
		}
		protected HtmlTextTag FindHtmlTag(Node pNode, DrawContext pContext, out int pTitleHeight)
		{
			// The out value is set first so the early returns report a title height of 0.
			pTitleHeight = 0;
			if (!this.TitleSupportHtml)
				return null;

			// A hidden title has no clickable tags.
			if (this.IsExpanded(pNode, pContext) && !this.ShowTitleWhenExpanded)
				return null;

			// init title text data
			string vTitleText = this.GetTitleText(pNode);
			Font vTitleFont = this.GetTitleFont(pNode, pContext);
			pTitleHeight = this.GetTitleSize(vTitleText, vTitleFont, pContext).Height;
			int vCurrentHeight = pContext.Bounds.Height;
			// The bounds are narrowed to the title strip only for the hit test and restored
			// afterwards. Keep the restore after GetClickableTagAt and on every path out.
			pContext.Bounds.Height = pTitleHeight;

			eTextOptions vTextOptions = eTextOptions.SupportHtml;
			if (this.TitleWrapMode != eTextWrapMode.Disabled)
				vTextOptions |= eTextOptions.WrapText;

			HtmlTextTag vTag = HtmlTextHelper.GetClickableTagAt(vTitleText, pContext, vTitleFont, m_Alignment, vTextOptions);

			pContext.Bounds.Height = vCurrentHeight;

			return vTag;
		}
	}
}
