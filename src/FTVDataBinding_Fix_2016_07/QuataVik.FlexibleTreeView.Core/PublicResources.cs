/*
 * Declares the public option enums that configure the tree view. They cover localizable text keys,
 * hover, selection and highlight modes, per-state text colors, and visibility flags. They also
 * cover filter, expansion and scroll modes, plus text style, trimming, text options, image layout,
 * image alignment and wrap mode.
 */
using System;
using System.Resources;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Members take implicit values from 0 upward. Inserting one in the middle renumbers every
    /// later member and changes any numeric value stored elsewhere.
    /// </summary>
    public enum eLocalizableResource
    {
        ColumnMenuSortAsc,
        ColumnMenuSortDesc,
        ColumnMenuClearSorting,
        ColumnMenuClearAllSorting,
        ColumnMenuFitColumn,
        ColumnMenuFitAllColumns,
        ColumnMenuColumnChooser,
        ColumnMenuAutoFitColumns,

        ColumnChooserCaption,
        ColumnChooserMoveUp,
        ColumnChooserMoveDown,
        ColumnChooserShowColumn,
        ColumnChooserHideColumn,
        ColumnChooserOkButton,

        SummaryOperationName,
        SummaryOperationShortName,
        
        SummaryShowEditor,
        SummaryEditorFormCaption,
        SummaryEditorSummaryType,
        SummaryEditorAlignmentGroupCaption,
        SummaryEditorSummaryAlignment,
        SummaryEditorTextAlignment,
        SummaryEditorStretchSummary,
        SummaryEditorWrapSummary,
        SummaryEditorIncludeChildrenNodes,
        SummaryEditorLevelsCount,
        SummaryEditorOkButton,
        SummaryEditorCancelButton,
    }
    public enum eHoverStyle
    {
        None,
        Standard,
        SoftSelect,
    }
    public enum eNodeSelectionMode
    {
        Single,
        MultiSameLevel,
        MultiSameParent,
        Multi
    }
    public enum eNodeHighlightMode
    {
        FullRow,
        Partial,
        ContentOnly
    }
    public enum eTextColor
    {
        TextEnabled,
        TextEnabledInactive,
        TextEnabledSelected,
        TextEnabledSelectedInactive,
        TextEnabledFocused,
        TextEnabledFocusedInactive,
        TextEnabledHot,
        TextEnabledHotInactive,
        TextDisabled,
        TextDisabledSelected,
        TextDisabledFocused,
        TextDisabledHot
    }
    public enum eObjectVisibility
    {
        /// <summary>
        /// Apart from Never (0), each value is a distinct power of two, so values can be combined
        /// with bitwise OR. For example, SelectedNode | HotNode gives 10. There is no Flags
        /// attribute, so ToString on such a combination prints the number.
        /// </summary>
        Never               =0,
        Always              =1,
        SelectedNode        =2,
        FocusedNode         =4,
        HotNode             =8,
        SoftSelectedNode    =16,
        GeneralNode         =32
    }
    public enum eNodeFilterMode
    {
        Disabled,
        Enabled
    }
    public enum eNodeExpansionMode
    {
        Disabled,
        OnClick,
        OnDoubleClick,
        OnMouseHover
    }
    public enum eSmartVerticalScrollMode
    {
        Disabled,
        OnMouseHold,
        OnScroll
    }
    /// <summary>
    /// The values are single bits that can be combined. For example, Bold | Underline gives 5.
    /// Strikeout is declared before Underline, but the explicit numbers make the order irrelevant.
    /// </summary>
    public enum eTextStyle
    {
        Regular     =0,
        Bold        =1,
        Italic      =2,
        Strikeout   =8,
        Underline   =4
    }
    public enum eStringTrimming
    {
        None = 0,
        EllipsisCharacter = 3,
    }

    /// <summary>
    /// These are bit flags that can be combined. For example, SupportHtml | WrapText gives 3, and
    /// ClipByBounds (0x10) is 16.
    /// </summary>
    public enum eTextOptions
    {
        None = 0,
        SupportHtml = 1,
        WrapText = 2,
        MeasureOnly = 4,
        HighlightTag = 8,
        ClipByBounds = 0x10,
        ForceAntiAlias = 0x20
    }
    public enum eImageLayout
    {
        Normal, 
        Stretch,
        Tile
    }
    public enum eImageAlign
    {
        Left,
        Right
    }
    public enum eTextWrapMode
    {
        Disabled, 
        WordWrap
    }
 
}
