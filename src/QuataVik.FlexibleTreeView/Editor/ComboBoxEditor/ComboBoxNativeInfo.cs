using System;
using System.Runtime.InteropServices;

namespace QuataVik.FlexibleTreeView.Components.Editors
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct ComboBoxNativeRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// The Win32 COMBOBOXINFO structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ComboBoxNativeInfo
    {
        public int cbSize;
        public ComboBoxNativeRect rcItem;
        public ComboBoxNativeRect rcButton;
        public int stateButton;
        public IntPtr hwndCombo;
        public IntPtr hwndItem;
        public IntPtr hwndList;
    }

    internal static class NativeMethods
    {
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetComboBoxInfo(IntPtr hWnd, ref ComboBoxNativeInfo pcbi);
    }
}
