/*
 * Extends ExpandableControl with a description text read from a node data field, formatted through
 * DescriptionDisplayFormat and styled through DescriptionStyle. The description is measured, drawn
 * and hit-tested for HTML tags in the base control's custom area. One StringFormat holds the
 * description alignment and trimming and is shared by drawing and hit-testing, so both lay the
 * text out the same way. Setters and the nested format and style objects report changes through
 * OnControlChanged with a change type, and the wrap and HTML settings also update the edit flags.
 * Text, font and color are resolved per node through virtual methods that derived controls can
 * override.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Text.Html;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.NodeControls
{
  public class NodeExpandableTextBox : ExpandableControl
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly StringFormat f_DescriptionFormat;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool f_DescriptionSupportHtml;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private eTextWrapMode f_DescriptionWrapMode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string f_DescriptionDataFieldName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly DisplayFormat f_DescriptionDisplayFormat;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly FontStyleEx f_DescriptionFontStyle;

    public NodeExpandableTextBox()
    {
      DescriptionDataFieldName = "Description";

      f_DescriptionFormat = new StringFormat
      {
        Alignment = StringAlignment.Near,
        Trimming = StringTrimming.EllipsisCharacter
      };

      // The display format and font style are created once and exposed read-only; their change
      // callbacks are how edits to their inner properties reach OnControlChanged.
      f_DescriptionDisplayFormat = new DisplayFormat(OnDescriptionDisplayFormatChanged);
      f_DescriptionFontStyle = new FontStyleEx {StyleChanged = OnDescriptionStyleChanged};
    }

    [Description("Gets or sets a value indicating whether the description text can contain a HTML text.")]
    [Category("Description")]
    [DefaultValue(false)]
    public bool DescriptionSupportHtml
    {
      get { return f_DescriptionSupportHtml; }
      set
      {
        if (f_DescriptionSupportHtml != value)
        {
          f_DescriptionSupportHtml = value;
          // The SupportHtml edit flag is set only when both the description and the title support
          // HTML; for example, description true and title false gives false.
          SetFlag(EditFlag.SupportHtml, value & TitleSupportHtml);
          OnControlChanged(eNodeControlChangeType.Style);
        }
      }
    }

    [Description("Gets or sets the description text wrap mode.")]
    [Category("Description")]
    public eTextWrapMode DescriptionWrapMode
    {
      get { return f_DescriptionWrapMode; }
      set
      {
        if (f_DescriptionWrapMode != value)
        {
          f_DescriptionWrapMode = value;
          // The WordWrap flag follows IsWrapSupported, which is true if either the base control or
          // the description wraps, so turning off description wrap can leave the flag set.
          SetFlag(EditFlag.WordWrap, IsWrapSupported());
          OnControlChanged(eNodeControlChangeType.WrapMode);
        }
      }
    }

    private bool ShouldSerializeDescriptionWrapMode()
    {
      // Zero is the enum's default value, so only a non-default wrap mode is written by the
      // designer.
      return DescriptionWrapMode != 0;
    }

    [Description("Gets or sets the description text trimming mode.")]
    [Category("Description")]
    public eStringTrimming DescriptionTrimming
    {
      // The enum is cast straight to and from StringTrimming, which relies on the two enums
      // sharing numeric values.
      get { return (eStringTrimming) f_DescriptionFormat.Trimming; }
      set
      {
        // Unlike the other setters this one has no equality check, so every assignment raises a
        // Look change.
        f_DescriptionFormat.Trimming = (StringTrimming) value;
        OnControlChanged(eNodeControlChangeType.Look);
      }
    }

    private bool ShouldSerializeDescriptionTrimming()
    {
      return DescriptionTrimming != eStringTrimming.EllipsisCharacter;
    }

    [Description("Gets or sets the description text alignment.")]
    [Category("Description")]
    [Localizable(true)]
    public StringAlignment DescriptionAlign
    {
      get { return f_DescriptionFormat.Alignment; }
      set
      {
        if (DescriptionAlign != value)
        {
          f_DescriptionFormat.Alignment = value;
          OnControlChanged(eNodeControlChangeType.Look);
        }
      }
    }

    private bool ShouldSerializeDescriptionAlign()
    {
      return DescriptionAlign != StringAlignment.Near;
    }

    [Category("Description")]
    public string DescriptionDataFieldName
    {
      get { return f_DescriptionDataFieldName; }
      set
      {
        if (f_DescriptionDataFieldName != value)
        {
          f_DescriptionDataFieldName = value;
          OnControlChanged(eNodeControlChangeType.DescriptionDataFieldName);
        }
      }
    }

    private bool ShouldSerializeDescriptionDataFieldName()
    {
      // Matches the default assigned in the constructor, so only a renamed field is serialized.
      return DescriptionDataFieldName != "Description";
    }

    [Category("Description")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public DisplayFormat DescriptionDisplayFormat
    {
      get { return f_DescriptionDisplayFormat; }
    }

    private bool ShouldSerializeDescriptionDisplayFormat()
    {
      return !DescriptionDisplayFormat.IsEmpty;
    }

    [Description("Gets the description text style.")]
    [Category("Description")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public FontStyleEx DescriptionStyle
    {
      get { return f_DescriptionFontStyle; }
    }

    private bool ShouldSerializeDescriptionStyle()
    {
      return !DescriptionStyle.IsNeutral();
    }

    private void OnDescriptionDisplayFormatChanged()
    {
      OnControlChanged(eNodeControlChangeType.DescriptionDisplayFormat);
    }

    private void OnDescriptionStyleChanged(FontStyleEx style)
    {
      OnControlChanged(eNodeControlChangeType.Style);
    }

    [SuppressMessage("ReSharper", "RedundantBaseQualifier")]
    protected override Size MeasureCustomArea(Node node, DrawContext context)
    {
      string text = GetDescriptionText(node);

      // A null or empty description takes no space, so nodes without a description get no extra
      // custom area.
      if (string.IsNullOrEmpty(text)) return Size.Empty;
      Font font = GetDescriptionFont(node, context);

      // Any non-zero wrap mode is passed on as a plain wrap flag; the specific mode value is not
      // used here.
      return MeasureText(text, context, font, DescriptionSupportHtml, DescriptionWrapMode != 0);
    }

    protected override void DrawCustomArea(Node node, DrawContext context)
    {
      eTextOptions options = DescriptionSupportHtml
                               ? eTextOptions.SupportHtml
                               : eTextOptions.None;

      if (DescriptionWrapMode != 0) options |= eTextOptions.WrapText;
      // Tag highlighting is requested only while the tree reports it can start a drag-drop
      // operation.
      if (Treeview.CanStartDragDrop()) options |= eTextOptions.HighlightTag;

      string text = GetDescriptionText(node);
      Font font = GetDescriptionFont(node, context);
      Color color = GetDescriptionColor(node, context);

      TextLayoutHelper.DrawText(text, context, font, color, f_DescriptionFormat, options);
    }

    [SuppressMessage("ReSharper", "RedundantBaseQualifier")]
    protected override bool IsWrapSupported()
    {
      return base.IsWrapSupported() | DescriptionWrapMode != 0;
    }

    protected virtual string GetDescriptionText(Node node)
    {
      // Reads the value from DescriptionDataFieldName and formats it with
      // DescriptionDisplayFormat; a renamed field changes which node value is shown.
      return GetValueAsString(node, DescriptionDisplayFormat, DescriptionDataFieldName);
    }

    protected virtual Font GetDescriptionFont(Node node, DrawContext context)
    {
      Font currentFont = GetFont(node, context);
      // CombineStyle merges the description style into the node font's style; for example, a
      // Regular font combined with an Italic description style gives Italic.
      FontStyle style = DescriptionStyle.CombineStyle(currentFont.Style);

      // A new Font is built only when the combined style differs, so with a neutral
      // DescriptionStyle the node's own font is returned unchanged.
      if (currentFont.Style != style)
      {
        currentFont = new Font(currentFont, style);
      }

      return currentFont;
    }

    protected virtual Color GetDescriptionColor(Node node, DrawContext context)
    {
      eColor color = GetDescriptionColorKey(context);
      return context.GetColor(color);
    }

    private static eColor GetDescriptionColorKey(DrawContext context)
    {
      // Focused and selected states use their own keys unless useDefaultColors is set, in which
      // case they fall through to the plain keys below. Hot states ignore useDefaultColors.
      // Disabled inactive states reuse the active disabled key.
      switch (context.SelectionState)
      {
        case eNodeSelectionState.Focused:
          if (context.useDefaultColors) break;
          return context.IsEnabled
                   ? eColor.NCExpandableDescrEnabledFocused
                   : eColor.NCExpandableDescrDisabledFocused;
        case eNodeSelectionState.FocusedInactive:
          if (context.useDefaultColors) break;
          return context.IsEnabled
                   ? eColor.NCExpandableDescrEnabledFocusedInactive
                   : eColor.NCExpandableDescrDisabledFocused;
        case eNodeSelectionState.Selected:
          if (context.useDefaultColors) break;
          return context.IsEnabled
                   ? eColor.NCExpandableDescrEnabledSelected
                   : eColor.NCExpandableDescrDisabledSelected;
        case eNodeSelectionState.SelectedInactive:
          if (context.useDefaultColors) break;
          return context.IsEnabled
                   ? eColor.NCExpandableDescrEnabledSelectedInactive
                   : eColor.NCExpandableDescrDisabledSelected;
        case eNodeSelectionState.Hot:
          return context.IsEnabled
                   ? eColor.NCExpandableDescrEnabledHot
                   : eColor.NCExpandableDescrDisabledHot;
        case eNodeSelectionState.HotInactive:
          return context.IsEnabled
                   ? eColor.NCExpandableDescrEnabledHotInactive
                   : eColor.NCExpandableDescrDisabledHot;
      }

      // Reached for the normal state and for focused or selected states with default colors.
      // Example: Selected, enabled, useDefaultColors true, tree focused gives
      // NCExpandableDescrEnabled.
      if (!context.IsEnabled) return eColor.NCExpandableDescrDisabled;
      return context.IsFocused
               ? eColor.NCExpandableDescrEnabled
               : eColor.NCExpandableDescrEnabledInactive;
    }

    protected override HtmlTextTag GetHtmlTag(Node node, DrawContext context)
    {
      int offsetY;
      // FindHtmlTag is tried first; only when it finds nothing is the description searched, and
      // offsetY from that call is used to skip the title area.
      HtmlTextTag tag = FindHtmlTag(node, context, out offsetY);

      if (tag == null)
      {
        // Description tags are hit-tested only when the description allows HTML and the node is
        // expanded.
        if (DescriptionSupportHtml && IsExpanded(node, context))
        {
          if (ShowTitleWhenExpanded)
          {
            // наличие и размещение заголовка требует корректировки Area
            offsetY += TitleBottomPadding;
            // Example: offsetY 18 and TitleBottomPadding 4 move Bounds down by 22 and shrink it by
            // 22; a height of 20 becomes -2 and no tag is returned.
            context.Bounds.Y += offsetY;
            context.Bounds.Height -= offsetY;
            if (context.Bounds.Height <= 0) return null;
          }

          string text = GetDescriptionText(node);
          Font font = GetDescriptionFont(node, context);
          // Options mirror DrawCustomArea apart from HighlightTag, so hit-testing uses the same
          // wrapping as drawing.
          eTextOptions options = eTextOptions.SupportHtml;
          if (DescriptionWrapMode != 0) options |= eTextOptions.WrapText;
          tag = HtmlTextHelper.HitTestTag(text, context, font, f_DescriptionFormat, options);
        }
      }

      return tag;
    }
  }
}
