/*
 * Shows a link in a tree node, built from a link address and a link text through a format string
 * taken from ResourceStrings, and drawn with HTML support turned on. Each part can come from a
 * static property or from the node: LinkStaticValue overrides the node member named by
 * LinkDataFieldName, and LinkTextStaticValue overrides the text the base control reads.
 * GetValueAsString assembles the display string, and measuring, drawing and tag hit-testing all
 * start from it, so all three always work on the same text. TextWrapMode keeps the WordWrap edit
 * flag in step and adds wrapping to the layout options.
 */
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Text.Html;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    public class NodeLink : StaticTextControl
    {
        public NodeLink()
            : base()
        {
            // Both default field names come from ResourceStrings, and the ShouldSerialize methods
            // below compare against the same calls, so a name left at its default is not written
            // by the designer.
            DataFieldName = ResourceStrings.GetString(-552951324);
            LinkDataFieldName = ResourceStrings.GetString(-552951317);
            // The link string is rendered as HTML, so the HTML text support flag is set from the
            // start.
            SetFlag(EditFlag.SupportHtml, true);
        }

        protected override bool ShouldSerializeDataFieldName()
        {
            return (this.DataFieldName != ResourceStrings.GetString(-552951324));
        }

        [Category("Data"), Description("Gets or sets the node class's member name where to get the link address.")]
        public string LinkDataFieldName
        {
            get { return _linkDataFieldName; }
            set
            {
                if (_linkDataFieldName != value)
                {
                    // A null assignment is stored as an empty string, so the getter never returns
                    // null after a set.
                    _linkDataFieldName = value ?? string.Empty;
                    // Changing which member supplies the address is reported as a data field
                    // change rather than a content change.
                    OnControlChanged(eNodeControlChangeType.DataFieldName);
                }
            }
        }

        private bool ShouldSerializeLinkDataFieldName()
        {
            return (this.LinkDataFieldName != ResourceStrings.GetString(-552951317));
        }

        [Category("Data"), Description("Gets or sets the static string for link address."), DefaultValue(null)]
        public string LinkStaticValue
        {
            get { return _linkStaticValue; }
            set
            {
                if (_linkStaticValue != value)
                {
                    // A non-null value here replaces the node's link member in GetValueAsString,
                    // even when it is an empty string.
                    _linkStaticValue = value;
                    OnContentChanged();
                }
            }
        }

        [Category("Data"), Description("Gets or sets the static string for link text instead of the node's Text property value."), DefaultValue(null)]
        public string LinkTextStaticValue
        {
            get { return linkTextStaticValue; }
            set
            {
                if (linkTextStaticValue != value)
                {
                    // A non-null value here replaces the text the base control would produce,
                    // including an empty string.
                    linkTextStaticValue = value;
                    OnContentChanged();
                }
            }
        }

        [Category("Appearance"), Description("Gets or sets the text wrap mode.")]
        public eTextWrapMode TextWrapMode
        {
            get { return _wrapMode; }
            set
            {
                if (_wrapMode != value)
                {
                    _wrapMode = value;
                    // The WordWrap flag is on for every mode except Disabled.
                    SetFlag(EditFlag.WordWrap, _wrapMode != eTextWrapMode.Disabled);
                    OnControlChanged(eNodeControlChangeType.WrapMode);
                }
            }
        }

        private bool ShouldSerializeTextWrapMode()
        {
            return (this.TextWrapMode != eTextWrapMode.Disabled);
        }

        public override string GetValueAsString(Node node)
        {
            // Each part uses the static value when it is not null and otherwise reads from the
            // node. For example, LinkStaticValue null and LinkTextStaticValue "Open" give the
            // node's link member as the first format argument and "Open" as the second.
            string linkPart = LinkStaticValue ?? GetValue<string>(node, LinkDataFieldName);
            string textPart = LinkTextStaticValue ?? base.GetValueAsString(node);

            // The link is passed as the first format argument and the text as the second,
            // formatted with the current culture.
            return string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetString(-552951298), linkPart, textPart);
        }

        protected override Size MeasureSize(Node node, DrawContext context)
        {
            var text = GetValueAsString(node);
            var font = GetFont(node, context);

            // Measures the same formatted string that Draw renders, so the measured size matches
            // what is painted, and wraps unless the mode is Disabled.
            return MeasureText(text, context, font, true, (this.TextWrapMode != eTextWrapMode.Disabled));
        }

        protected internal override void Draw(Node node, DrawContext context)
        {
            // A zero width or zero height leaves nothing to paint, so the method returns before
            // building fonts or layout options.
            if ((context.Bounds.Width == 0) || (context.Bounds.Height == 0))
            {
                return;
            }

            eTextOptions textOptions = eTextOptions.SupportHtml;

            if (this.TextWrapMode != eTextWrapMode.Disabled)
            {
                textOptions |= eTextOptions.WrapText;
            }
            if (Treeview.IsTagHighlightingEnabled())
            {
                // Tag highlighting is added only when drawing; GetHtmlTag builds its options
                // without it.
                textOptions |= eTextOptions.HighlightTag;
            }

            var font = GetFont(node, context, true);

            TextLayoutHelper.DrawText(GetValueAsString(node), context, font, GetTextColor(node, context), TextFormat, textOptions);
        }

        protected override HtmlTextTag GetHtmlTag(Node node, DrawContext context)
        {
            var text = GetValueAsString(node);
            var font = GetFont(node, context, true);

            eTextOptions textOptions = eTextOptions.SupportHtml;

            if (this.TextWrapMode != eTextWrapMode.Disabled)
            {
                textOptions |= eTextOptions.WrapText;
            }

            // Hit-testing uses the same text, font, format and wrap setting as Draw, so a tag
            // found here lines up with where it was painted.
            return HtmlTextHelper.HitTestTag(text, context, font, TextFormat, textOptions);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _linkStaticValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string linkTextStaticValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _linkDataFieldName = string.Empty;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private eTextWrapMode _wrapMode;
    }
}
