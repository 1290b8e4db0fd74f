using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.Controls.Popup
{
	/// <summary>
	/// A drop-down window that hosts a control as a popup.
	/// </summary>
	[ToolboxItem(false)]
	public class PopupHost : ToolStripDropDown, IMessageFilter
	{
		/// <summary>
		/// Wheel messages are forwarded to the hosted control while the pointer is over the popup.
		/// </summary>
		private const int WM_MOUSEWHEEL = 0x020A;

		// the popups now open, the last opened last (MessageHelper.NativeMethods.WindowFromPoint finds windows through them on Mono)
		private static readonly System.Collections.Generic.List<PopupHost> openPopups = new System.Collections.Generic.List<PopupHost>();

		private ToolStripControlHost host;
		private Color borderColor = Color.Empty;
		private bool showBorder = true;
		private bool autoFocus;
		private bool captureMouseWheel;
		private bool filterInstalled;

		public PopupHost()
		{
			// Show sets the size explicitly, so auto-sizing and the shadow stay off. Zero margin
			// and padding leave the border padding as the only inset.
			AutoSize = false;
			DropShadowEnabled = false;
			Margin = Padding.Empty;
			Padding = Padding.Empty;
		}

		/// <summary>
		/// Gets whether the popup window is open.
		/// </summary>
		public bool IsDroppedDown()
		{
			return Visible;
		}

		/// <summary>
		/// Gets the popup windows now open, the last opened last.
		/// </summary>
		internal static PopupHost[] GetOpenPopups()
		{
			return openPopups.ToArray();
		}

		/// <summary>
		/// Gets the control hosted in the popup window.
		/// </summary>
		public Control GetControl()
		{
			return host != null ? host.Control : null;
		}

		public void SetAutoClose(bool value)
		{
			AutoClose = value;
		}

		public void SetAutoFocus(bool value)
		{
			autoFocus = value;
		}

		public void SetBorderColor(Color color)
		{
			borderColor = color;
			Invalidate();
		}

		public void SetShowBorder(bool value)
		{
			showBorder = value;
		}

		public void SetCaptureMouseWheel(bool value)
		{
			captureMouseWheel = value;
		}

		/// <summary>
		/// Shows the content at the location given in the owner's client coordinates.
		/// </summary>
		public void Show(Control owner, PopupContent content, Point location)
		{
			ArgumentChecks.RequireNotNull(content, "content");
			Show(owner, content.Control, location, content.GetSize());
		}

		/// <summary>
		/// Shows the control right below the owner with the given size.
		/// </summary>
		public void Show(Control owner, Control content, Size size)
		{
			ArgumentChecks.RequireNotNull(owner, "owner");
			Show(owner, content, new Point(0, owner.Height), size);
		}

		/// <summary>
		/// Shows the control right below the owner with the control's own size.
		/// </summary>
		public void ShowPopup(Control owner, Control content)
		{
			ArgumentChecks.RequireNotNull(content, "content");
			Show(owner, content, content.Size);
		}

		/// <summary>
		/// Shows the control with the given size at the location given in the owner's client coordinates.
		/// </summary>
		public void Show(Control owner, Control content, Point location, Size size)
		{
			ArgumentChecks.RequireNotNull(owner, "owner");
			ArgumentChecks.RequireNotNull(content, "content");
			// the content takes the owner's font, as on the owner's form (a drop-down's own font is the menu font)
			Font = owner.Font;
			SetContent(content);
			// a caller may keep the control hidden until it drops down (TreeComboBox hides its Treeview)
			content.Visible = true;
			// One pixel of padding on each side leaves room for the border OnPaint draws. E.g.
			// content of 200x150 with a border gives a 202x152 window.
			int border = showBorder ? 1 : 0;
			Padding = new Padding(border);
			host.Size = size;
			Size = new Size(size.Width + 2 * border, size.Height + 2 * border);
			Show(owner, location);
		}

		private void SetContent(Control content)
		{
			// The same control already hosted keeps its existing host item.
			if (host != null && host.Control == content)
				return;
			if (host != null)
				Items.Remove(host);
			content.Margin = Padding.Empty;
			host = new ToolStripControlHost(content);
			host.AutoSize = false;
			host.Margin = Padding.Empty;
			host.Padding = Padding.Empty;
			Items.Add(host);
		}

		protected override void OnOpened(EventArgs e)
		{
			// Added on open and removed on close, so the list holds only open popups in opening
			// order.
			openPopups.Add(this);
			// Mono has no user32 to forward the wheel message with: there the wheel stays where it is.
			if (captureMouseWheel && MessageHelper.NativeMethods.HasUser32 && !filterInstalled)
			{
				// The flag keeps the filter from being added twice when the popup reopens.
				Application.AddMessageFilter(this);
				filterInstalled = true;
			}
			Control control = GetControl();
			if (autoFocus && control != null)
				control.Focus();
			base.OnOpened(e);
		}

		protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
		{
			openPopups.Remove(this);
			// The filter is removed on close and again on dispose. The flag makes the second call
			// do nothing.
			RemoveMessageFilter();
			base.OnClosed(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (showBorder)
			{
				// An empty border color falls back to the system window frame color.
				Color color = borderColor.IsEmpty ? SystemColors.WindowFrame : borderColor;
				using (Pen pen = new Pen(color))
					e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
			}
		}

		protected override void Dispose(bool disposing)
		{
			RemoveMessageFilter();
			base.Dispose(disposing);
		}

		private void RemoveMessageFilter()
		{
			if (filterInstalled)
			{
				Application.RemoveMessageFilter(this);
				filterInstalled = false;
			}
		}

		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			// Anything other than a wheel message for this open popup passes through.
			if (m.Msg != WM_MOUSEWHEEL || !captureMouseWheel || !Visible)
				return false;
			Control control = GetControl();
			if (control == null || !control.IsHandleCreated)
				return false;
			Control target = Control.FromChildHandle(m.HWnd);
			// A wheel message already aimed at the hosted control or one of its children is left
			// to arrive normally.
			if (target != null && (target == control || control.Contains(target)))
				return false;
			// Bounds and MousePosition are both in screen coordinates. Outside the popup the wheel
			// goes where Windows sent it.
			if (!Bounds.Contains(Control.MousePosition))
				return false;
			// Sent synchronously to the hosted control, and the original message is swallowed.
			SendMessage(control.Handle, m.Msg, m.WParam, m.LParam);
			return true;
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
	}
}
