using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;

using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Text.Html;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    /// <summary>
    /// Provides the <b>ExpandableControl</b> base class.
    /// </summary>
    public abstract class ExpandableControl : BindableControl
    {
        #region Fields
        /// <summary>
        /// Gets or sets whether the control has the auto expand behavior.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool flagAutoExpand = true;
        /// <summary>
        /// Gets or sets whether the control has the expand/collapse behavior.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool flagAllowExpand = true;
        /// <summary>
        /// Gets or sets whether the title of a node control is a HTML text.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool flagTitleSupportHtml;
        /// <summary>
        /// Gets or sets the wrap mode for the title text.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        eTextWrapMode flagTitleWrapMode;
        /// <summary>
        /// Gets or sets the padding between the title and a node control when expanded.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int flagTitleBottomPadding = 5;
        /// <summary>
        /// Gets or sets whether the title is shown when the node is expanded.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool flagShowTitleWhenExpanded = true;
        /// <summary>
        /// Gets or sets string format properties for a title text.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly StringFormat formatTitle;
        /// <summary>
        /// Gets or sets a <see cref="FontStyleEx"/> for the title text in idle state.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly FontStyleEx titleIdleStyle;
        /// <summary>
        /// Gets or sets a <see cref="FontStyleEx"/> for the title text in the node control's expanded state.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly FontStyleEx titleExpandedStyle;
        /// <summary>
        /// A custom area size for the last control measure operation.
        /// </summary>
        protected Size CustomAreaSize;
        #endregion

        protected ExpandableControl()
        {
            DataFieldName = ResourceStrings.ValueFieldName;
            // The size changes with focus, because IsExpanded depends on the selection state when
            // AutoExpand is on.
            VolatileSize = true;
            // These defaults match the ShouldSerializeTitleAlign and ShouldSerializeTitleTrimming
            // checks, so untouched values are not written by the designer.
            formatTitle = new StringFormat { Alignment = StringAlignment.Near, Trimming = StringTrimming.EllipsisCharacter };
            // Style edits made through the designer raise a Style change through
            // OnFontStyleChanged.
            titleIdleStyle = new FontStyleEx { StyleChanged = OnFontStyleChanged };
            // The expanded title is bold by default.
            titleExpandedStyle = new FontStyleEx { Bold = true, StyleChanged = OnFontStyleChanged };
        }

        #region Properties
        /// <summary>
        /// Gets or sets an auto expand behavior of the control. Auto expand is only works when the title of the node's value is empty.
        /// </summary>
        [DefaultValue(true), Category("Behavior")]
        public bool AutoExpand
        {
            get { return flagAutoExpand; }
            set
            {
                // The change event fires only on a real change, so assigning the same value does
                // not trigger a relayout.
                if (flagAutoExpand != value)
                {
                    flagAutoExpand = value;
                    OnControlChanged(eNodeControlChangeType.AutoExpand);
                }
            }
        }
        /// <summary>
        /// Gets or sets an expand\collapse behavior of the control.
        /// </summary>
        [DefaultValue(true), Category("Behavior")]
        public bool AllowExpand
        {
            get { return flagAllowExpand; }
            set
            {
                if (flagAllowExpand != value)
                {
                    flagAllowExpand = value;
                    OnControlChanged(eNodeControlChangeType.AllowExpand);
                }
            }
        }

        // Title
        /// <summary>
        /// Gets or sets whether the title can display a HTML text.
        /// </summary>
        [Description("Gets or sets a value indicating whether the title can display a HTML text."), Category("Title"), DefaultValue(false)]
        public bool TitleSupportHtml
        {
            get { return flagTitleSupportHtml; }
            set
            {
                if (flagTitleSupportHtml != value)
                {
                    flagTitleSupportHtml = value;
                    // The SupportHtml edit flag is kept in step with this property.
                    SetFlag(EditFlag.SupportHtml, value);
                    OnControlChanged(eNodeControlChangeType.Style);
                }
            }
        }
        /// <summary>
        /// Gets or sets the title text wrap mode.
        /// </summary>
        [Description("Gets or sets the title text wrap mode."), Category("Title")]
        public eTextWrapMode TitleWrapMode
        {
            get { return flagTitleWrapMode; }
            set
            {
                if (flagTitleWrapMode != value)
                {
                    flagTitleWrapMode = value;
                    // The WordWrap edit flag follows IsWrapSupported, which derived classes may
                    // override. It is updated only when the wrap mode actually changes.
                    SetFlag(EditFlag.WordWrap, IsWrapSupported());
                    OnControlChanged(eNodeControlChangeType.WrapMode);
                }
            }
        }
        private bool ShouldSerializeTitleWrapMode()
        {
            // The wrap mode is serialized only when it is not Disabled.
            return TitleWrapMode != eTextWrapMode.Disabled;
        }
        /// <summary>
        /// Gets or sets the padding between the title and a node control when expanded.
        /// </summary>
        [DefaultValue(5), Category("Title")]
        public int TitleBottomPadding
        {
            get { return flagTitleBottomPadding; }
            set
            {
                if (flagTitleBottomPadding != value)
                {
                    flagTitleBottomPadding = value;
                    OnControlChanged(eNodeControlChangeType.TitleBottomPadding);
                }
            }
        }
        /// <summary>
        /// Gets or sets a node control's title text trimming mode.
        /// </summary>
        [Description("Gets or sets a node control's title text trimming mode."), Category("Title"), Localizable(true)]
        public eStringTrimming TitleTrimming
        {
            // The casts between eStringTrimming and StringTrimming rely on both enums having
            // matching numeric values.
            get { return (eStringTrimming) formatTitle.Trimming; }
            set
            {
                if (TitleTrimming != value)
                {
                    // Trimming is stored directly in formatTitle, which Draw and FindHtmlTag both
                    // pass to the text helpers.
                    formatTitle.Trimming = (StringTrimming) value;
                    OnControlChanged(eNodeControlChangeType.Look);
                }
            }
        }
        private bool ShouldSerializeTitleTrimming()
        {
            return TitleTrimming != eStringTrimming.EllipsisCharacter;
        }
        /// <summary>
        /// Gets or sets the node control's title text alignment.
        /// </summary>
        [Description("Gets or sets the node control's title text alignment."), Category("Title"), Localizable(true)]
        public StringAlignment TitleAlign
        {
            get { return formatTitle.Alignment; }
            set
            {
                if (TitleAlign != value)
                {
                    formatTitle.Alignment = value;
                    OnControlChanged(eNodeControlChangeType.Look);
                }
            }
        }
        private bool ShouldSerializeTitleAlign()
        {
            return TitleAlign != StringAlignment.Near;
        }
        /// <summary>
        /// Gets or sets whether the title is shown when a node is expanded. 
        /// This works when the node control is under auto expand behavior.
        /// </summary>
        [DefaultValue(true), Category("Title")]
        public bool ShowTitleWhenExpanded
        {
            get { return flagShowTitleWhenExpanded; }
            set
            {
                if (flagShowTitleWhenExpanded != value)
                {
                    flagShowTitleWhenExpanded = value;
                    OnControlChanged(eNodeControlChangeType.ShowTitleWhenExpanded);
                }
            }
        }
        /// <summary>
        /// Gets the title text style of the not expanded node control.
        /// </summary>
        [Description("Gets the title text style of the not expanded node control."), Category("Title")]
        [TypeConverter(typeof(ExpandableObjectConverter)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FontStyleEx TitleStyle { get { return titleIdleStyle; } }

        private bool ShouldSerializeTitleStyle()
        {
            // A neutral style adds nothing to the base font and is left out of designer code.
            return !TitleStyle.IsNeutral();
        }
        /// <summary>
        /// Gets the title text style of the expanded node control.
        /// </summary>
        [Description("Gets the title text style of the expanded node control."), Category("Title")]
        [TypeConverter(typeof(ExpandableObjectConverter)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FontStyleEx ExpandedTitleStyle { get { return titleExpandedStyle; } }

        private bool ShouldSerializeExpandedTitleStyle()
        {
            return !ExpandedTitleStyle.IsNeutral();
        }
        #endregion

        #region Behavior
        /// <summary>
        /// Determines if the control writes its properties to source code.
        /// </summary>
        /// <returns></returns>
        protected override bool ShouldSerializeDataFieldName()
        {
            // The default field name comes from ResourceStrings.ValueFieldName and is not
            // serialized.
            return DataFieldName != ResourceStrings.ValueFieldName;
        }

        /// <summary>
        /// Measures layout size for a node control.
        /// </summary>
        /// <param name="node">Node instance</param>
        /// <param name="context">Drawing data context</param>
        /// <returns>Layout size for the node control</returns>
        protected override Size MeasureSize(Node node, DrawContext context)
        {
            bool showExpanded = IsExpanded(node, context);
            // CustomAreaSize.Width is set to int.MinValue as a "not measured yet" marker, and this
            // must happen before GetTitleSize runs. GetTitleFont may measure the custom area and
            // store it in CustomAreaSize, and the check below then reuses that result instead of
            // measuring a second time.
            CustomAreaSize.Width = int.MinValue; // Needs to remeasure the area
            bool showTitle = !showExpanded || ShowTitleWhenExpanded;
            Size titleSize = showTitle ? GetTitleSize(node, context) : Size.Empty;
            // A title that measures zero high counts as absent, so no bottom padding is added for
            // it.
            if (titleSize.Height == 0) showTitle = false;
            if (showExpanded)
            {
                // The marker is still present when the title was hidden or empty, because
                // GetTitleFont was never called; only then is the custom area measured here.
                if (CustomAreaSize.Width == int.MinValue) CustomAreaSize = MeasureCustomArea(node, context);
                titleSize.Height += CustomAreaSize.Height;
                // Padding goes in only when both a title and a non-empty custom area are shown.
                // For example, a title of height 16, a custom area of 40 and padding 5 give 61.
                if (CustomAreaSize.Height > 0 && showTitle) titleSize.Height += TitleBottomPadding;
                if (CustomAreaSize.Width > titleSize.Width) titleSize.Width = CustomAreaSize.Width;
            }
            // If nothing has size, the control falls back to one line of the default font so the
            // row does not collapse to zero height.
            if (titleSize.Width == 0 && titleSize.Height == 0) titleSize.Height = context.DefaultFont.Height;
            return titleSize;
        }
        /// <summary>
        /// This returns the size of the area shown under the title when expanded. It can also be
        /// called while drawing, through GetTitleFont, so it should only measure.
        /// </summary>
        protected abstract Size MeasureCustomArea(Node node, DrawContext context);
        /// <summary>
        /// Draws a node control.
        /// </summary>
        /// <param name="node">Node instance</param>
        /// <param name="context">Drawing data context</param>
        protected internal override void Draw(Node node, DrawContext context)
        {
            var bounds = context.Bounds;
            // A zero-width or zero-height cell has nothing to draw.
            if (bounds.Width == 0 || bounds.Height == 0) return;
            int titleHeight = 0;
            bool showExpanded = IsExpanded(node, context);
            if (!showExpanded || ShowTitleWhenExpanded)
            {
                eTextOptions opt = TitleSupportHtml ? eTextOptions.SupportHtml : default(eTextOptions);
                if (TitleWrapMode == eTextWrapMode.WordWrap) opt |= eTextOptions.WrapText;

                #region Title
                // Tag highlighting is added independently of the HTML and wrap options.
                if (Treeview.IsTagHighlightingEnabled()) opt |= eTextOptions.HighlightTag;
                string title = GetTitleText(node);
                Font titleFont = null;
                // An empty title skips font lookup and measurement, leaving titleHeight at 0, so
                // no title or padding is drawn.
                if (!string.IsNullOrEmpty(title))
                {
                    titleFont = GetTitleFont(node, context);
                    titleHeight = MeasureTitleSize(title, titleFont, context).Height;
                }
                if (titleHeight > 0)
                {
                    // Bounds are narrowed to the title line for the text draw; the full bounds
                    // stay in context.Bounds for the custom area below.
                    bounds.Height = titleHeight;
                    var titleColor = GetTitleColor(node, context);
                    // Each SaveAndSetBounds2 must be paired with RestoreBounds, or later drawing
                    // uses the narrowed bounds.
                    context.SaveAndSetBounds2(ref bounds);
                    context.SetClipFromBounds(false); // Text draw around at the pixel - so it is necessary in this case
                    TextLayoutHelper.DrawText(title, context, titleFont, titleColor, formatTitle, opt);
                    context.RestoreBounds();
                }
                #endregion
            }

            #region CustomArea
            if (showExpanded)
            {
                if (titleHeight > 0)
                {
                    // The custom area starts below the title plus padding and takes whatever
                    // remains of the original bounds. For example, Y=0 and Height=100 with a title
                    // of 16 and padding 5 give Y=21 and Height=79.
                    bounds.Y += titleHeight + TitleBottomPadding;
                    bounds.Height = context.Bounds.Bottom - bounds.Y;
                }
                // When the title and padding use up the whole height, the custom area is not
                // drawn.
                if (bounds.Height > 0)
                {
                    context.SaveAndSetBounds2(ref bounds);
                    context.SetClipFromBounds(false);
                    DrawCustomArea(node, context);
                    context.RestoreBounds();
                }
            }
            #endregion
        }
        /// <summary>
        /// It is called with context bounds and clip already set to the area below the title, and
        /// only when that area has positive height.
        /// </summary>
        protected abstract void DrawCustomArea(Node node, DrawContext context);

        void OnFontStyleChanged(FontStyleEx style)
        {
            OnControlChanged(eNodeControlChangeType.Style);
        }

        #region Title
        /// <summary>
        /// Determines if the control supports title word wrap.
        /// </summary>
        /// <returns>True if a control supports title word wrap</returns>
        protected virtual bool IsWrapSupported()
        {
            return TitleWrapMode != eTextWrapMode.Disabled;
        }
        /// <summary>
        /// Gets a title text of the node control.
        /// </summary>
        /// <param name="node">Node instance</param>
        /// <returns></returns>
        protected virtual string GetTitleText(Node node)
        {
            return GetValueAsString(node);
        }
        /// <summary>
        /// Gets a title text color of the node control.
        /// </summary>
        /// <param name="node">Node instance</param>
        /// <param name="context">Drawing data context</param>
        /// <returns></returns>
        protected virtual Color GetTitleColor(Node node, DrawContext context)
        {
            return GetTextColor(node, context);
        }
        /// <summary>
        /// Gets a title font of the node control.
        /// </summary>
        /// <param name="node">Node instance</param>
        /// <param name="context">Drawing data context</param>
        /// <returns></returns>
        protected virtual Font GetTitleFont(Node node, DrawContext context)
        {
            FontStyleEx style;
            bool measureArea;
            var font = GetFont(node, context, true);
            if (IsExpanded(node, context))
            {
                style = ExpandedTitleStyle;
                measureArea = true;
            }
            else
            {
                style = TitleStyle;
                // This measures the area whenever the control is not in auto-expand mode.
                measureArea = !AutoExpand;
            }
            if (measureArea)
            {
                // This writes CustomAreaSize as a side effect, and MeasureSize relies on it to
                // skip a second measurement.
                CustomAreaSize = MeasureCustomArea(node, context);
                // An empty custom area falls back to the idle title style, so the expanded style
                // is not applied when nothing is drawn below the title.
                if (CustomAreaSize.Height <= 0) style = TitleStyle;
            }
            var fontStyle = style.CombineStyle(font.Style);
            // A new Font is created only when the style differs; otherwise the font from GetFont
            // is returned as is.
            if (font.Style != fontStyle) font = new Font(font, fontStyle);
            return font;
        }
        /// <summary>
        /// Gets the title size for the node's control.
        /// </summary>
        /// <param name="node">Node instance</param>
        /// <param name="context">Drawing data context</param>
        /// <returns></returns>
        protected Size GetTitleSize(Node node, DrawContext context)
        {
            string text = GetTitleText(node);
            // Size.Empty here is how MeasureSize learns that there is no title.
            if (string.IsNullOrEmpty(text)) return Size.Empty;
            Font font = GetTitleFont(node, context);
            return MeasureTitleSize(text, font, context);
        }
        private Size MeasureTitleSize(string text, Font font, DrawContext context)
        {
            return MeasureText(text, context, font, TitleSupportHtml, TitleWrapMode != eTextWrapMode.Disabled);
        }
        /// <summary>
        /// Determines if the node control's title is expanded.
        /// </summary>
        /// <param name="node">Node instance</param>
        /// <param name="context">Drawing data context</param>
        /// <returns></returns>
        protected virtual bool IsExpanded(Node node, DrawContext context)
        {
            // AllowExpand = false always wins. With AutoExpand off, the control is always
            // expanded. Otherwise it is expanded only while the node is focused or soft-selected.
            if (!AllowExpand) return false;
            if (!AutoExpand) return true;
            return (context.SelectionState & eNodeSelectionState.IsFocused) != 0 || (context.SelectionState & eNodeSelectionState.IsSoftSelect) != 0;
        }
        /// <summary>
        /// Compare two nodes.
        /// </summary>
        /// <param name="node1">First node</param>
        /// <param name="node2">Second node</param>
        /// <returns></returns>
        public override eCompareResult CompareNodes(Node node1, Node node2)
        {
            if (ReferenceEquals(node1, node2)) return eCompareResult.Equal;
            string s1 = GetTitleText(node1);
            string s2 = GetTitleText(node2);
            if (s1 == s2) return eCompareResult.Equal;
            // Equal strings, including two nulls, were handled above. A null first title yields
            // Higher; otherwise the sign comes from string.CompareTo.
            return s1 == null ? eCompareResult.Higher : (eCompareResult) s1.CompareTo(s2);
        }
        /// <summary>
        /// Gets the node's tooltip text.
        /// </summary>
        /// <param name="node">Node instance</param>
        /// <returns></returns>
        protected internal override string GetTooltipText(Node node, DrawContext drawContext)
        {
            // The tooltip uses the raw value string, not GetTitleText, so overrides of
            // GetTitleText do not change it.
            return GetValueAsString(node);
        }

        /// <summary>
        /// Compute an estimated <see cref="HtmlTextTag"/> in a current node control.
        /// </summary>
        /// <param name="node">Node instance</param>
        /// <param name="context">Drawing data context</param>
        /// <returns></returns>
        protected override HtmlTextTag GetHtmlTag(Node node, DrawContext context)
        {
            // Callers of GetHtmlTag need only the tag, so the title height is discarded.
            int titleHeight;
            return FindHtmlTag(node, context, out titleHeight);
        }
        /// <summary>
        /// Find the estimated <see cref="HtmlTextTag"/> in a current node control.
        /// </summary>
        /// <param name="node">Node instance</param>
        /// <param name="context">Drawing data context</param>
        /// <param name="titleHeight">Title height</param>
        /// <returns></returns>
        protected HtmlTextTag FindHtmlTag(Node node, DrawContext context, out int titleHeight)
        {
            titleHeight = 0;
            // && binds tighter than ||, so this returns null when HTML is off, or when the control
            // is expanded and the title is hidden.
            if (!TitleSupportHtml || IsExpanded(node, context) && !ShowTitleWhenExpanded) return null;
            string title = GetTitleText(node);
            var titleFont = GetTitleFont(node, context);
            titleHeight = MeasureTitleSize(title, titleFont, context).Height;
            int clientHeight = context.Bounds.Height;
            // Bounds are cut to the title height only for the hit test and put back afterwards, so
            // later code sees the original height.
            context.Bounds.Height = titleHeight;
            eTextOptions opt = eTextOptions.SupportHtml;
            if (TitleWrapMode != eTextWrapMode.Disabled) opt |= eTextOptions.WrapText;
            var tag = HtmlTextHelper.HitTestTag(title, context, titleFont, formatTitle, opt);
            context.Bounds.Height = clientHeight;
            return tag;
        }
        #endregion
        #endregion
    }
}
