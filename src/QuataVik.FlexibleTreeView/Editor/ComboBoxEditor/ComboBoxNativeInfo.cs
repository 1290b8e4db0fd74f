using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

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

    // user32 on Windows; under Mono, which has no user32, the same answer from the Windows Forms combo box,
    // which draws its drop-down button as wide as a vertical scroll bar at the right of its client area.
    internal static class NativeMethods
    {
        private static readonly bool hasUser32 = Type.GetType("Mono.Runtime") == null;

        public static bool GetComboBoxInfo(IntPtr hWnd, ref ComboBoxNativeInfo pcbi)
        {
            if (hasUser32) return User32.GetComboBoxInfo(hWnd, ref pcbi);
            if (!(Control.FromHandle(hWnd) is ComboBox comboBox)) return false;
            Rectangle client = comboBox.ClientRectangle;
            int buttonLeft = client.Right - SystemInformation.VerticalScrollBarWidth;
            pcbi.rcItem = new ComboBoxNativeRect { Left = client.Left, Top = client.Top, Right = buttonLeft, Bottom = client.Bottom };
            pcbi.rcButton = new ComboBoxNativeRect { Left = buttonLeft, Top = client.Top, Right = client.Right, Bottom = client.Bottom };
            pcbi.hwndCombo = hWnd;
            return true;
        }

        private static class User32
        {
            [DllImport("user32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool GetComboBoxInfo(IntPtr hWnd, ref ComboBoxNativeInfo pcbi);
        }
    }
}
