namespace QuataVik.FlexibleTreeView.Resources
{
    /// <summary>
    /// The exception messages of the theme managers.
    /// </summary>
    internal static class strings
    {
        internal static string gs_ArgumentException_NegativeNumberNotAllowed { get { return "Negative numbers are not allowed."; } }

        /// <summary>{0}: the id of the control renderer.</summary>
        internal static string gs_InvalidOperationException_RendererNotFound { get { return "No control renderer is registered under the id {0}."; } }

        internal static string gs_ArgumentOutOfRangeException_ManagerCustomNotAllowed { get { return "A theme manager supporting the Custom theme cannot be set."; } }

        internal static string gs_ArgumentException_ThemeCustomNotAllowed { get { return "The Custom theme cannot be set directly: set a theme manager instead."; } }

        internal static string gs_ArgumentException_ThemeNotFound { get { return "The visual theme is unknown."; } }
    }

    /// <summary>
    /// The exception messages of the tree view's Theme setter.
    /// </summary>
    internal static class r
    {
        internal static string eb5581cca715d80034da7ab336b577838 { get { return strings.gs_ArgumentException_ThemeCustomNotAllowed; } }

        internal static string e6df3c77be66b671c51e9041418ed9ac1 { get { return strings.gs_ArgumentException_ThemeNotFound; } }
    }
}
