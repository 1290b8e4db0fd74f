using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.Components.Editors
{
    /// <summary>
    /// The Win32 COMBOBOXINFO structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ComboBoxNativeInfo
    {
        /// <summary>
        /// Callers set cbSize to the structure's size before the user32 call, as Win32 requires.
        /// </summary>
        public int cbSize;
        public MessageHelper.NativeRect rcItem;
        public MessageHelper.NativeRect rcButton;
        public int stateButton;
        public IntPtr hwndCombo;
        public IntPtr hwndItem;
        public IntPtr hwndList;
    }

    // user32 on Windows; under Mono, which has no user32, the same answer from the Windows Forms combo box,
    // which draws its drop-down button as wide as a vertical scroll bar at the right of its client area.
    internal static class NativeMethods
    {

        public static bool GetComboBoxInfo(IntPtr hWnd, ref ComboBoxNativeInfo pcbi)
        {
            if (MessageHelper.NativeMethods.HasUser32) return User32.GetComboBoxInfo(hWnd, ref pcbi);
            // Returns false when the handle is not a Windows Forms combo box. This path leaves
            // stateButton, hwndItem and hwndList untouched.
            if (!(Control.FromHandle(hWnd) is ComboBox comboBox)) return false;
            Rectangle client = comboBox.ClientRectangle;
            // For example, a client width of 120 with a 17 px scroll bar gives an item area of
            // 0..103 and a button area of 103..120.
            int buttonLeft = client.Right - SystemInformation.VerticalScrollBarWidth;
            pcbi.rcItem = new MessageHelper.NativeRect { Left = client.Left, Top = client.Top, Right = buttonLeft, Bottom = client.Bottom };
            pcbi.rcButton = new MessageHelper.NativeRect { Left = buttonLeft, Top = client.Top, Right = client.Right, Bottom = client.Bottom };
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
