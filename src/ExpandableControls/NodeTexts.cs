using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.ComponentModel;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    ///  Represents an extensible node control that can display multiline and a formatted text.
    /// </summary>
    public class NodeExpandableTextBox : ExpandableControl
    {
        #region Fields (6)
        //
        // Fields
        //

        private StringFormat mDescriptionFormat;
        private bool mDescriptionSupportHtml;
        private eTextWrapMode mDescriptionWrapMode;
        private string mDescriptionDataFieldName;
        private DisplayFormat mDescriptionDisplayFormat;
        private FontStyleEx mDescriptionStyle;
        #endregion //Fields

        #region Constructors (1)
        //
        // Constructors
        //

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeExpandableTextBox"/> class.
        /// </summary>
        public NodeExpandableTextBox()
        {
            // The identifier is passed as it stands. The text it yields becomes the default
            // description field, and that default must agree with the DefaultValue attribute on
            // DescriptionDataFieldName.
            DescriptionDataFieldName = StringTable.GetString(-1943154961);

            // One StringFormat is shared by measuring, drawing and HTML registration, so all three
            // lay out the description the same way.
            mDescriptionFormat = new StringFormat();
            // These starting values match the DefaultValue attributes on DescriptionAlign and
            // DescriptionTrimming, so the designer does not serialize them.
            mDescriptionFormat.Alignment = StringAlignment.Near;
            mDescriptionFormat.Trimming = StringTrimming.EllipsisCharacter;

            // Any change inside the display format or the style must reach OnControlChanged, or
            // cached node layout would keep the old text.
            mDescriptionDisplayFormat = new DisplayFormat(() => OnDescriptionDisplayFormatChanged());
            mDescriptionStyle = new FontStyleEx();
            mDescriptionStyle.ChangedHandler = OnDescriptionStyleChanged;
        }
        #endregion //Constructors

        #region Properties (7)
        //
        // Properties
        //

        /// <summary>
        /// Gets or sets a value indicating whether the description text can contain a HTML text.
        /// </summary>
        /// <value><c>true</c> if a description text can contain a HTML text; otherwise, <c>false</c>.</value>
        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether the description text can contain a HTML text.")]
        [Category("Description")]
        public bool DescriptionSupportHtml
        {
            get { return mDescriptionSupportHtml; }
            set
            {
                // Setting the same value again raises no change notification.
                if (mDescriptionSupportHtml != value)
                {
                    mDescriptionSupportHtml = value;
                    // The HTML feature is switched on only when both the title and the description
                    // allow HTML. Description HTML alone leaves the feature off.
                    SetFeatureState(eNodeControlFeature.SupportHtml, value && TitleSupportHtml);
                    OnControlChanged(eNodeControlChangeType.Style);
                }
            }
        }

        /// <summary>
        /// Gets or sets the description text wrap mode.
        /// </summary>
        /// <value>The description wrap mode.</value>
        [Description("Gets or sets the description text wrap mode.")]
        [DefaultValue(eTextWrapMode.Disabled)]
        [Category("Description")]
        public eTextWrapMode DescriptionWrapMode
        {
            get { return mDescriptionWrapMode; }
            set
            {
                if (mDescriptionWrapMode != value)
                {
                    mDescriptionWrapMode = value;
                    // The wrap feature is recomputed from the override, which also keeps wrapping
                    // on when the base control wraps.
                    SetFeatureState(eNodeControlFeature.WrapContent, IsSupportWrapping());
                    OnControlChanged(eNodeControlChangeType.WrapMode);
                }
            }
        }

        /// <summary>
        /// Gets or sets the description text trimming mode.
        /// </summary>
        /// <value>The description trimming.</value>
        [Category("Description")]
        [Description("Gets or sets the description text trimming mode.")]
        [DefaultValue(eStringTrimming.EllipsisCharacter)]
        public eStringTrimming DescriptionTrimming
        {
            // The two enums are cast by numeric value, so their member values must line up one for
            // one.
            get { return (eStringTrimming)mDescriptionFormat.Trimming; }
            set
            {
                // There is no equality check here, so every assignment raises a Look change, even
                // when the value is the same.
                mDescriptionFormat.Trimming = (StringTrimming)value;
                OnControlChanged(eNodeControlChangeType.Look);
            }
        }

        /// <summary>
        /// Gets or sets the description text alignment.
        /// </summary>
        /// <value>The description alignment.</value>
        [Description("Gets or sets the description text alignment.")]
        [Category("Description")]
        [DefaultValue(StringAlignment.Near)]
        [Localizable(true)]
        public StringAlignment DescriptionAlign
        {
            get { return mDescriptionFormat.Alignment; }
            set
            {
                // The current value is compared through the getter, which reads the shared
                // StringFormat.
                if (DescriptionAlign != value)
                {
                    mDescriptionFormat.Alignment = value;
                    OnControlChanged(eNodeControlChangeType.Look);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the data source field for displaying the expandable node description.
        /// </summary>
        /// <value>The name of the description data field.</value>
        [Category("Description")]
        [DefaultValue("Description")]
        public string DescriptionDataFieldName
        {
            get { return mDescriptionDataFieldName; }
            set
            {
                if (mDescriptionDataFieldName != value)
                {
                    mDescriptionDataFieldName = value;
                    OnControlChanged(eNodeControlChangeType.DescriptionDataFieldName);
                }
            }
        }

        /// <summary>
        /// Gets the value display format for the description text.
        /// </summary>
        /// <value>The display format.</value>
        [Category("Description")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DisplayFormat DescriptionDisplayFormat
        {
            get { return mDescriptionDisplayFormat; }
        }
        /// <summary>
        /// Determines whether the <see cref="DescriptionDisplayFormat"/> should be serialized.
        /// </summary>
        private bool ShouldSerializeDescriptionDisplayFormat()
        {
            // The format is written only when something in it is set. An empty format relies on
            // the object the constructor created.
            return !DescriptionDisplayFormat.IsEmpty();
        }

        /// <summary>
        /// Gets the description text style.
        /// </summary>
        /// <value>The style.</value>
        [Description("Gets the description text style.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Description")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public FontStyleEx DescriptionStyle
        {
            get { return mDescriptionStyle; }
        }
        /// <summary>
        /// Determines whether the <see cref="DescriptionStyle"/> should be serialized.
        /// </summary>
        private bool ShouldSerializeDescriptionStyle()
        {
            // A Regular style is treated as the default and is left out of serialization.
            return !DescriptionStyle.IsEqual(FontStyle.Regular);
        }
        #endregion //Properties

        #region Methods (7)
        //
        // Methods
        //

        private void OnDescriptionDisplayFormatChanged()
        {
            OnControlChanged(eNodeControlChangeType.DescriptionDisplayFormat);
        }

        /// <summary>
        /// The style argument is not used, because any style change triggers a relayout.
        /// </summary>
        private void OnDescriptionStyleChanged(FontStyleEx pStyle)
        {
            OnControlChanged(eNodeControlChangeType.Style);
        }

        /// <summary>
        /// Implements measuring of custom control content for the specified node and the context.
        /// </summary>
        /// <param name="pNode">The node to measure.</param>
        /// <param name="pContext">The draw context.</param>
        /// <returns>The size of the custom area.</returns>
        protected override Size MeasureCustomArea(Node pNode, DrawContext pContext)
        {
            string ltDescription = GetValueAsString(pNode);

            Font ltDescrFont = GetFontForDescription(pNode, pContext);

            // The same font and wrap decision are used here as in DrawCustomArea. If they
            // differed, the measured size would not fit the drawn text.
            Size ltDescrSize = MeasureText(ltDescription, pContext, ltDescrFont, DescriptionSupportHtml, DescriptionWrapMode != eTextWrapMode.Disabled);

            return ltDescrSize;
        }

        /// <summary>
        /// Implements custom control drawing for the specified node and the context.
        /// </summary>
        /// <param name="pNode">The node to draw.</param>
        /// <param name="pContext">The draw context.</param>
        protected override void DrawCustomArea(Node pNode, DrawContext pContext)
        {
            // Tag highlighting depends on the tree view setting and is applied only when drawing.
            // Measuring does not include it.
            eTextOptions ltOptions = DescriptionSupportHtml ? eTextOptions.SupportHtml : eTextOptions.None;

            if (DescriptionWrapMode != eTextWrapMode.Disabled)
            {
                ltOptions |= eTextOptions.WrapText;
            }

            if (TreeView.GetHighlightTags())
            {
                ltOptions |= eTextOptions.HighlightTag;
            }

            string ltDescr = GetValueAsString(pNode);
            Font ltFont = GetFontForDescription(pNode, pContext);

            TextHelper.DrawText(ltDescr, pContext, ltFont,
                pContext.GetColor(GetColorFor(pContext)), mDescriptionFormat, ltOptions);
        }

        /// <summary>
        /// Determines whether the control should be wrapped.
        /// </summary>
        /// <returns>Is the control supports wrapping or not.</returns>
        protected override bool IsSupportWrapping()
        {
            // Wrapping is on if either the base control or the description asks for it. It is
            // never turned off here when the base wants it.
            return base.IsSupportWrapping() || DescriptionWrapMode != eTextWrapMode.Disabled;
        }

        private string GetValueAsString(Node pNode)
        {
            return GetValueAsString(pNode, DescriptionDisplayFormat, DescriptionDataFieldName);
        }
        /// <summary>
        /// Gets the font containing text of the description.
        /// </summary>
        /// <param name="pNode">The node to draw.</param>
        /// <param name="pContext">The draw context.</param>
        /// <returns>The description font.</returns>

        private Font GetFontForDescription(Node pNode, DrawContext pContext)
        {
            // A new Font is built only when the description style changes the node font's style.
            // Otherwise the font from GetFont is returned as it is.
            Font ltFont = GetFont(pNode, pContext);
            FontStyle ltStyle = DescriptionStyle.ApplyTo(ltFont.Style);
            if (ltFont.Style != ltStyle)
            {
                ltFont = new Font(ltFont, ltStyle);
            }
            return ltFont;
        }

        /// <summary>
        /// Returns the text color for a description depending on the specified draw context.
        /// </summary>
        /// <param name="pContext">The draw context.</param>
        /// <returns>Returns eColor value defining the text color.</returns>
        private eColor GetColorFor(DrawContext pContext)
        {
            // Each selection state picks an enabled or disabled color. FocusedInactive and
            // SelectedInactive reuse the disabled Focused and Selected colors when disabled.
            switch (pContext.SelectionState)
            {
                case eNodeSelectionState.Focused:
                    return pContext.Enabled ? eColor.NCExpandableDescrEnabledFocused : eColor.NCExpandableDescrDisabledFocused;
                case eNodeSelectionState.FocusedInactive:
                    return pContext.Enabled ? eColor.NCExpandableDescrEnabledFocusedInactive : eColor.NCExpandableDescrDisabledFocused;
                case eNodeSelectionState.Selected:
                    return pContext.Enabled ? eColor.NCExpandableDescrEnabledSelected : eColor.NCExpandableDescrDisabledSelected;
                case eNodeSelectionState.SelectedInactive:
                    return pContext.Enabled ? eColor.NCExpandableDescrEnabledSelectedInactive : eColor.NCExpandableDescrDisabledSelected;
            }

            // When there is no selection, the enabled color also depends on whether the context is
            // focused.
            return pContext.Enabled ?
                pContext.IsFocused ? eColor.NCExpandableDescrEnabled : eColor.NCExpandableDescrEnabledInactive : eColor.NCExpandableDescrDisabled;
        }

        /// <summary>
        /// returns the Html tag for drawing HTML supported content.
        /// </summary>
        /// <param name="pNode">The node to draw.</param>
        /// <param name="pContext">The draw context.</param>
        protected override HtmlTextTag GetHtmlTag(Node pNode, DrawContext pContext)
        {
            int ltTagOffsetY;
            // A tag that FindHtmlTag already found takes priority. The description is registered
            // only if none was found, HTML is enabled for the description, and the node is
            // expanded.
            HtmlTextTag ltTag = FindHtmlTag(pNode, pContext, out ltTagOffsetY);
            if (ltTag == null && DescriptionSupportHtml && IsExpanded(pNode, pContext))
            {
                if (ShowTitleWhenExpanded)
                {
                    // The description sits below the title. For example, an offset of 20 plus a
                    // padding of 4 turns bounds with Y 0 and Height 30 into Y 24 and Height 6.
                    ltTagOffsetY += TitleBottomPadding;

                    pContext.Bounds.Y += ltTagOffsetY;
                    pContext.Bounds.Height -= ltTagOffsetY;

                    // If the title leaves no room, no HTML tag is registered and null is returned.
                    if (pContext.Bounds.Height <= 0)
                    {
                        //to improve performance when the control is small
                        return null;
                    }
                }
                string ltDescr = GetValueAsString(pNode);
                Font ltFont = GetFontForDescription(pNode, pContext);

                // HTML is always on in this path. Tag highlighting is not added here, unlike in
                // DrawCustomArea.
                eTextOptions ltOptions = eTextOptions.SupportHtml;
                if (DescriptionWrapMode != eTextWrapMode.Disabled)
                {
                    ltOptions |= eTextOptions.WrapText;
                }

                ltTag = HtmlTextHelper.RegisterHtmlText(ltDescr, pContext, ltFont, mDescriptionFormat, ltOptions);
            }
            return ltTag;
        }
        #endregion //Methods
    }
}
