/*
 * Hosts a single child control that fills the panel and can draw a one-pixel border in the
 * window's non-client area. When the child is set or the border is toggled, the panel fixes its
 * minimum, maximum and current size to the child's size, plus two pixels if the border is on. It
 * handles two window messages itself: one shrinks the client rectangle to make room for the
 * border, and the other paints the border through a native window device context. When the child
 * is disposed, the panel clears its controls so it no longer holds that control.
 */
using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Windows.Forms;
using static MessageHelper;

[DesignTimeVisible(false)]
internal sealed class BorderedHostPanel : UserControl
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool drawBorder;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color borderColor = Color.Gray;

	public BorderedHostPanel()
	{
		SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
	}

	public Control GetChildControl()
	{
		if (Controls.Count <= 0)
		{
			return null;
		}
		return Controls[0];
	}

	public void SetChildControl(Control control)
	{
		// Controls.Clear removes any previous child without disposing it.
		ArgumentChecks.RequireNotNull(control, ResourceStrings.afh(-552959144));
		Controls.Clear();
		Controls.Add(control);
		// The child is docked to fill the panel, so the panel's own size, set by UpdateSize,
		// decides how large the child is drawn.
		control.Location = Point.Empty;
		control.Dock = DockStyle.Fill;
		control.Visible = true;
		control.Disposed += OnChildDisposed;
		UpdateSize();
	}

	public bool GetDrawBorder()
	{
		return drawBorder;
	}

	public void SetDrawBorder(bool value)
	{
		drawBorder = value;
		UpdateSize();
	}

	public Color GetBorderColor()
	{
		return borderColor;
	}

	public void SetBorderColor(Color color)
	{
		// No size update or repaint follows this call, so a new color appears only on the next
		// non-client paint.
		borderColor = color;
	}

	protected override CreateParams CreateParams
	{
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		get
		{
			CreateParams createParams = base.CreateParams;
			createParams.Style |= 8388608;
			return createParams;
		}
	}

	protected override void WndProc(ref Message message)
	{
		switch (message.Msg)
		{
		case 131:
		{
			NcCalcSizeParams parameters = (NcCalcSizeParams)message.GetLParam(typeof(NcCalcSizeParams));
			// When the border is on, moves the client rectangle's origin in by one pixel and
			// reduces its width and height by one. This leaves room for the border line that
			// DrawBorder paints.
			if (GetDrawBorder())
			{
				parameters.client.X++;
				parameters.client.Width--;
				parameters.client.Y++;
				parameters.client.Height--;
			}
			Marshal.StructureToPtr(parameters, message.LParam, fDeleteOld: true);
			message.Result = IntPtr.Zero;
			break;
		}
		case 133:
			// Without user32 the default handling runs. With user32, only the custom border is
			// painted, and only when it is enabled. Both paths set the result to zero.
			if (!NativeMethods.HasUser32)
			{
				base.WndProc(ref message);
			}
			else if (GetDrawBorder())
			{
				DrawBorder(ref message);
			}
			message.Result = IntPtr.Zero;
			break;
		default:
			base.WndProc(ref message);
			break;
		}
	}

	private void DrawBorder(ref Message message)
	{
		IntPtr ptr = NativeMethods.GetWindowDC(message.HWnd);
		// A zero device context means nothing can be drawn, so the method returns before the try
		// block and there is nothing to release.
		if (ptr.ToInt32() == 0)
		{
			return;
		}
		try
		{
			using Graphics graphics = Graphics.FromHdc(ptr);
			NativeMethods.GetWindowRect(Handle, out var rect);
			using Pen pen = new Pen(GetBorderColor());
			pen.DashStyle = DashStyle.Solid;
			// The width and height are reduced by one because DrawRectangle includes the right and
			// bottom edges, so the line stays inside the window.
			graphics.DrawRectangle(pen, new Rectangle(0, 0, rect.GetWidth() - 1, rect.GetHeight() - 1));
		}
		finally
		{
			// ReleaseDC runs in finally, so the device context is returned even if drawing throws.
			NativeMethods.ReleaseDC(message.HWnd, ptr);
		}
	}

	protected override void OnPaintBackground(PaintEventArgs args)
	{
		using SolidBrush brush = new SolidBrush(Color.White);
		// Always fills with white, whatever BackColor holds, and only inside the clip rectangle.
		args.Graphics.FillRectangle(brush, args.ClipRectangle);
	}

	private void UpdateSize()
	{
		if (GetChildControl() != null)
		{
			ApplySize(GetChildControl().Size);
		}
	}

	internal void ApplySize(Size size)
	{
		if (GetDrawBorder())
		{
			// Adds one pixel per side for the border, so a 100×50 child gives a 102×52 panel.
			// Setting the minimum and maximum to the same value pins the size.
			size.Width += 2;
			size.Height += 2;
		}
		MinimumSize = size;
		MaximumSize = size;
		Size = size;
	}

	private void OnChildDisposed(object sender, EventArgs args)
	{
		Controls.Clear();
	}
}
