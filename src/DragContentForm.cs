/*
 * A borderless form, kept out of the taskbar, that shows without taking activation. Whenever a
 * background image is set, the form sizes itself to that image.
 */
using System.Diagnostics;
using System.Windows.Forms;

internal sealed class DragContentForm : Form
{
	public DragContentForm()
	{
		InitializeComponent();
	}

	protected override bool ShowWithoutActivation
	{
		get { return true; }
	}

	protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
	{
		// Requested width and height are replaced, so a 200×40 image gives a 200×40 form whatever
		// the caller passes; with no image the requested size applies.
		if (this.BackgroundImage != null) {
			width = this.BackgroundImage.Width;
			height = this.BackgroundImage.Height;
		}

		base.SetBoundsCore(x, y, width, height, specified);
	}

	#region Member Variables

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.ComponentModel.IContainer components;

	#endregion
	protected override void Dispose(bool disposing)
	{
		if (disposing) {
			if (components != null) {
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.SuspendLayout();
		this.AutoScaleMode = AutoScaleMode.None;
		this.BackgroundImageLayout = ImageLayout.None;
		this.ClientSize = new System.Drawing.Size(165, 79);
		this.FormBorderStyle = FormBorderStyle.None;
		this.Name = "TextBoxForm";
		this.ShowInTaskbar = false;
		this.SizeGripStyle = SizeGripStyle.Hide;
		this.StartPosition = FormStartPosition.Manual;
		this.ResumeLayout(false);
	}
}
