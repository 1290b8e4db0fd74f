using System;
using System.Diagnostics;
using System.Windows.Forms;

#pragma warning disable 1591

/// <summary>
/// Opens files and links with the shell.
/// </summary>
internal sealed class ShellLauncher
{
    /// <summary>
    /// Opens the given path with the shell; shows an error message if that fails.
    /// </summary>
    /// <param name="path">Path or link to open.</param>
    public static void OpenPath(string path)
    {
        try
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = path;
            // Lets the shell pick the handler, so documents and links open as well as executables.
            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
        }
        catch
        {
            // Any failure is caught, including a null or empty path, and it is only reported in a
            // message box. Nothing is rethrown to the caller.
            MessageBox.Show(ResourceStrings.GetString(-552948945) + Environment.NewLine + ResourceStrings.GetString(-552948970) + path + ResourceStrings.GetString(-552948894), ResourceStrings.GetString(-552954543), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
    }
}
