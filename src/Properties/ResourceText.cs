/*
 * Supplies the default English texts for menus and dialogs and lets the tree view replace each one
 * before use. GetText looks up the default for a resource and fills in an optional argument with
 * string.Format. It then passes the result to the tree view's GetLocalizedText, or returns it
 * unchanged when the tree view is null.
 */
using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Enums;

/// <summary>
/// The texts the tree view shows in its menus and forms. Each text goes through the tree view's
/// LocalizeText event, which may replace it.
/// </summary>
internal static class ResourceText
{
    /// <summary>
    /// Passing a null argument skips string.Format, so the default text goes to localization
    /// exactly as written.
    /// </summary>
    internal static string GetText(FlexibleTreeView treeview, eLocalizableResource resource)
    {
        return GetText(treeview, resource, null);
    }

    /// <summary>
    /// Formatting happens only when an argument is given: SummaryOperationName with argument "Sum"
    /// turns "{0}" into "Sum", but with null the literal "{0}" is kept.
    /// </summary>
    internal static string GetText(FlexibleTreeView treeview, eLocalizableResource resource, string argument)
    {
        string text = GetDefaultText(resource);
        if (argument != null)
            text = string.Format(text, argument);
        // The tree view receives the already formatted text, not the template with its
        // placeholder, together with the resource that identifies it.
        return treeview != null ? treeview.GetLocalizedText(resource, text) : text;
    }

    private static string GetDefaultText(eLocalizableResource resource)
    {
        switch (resource)
        {
            case eLocalizableResource.ColumnMenuSortAsc: return "Sort Ascending";
            case eLocalizableResource.ColumnMenuSortDesc: return "Sort Descending";
            case eLocalizableResource.ColumnMenuClearSorting: return "Clear Sorting";
            case eLocalizableResource.ColumnMenuClearAllSorting: return "Clear All Sorting";
            case eLocalizableResource.ColumnMenuFitColumn: return "Best Fit";
            case eLocalizableResource.ColumnMenuFitAllColumns: return "Best Fit (all columns)";
            case eLocalizableResource.ColumnMenuColumnChooser: return "Column Chooser";
            case eLocalizableResource.ColumnMenuAutoFitColumns: return "Auto Fit Columns";
            case eLocalizableResource.ColumnChooserCaption: return "Column Chooser";
            case eLocalizableResource.ColumnChooserMoveUp: return "Move Up";
            case eLocalizableResource.ColumnChooserMoveDown: return "Move Down";
            case eLocalizableResource.ColumnChooserShowColumn: return "Show Column";
            case eLocalizableResource.ColumnChooserHideColumn: return "Hide Column";
            case eLocalizableResource.ColumnChooserOkButton: return "OK";
            case eLocalizableResource.SummaryOperationName: return "{0}";
            case eLocalizableResource.SummaryOperationShortName: return "{0}";
            case eLocalizableResource.SummaryShowEditor: return "Summary Editor...";
            case eLocalizableResource.SummaryEditorFormCaption: return "Summary Editor";
            case eLocalizableResource.SummaryEditorSummaryType: return "Type:";
            case eLocalizableResource.SummaryEditorAlignmentGroupCaption: return "Alignment";
            case eLocalizableResource.SummaryEditorSummaryAlignment: return "Summary:";
            case eLocalizableResource.SummaryEditorTextAlignment: return "Text:";
            case eLocalizableResource.SummaryEditorStretchSummary: return "Stretch";
            case eLocalizableResource.SummaryEditorWrapSummary: return "Wrap summary text";
            case eLocalizableResource.SummaryEditorIncludeChildrenNodes: return "Include children nodes";
            case eLocalizableResource.SummaryEditorLevelsCount: return "Levels count:";
            case eLocalizableResource.SummaryEditorOkButton: return "OK";
            case eLocalizableResource.SummaryEditorCancelButton: return "Cancel";
            // A resource without its own case falls back to the enum member's name, so an added
            // member shows its identifier instead of throwing.
            default: return resource.ToString();
        }
    }
}
