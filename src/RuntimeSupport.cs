using System;
using System.Windows.Forms;

#pragma warning disable 1591

/// <summary>
/// Tells whether visual styles are available in the running framework.
/// </summary>
internal static class RuntimeSupport
{
    #region Static work elements

    /// <summary>
    /// Is <see cref="System.Windows.Forms.VisualStyles"/> available in the .NET Framework?
    /// </summary>
    private static readonly bool visualStylesAvailable;

    #endregion

    static RuntimeSupport()
    {
        try
        {
            // Looked up by name through reflection, so a framework without the type yields false
            // instead of a load failure. Any exception also counts as unavailable. Evaluated once.
            visualStylesAvailable = typeof(Form).Assembly.GetType("System.Windows.Forms.VisualStyles.VisualStyleRenderer") != null;
        }
        catch
        {
            visualStylesAvailable = false;
        }
    }

    /// <summary>
    /// Is <see cref="System.Windows.Forms.VisualStyles"/> available in the .NET Framework?
    /// </summary>
    /// <returns><c>true</c> if visual styles are supported; otherwise, <c>false</c>.</returns>
    public static bool IsAvailable() => visualStylesAvailable;
}
