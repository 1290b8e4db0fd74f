/*
 * A panel that edits the ColorGradient held by its GradientPreview, using top and bottom color
 * swatches, an angle dial, a numeric angle box and four preset angle buttons. Each edit changes
 * that gradient object in place and then raises GradientChanged, while the "..." button only
 * raises Clicked. A swatch click opens one shared ColorPaletteControl in an auto-closing
 * PopupHost. The palette is tagged with the clicked swatch so its callbacks know which color to
 * change, and the color shown when the palette opened is kept so it can be put back.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Controls;
using QuataVik.FlexibleTreeView.Controls.Popup;
using QuataVik.FlexibleTreeView.Themes;

/// <summary>
/// Represents the panel for editing a background color gradient.
/// </summary>
[DesignTimeVisible(false)]
internal sealed class GradientAngleEditor : UserControl
{
	/// <summary>
	/// Private events; outside code subscribes through the Add/Remove methods below.
	/// </summary>
	private event Action<GradientAngleEditor> Clicked;
	private event Action<GradientAngleEditor> GradientChanged;

	#region Member Variables

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly PopupHost _popupHost;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly ColorPaletteControl _colorPalette;
	/// <summary>
	/// Swatch color when the palette opened, or the last committed color; restored when a palette
	/// callback arrives with preview false.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color _originalColor;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IContainer components;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private GradientPreview gradientPreview;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton moreButton;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BorderedLabel topCaptionLabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BorderedLabel bottomCaptionLabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private AngleDial angleDial;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ColorSwatch topSwatch;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ColorSwatch bottomSwatch;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private GroupBox backgroundGroupBox;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton angle90Button;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton angle0Button;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton angle180Button;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton angleMinus90Button;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BorderedLabel topValueLabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BorderedLabel bottomValueLabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NumericUpDown angleUpDown;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton clearButton;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BorderedLabel angleLabel;

	#endregion Member Variables

	public GradientAngleEditor()
	{
		InitializeComponent();
		PopupHost popupHost = new PopupHost();
		popupHost.SetAutoClose(true);
		_popupHost = popupHost;
		_colorPalette = new ColorPaletteControl();
		// The palette's selected callback goes to colorPalette_ColorChanged and its changed
		// callback to colorPalette_ColorSelected; the signatures match that pairing.
		_colorPalette.AddColorSelectedHandler(new ColorPaletteControl.ColorSelectedHandler(this.colorPalette_ColorChanged));
		_colorPalette.AddColorChangedHandler(new ColorPaletteControl.ColorChangedHandler(this.colorPalette_ColorSelected));
		// Fills swatches, value labels and dial from the preview's current gradient.
		UpdateControls();
	}

	public void AddClicked(Action<GradientAngleEditor> handler)
	{
		Clicked += handler;
	}

	public void RemoveClicked(Action<GradientAngleEditor> handler)
	{
		Clicked -= handler;
	}

	public void AddGradientChanged(Action<GradientAngleEditor> handler)
	{
		GradientChanged += handler;
	}

	public void RemoveGradientChanged(Action<GradientAngleEditor> handler)
	{
		GradientChanged -= handler;
	}

	/// <summary>
	/// Gets the background gradient design.
	/// </summary>
	public ColorGradient GetGradient()
	{
		return this.gradientPreview.Gradient;
	}

	/// <summary>
	/// Sets the background gradient design.
	/// </summary>
	public void SetGradient(ColorGradient value)
	{
		// Only a gradient that != reports as different is stored, so setting the same value raises
		// no GradientChanged.
		if (GetGradient() != value) {
			this.gradientPreview.Gradient = value;
			UpdateControls();
			OnGradientChanged();
		}
	}

	private void OnGradientChanged()
	{
		Action<GradientAngleEditor> handler = GradientChanged;
		if (handler != null)
			handler(this);
	}

	private void UpdateControls()
	{
		// Value labels are read back from the swatches after SetColor, so they show what each
		// swatch holds.
		this.topSwatch.SetColor(GetGradient().Top);
		this.topValueLabel.Text = GetColorText(this.topSwatch.GetColor());
		this.bottomSwatch.SetColor(GetGradient().Bottom);
		this.bottomValueLabel.Text = GetColorText(this.bottomSwatch.GetColor());
		this.angleDial.SetAngle(GetGradient().Angle);
	}

	private void moreButton_Click(object sender, EventArgs e)
	{
		Action<GradientAngleEditor> handler = Clicked;
		if (handler != null)
			handler(this);
	}

	/// <summary>
	/// Copies the dial angle into the gradient and mirrors it in angleUpDown, whose range is -180
	/// to 180; a value outside it makes the Value assignment throw.
	/// </summary>
	private void angleDial_AngleChanged()
	{
		GetGradient().Angle = this.angleDial.GetAngle();
		this.angleUpDown.Value = (decimal)this.angleDial.GetAngle();
		OnGradientChanged();
	}

	private void topSwatch_Click(object sender, EventArgs e)
	{
		this.ShowColorPalette(topSwatch);
	}

	private void bottomSwatch_Click(object sender, EventArgs e)
	{
		this.ShowColorPalette(bottomSwatch);
	}

	private void ShowColorPalette(ColorSwatch swatch)
	{
		// The color is saved before the popup opens so a later non-preview callback can restore
		// it.
		_originalColor = swatch.GetColor();
		_colorPalette.SetSelectedColor(swatch.GetColor());
		// Tag marks the swatch being edited; ApplyColor treats any tag other than topSwatch as the
		// bottom swatch.
		_colorPalette.Tag = swatch;
		_popupHost.ShowPopup(swatch, _colorPalette);
	}

	private void colorPalette_ColorChanged(ColorPaletteControl palette, Color color, bool preview)
	{
		// With preview true the given color is applied; with preview false the saved original is
		// put back.
		ApplyColor(palette, preview ? color : _originalColor);
	}

	private void colorPalette_ColorSelected(ColorPaletteControl palette, Color color)
	{
		// The popup closes first, then the color becomes the new original, so later restores keep
		// it.
		_popupHost.Close();
		_originalColor = color;
		ApplyColor(palette, color);
	}

	private void ApplyColor(ColorPaletteControl palette, Color color)
	{
		if (palette.Tag == topSwatch) {
			GetGradient().Top = color;
			this.topValueLabel.Text = GetColorText(color);
		}
		else {
			GetGradient().Bottom = color;
			this.bottomValueLabel.Text = GetColorText(color);
		}
		((ColorSwatch)palette.Tag).SetColor(color);
		OnGradientChanged();
	}

	private static string GetColorText(Color color)
	{
		// Empty gives "Empty", a named color its name, and any other color A,R,G,B, so
		// FromArgb(128, 255, 0, 0) gives "128,255,0,0".
		return color.IsEmpty
			? "Empty"
			: color.IsNamedColor
				? color.Name
				: string.Format("{0},{1},{2},{3}", color.A, color.R, color.G, color.B);
	}

	private void angleUpDown_ValueChanged(object sender, EventArgs e)
	{
		// The (int) cast drops any decimal fraction.
		this.angleDial.SetAngle((int)this.angleUpDown.Value);
	}

	private void angle90Button_Click(object sender, EventArgs e)
	{
		this.angleDial.SetAngle(90);
	}

	private void angleMinus90Button_Click(object sender, EventArgs e)
	{
		this.angleDial.SetAngle(-90);
	}

	private void angle0Button_Click(object sender, EventArgs e)
	{
		this.angleDial.SetAngle(0);
	}

	private void angle180Button_Click(object sender, EventArgs e)
	{
		this.angleDial.SetAngle(180);
	}

	private void clearButton_Click(object sender, EventArgs e)
	{
		// The gradient is reset in place, then the controls are refreshed from it and listeners
		// are told.
		GetGradient().Clear();
		UpdateControls();
		this.OnGradientChanged();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null) {
			components.Dispose();
		}
		// _popupHost is created in the constructor, so it is disposed along with the panel.
		if (disposing)
			_popupHost.Dispose();
		base.Dispose(disposing);
	}

	#region Component Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GradientAngleEditor));
		this.backgroundGroupBox = new System.Windows.Forms.GroupBox();
		this.angleUpDown = new System.Windows.Forms.NumericUpDown();
		this.angle0Button = new FlatButton();
		this.angleDial = new AngleDial();
		this.angleLabel = new BorderedLabel();
		this.angle180Button = new FlatButton();
		this.angleMinus90Button = new FlatButton();
		this.angle90Button = new FlatButton();
		this.bottomSwatch = new ColorSwatch();
		this.topSwatch = new ColorSwatch();
		this.bottomCaptionLabel = new BorderedLabel();
		this.bottomValueLabel = new BorderedLabel();
		this.topValueLabel = new BorderedLabel();
		this.topCaptionLabel = new BorderedLabel();
		this.clearButton = new FlatButton();
		this.moreButton = new FlatButton();
		this.gradientPreview = new GradientPreview();
		this.backgroundGroupBox.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.angleUpDown)).BeginInit();
		this.SuspendLayout();
		// 
		// backgroundGroupBox
		// 
		this.backgroundGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.backgroundGroupBox.Controls.Add(this.angleUpDown);
		this.backgroundGroupBox.Controls.Add(this.angle0Button);
		this.backgroundGroupBox.Controls.Add(this.angleDial);
		this.backgroundGroupBox.Controls.Add(this.angleLabel);
		this.backgroundGroupBox.Controls.Add(this.angle180Button);
		this.backgroundGroupBox.Controls.Add(this.angleMinus90Button);
		this.backgroundGroupBox.Controls.Add(this.angle90Button);
		this.backgroundGroupBox.Location = new System.Drawing.Point(5, 132);
		this.backgroundGroupBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.backgroundGroupBox.Name = "backgroundGroupBox";
		this.backgroundGroupBox.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.backgroundGroupBox.Size = new System.Drawing.Size(251, 86);
		this.backgroundGroupBox.TabIndex = 6;
		this.backgroundGroupBox.TabStop = false;
		// 
		// angleUpDown
		// 
		this.angleUpDown.Font = new System.Drawing.Font(ResourceStrings.Get(-552953168), 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this.angleUpDown.Location = new System.Drawing.Point(23, 23);
		this.angleUpDown.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.angleUpDown.Maximum = new decimal(new int[] {
		180,
		0,
		0,
		0});
		this.angleUpDown.Minimum = new decimal(new int[] {
		180,
		0,
		0,
		-2147483648});
		this.angleUpDown.Name = ResourceStrings.Get(-552953205);
		this.angleUpDown.Size = new System.Drawing.Size(127, 20);
		this.angleUpDown.TabIndex = 6;
		this.angleUpDown.ValueChanged += new System.EventHandler(this.angleUpDown_ValueChanged);
		// 
		// angle0Button
		// 
		this.angle0Button.AntiAlias = true;
		this.angle0Button.BackColor = System.Drawing.Color.MistyRose;
		this.angle0Button.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
		this.angle0Button.ForeColorDisabled = System.Drawing.Color.Gray;
		this.angle0Button.Image = ((System.Drawing.Bitmap)(resources.GetObject("setAngleb270.Image")));
		this.angle0Button.Location = new System.Drawing.Point(89, 50);
		this.angle0Button.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.angle0Button.Name = "clearAllButton";
		this.angle0Button.Size = new System.Drawing.Size(25, 23);
		this.angle0Button.TabIndex = 1;
		this.angle0Button.UseVisualStyleBackColor = false;
		this.angle0Button.Click += new System.EventHandler(this.angle0Button_Click);
		// 
		// angleDial
		// 
		this.angleDial.SetAngle(0);
		this.angleDial.Cursor = System.Windows.Forms.Cursors.Hand;
		this.angleDial.Location = new System.Drawing.Point(173, 25);
		this.angleDial.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.angleDial.Name = "angle90";
		this.angleDial.Size = new System.Drawing.Size(53, 53);
		this.angleDial.TabIndex = 5;
		this.angleDial.AddAngleChanged(new SimpleCallback(this.angleDial_AngleChanged));
		// 
		// angleLabel
		// 
		this.angleLabel.FitToText = true;
		this.angleLabel.Location = new System.Drawing.Point(12, 0);
		this.angleLabel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.angleLabel.Name = ResourceStrings.Get(-552953050);
		this.angleLabel.Size = new System.Drawing.Size(52, 20);
		this.angleLabel.TabIndex = 3;
		this.angleLabel.Text = ResourceStrings.Get(-552953035);
		// 
		// angle180Button
		// 
		this.angle180Button.AntiAlias = true;
		this.angle180Button.BackColor = System.Drawing.Color.MistyRose;
		this.angle180Button.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
		this.angle180Button.ForeColorDisabled = System.Drawing.Color.Gray;
		this.angle180Button.Image = ((System.Drawing.Bitmap)(resources.GetObject("setAngleb270.Image")));
		this.angle180Button.Location = new System.Drawing.Point(123, 50);
		this.angle180Button.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.angle180Button.Name = "angle270";
		this.angle180Button.Size = new System.Drawing.Size(25, 23);
		this.angle180Button.TabIndex = 1;
		this.angle180Button.UseVisualStyleBackColor = false;
		this.angle180Button.Click += new System.EventHandler(this.angle180Button_Click);
		// 
		// angleMinus90Button
		// 
		this.angleMinus90Button.AntiAlias = true;
		this.angleMinus90Button.BackColor = System.Drawing.Color.MistyRose;
		this.angleMinus90Button.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
		this.angleMinus90Button.ForeColorDisabled = System.Drawing.Color.Gray;
		this.angleMinus90Button.Image = ((System.Drawing.Bitmap)(resources.GetObject("setAngleb0.Image")));
		this.angleMinus90Button.Location = new System.Drawing.Point(56, 50);
		this.angleMinus90Button.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.angleMinus90Button.Name = "angle0";
		this.angleMinus90Button.Size = new System.Drawing.Size(25, 23);
		this.angleMinus90Button.TabIndex = 1;
		this.angleMinus90Button.UseVisualStyleBackColor = false;
		this.angleMinus90Button.Click += new System.EventHandler(this.angleMinus90Button_Click);
		// 
		// angle90Button
		// 
		this.angle90Button.AntiAlias = true;
		this.angle90Button.BackColor = System.Drawing.Color.MistyRose;
		this.angle90Button.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
		this.angle90Button.ForeColorDisabled = System.Drawing.Color.Gray;
		this.angle90Button.Image = ((System.Drawing.Bitmap)(resources.GetObject("setAngleb180.Image")));
		this.angle90Button.Location = new System.Drawing.Point(23, 50);
		this.angle90Button.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.angle90Button.Name = "angle180";
		this.angle90Button.Size = new System.Drawing.Size(25, 23);
		this.angle90Button.TabIndex = 1;
		this.angle90Button.UseVisualStyleBackColor = false;
		this.angle90Button.Click += new System.EventHandler(this.angle90Button_Click);
		// 
		// bottomSwatch
		// 
		this.bottomSwatch.SetColor(System.Drawing.Color.Empty);
		this.bottomSwatch.BorderWidth = ((byte)(0));
		this.bottomSwatch.Cursor = System.Windows.Forms.Cursors.Hand;
		this.bottomSwatch.Location = new System.Drawing.Point(61, 103);
		this.bottomSwatch.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.bottomSwatch.Name = "matchesBox";
		this.bottomSwatch.Size = new System.Drawing.Size(29, 25);
		this.bottomSwatch.Text = "...";
		this.bottomSwatch.Click += new System.EventHandler(this.bottomSwatch_Click);
		// 
		// topSwatch
		// 
		this.topSwatch.SetColor(System.Drawing.Color.Empty);
		this.topSwatch.BorderWidth = ((byte)(0));
		this.topSwatch.Cursor = System.Windows.Forms.Cursors.Hand;
		this.topSwatch.Location = new System.Drawing.Point(61, 73);
		this.topSwatch.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.topSwatch.Name = ResourceStrings.Get(-552952941);
		this.topSwatch.Size = new System.Drawing.Size(29, 25);
		this.topSwatch.Text = "...";
		this.topSwatch.Click += new System.EventHandler(this.topSwatch_Click);
		// 
		// bottomCaptionLabel
		// 
		this.bottomCaptionLabel.FitToText = true;
		this.bottomCaptionLabel.Location = new System.Drawing.Point(4, 108);
		this.bottomCaptionLabel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.bottomCaptionLabel.Name = ResourceStrings.Get(-552952862);
		this.bottomCaptionLabel.Size = new System.Drawing.Size(63, 20);
		this.bottomCaptionLabel.TabIndex = 3;
		this.bottomCaptionLabel.Text = ResourceStrings.Get(-552952847);
		// 
		// bottomValueLabel
		// 
		this.bottomValueLabel.FitToText = true;
		this.bottomValueLabel.Font = new System.Drawing.Font(ResourceStrings.Get(-552953168), 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this.bottomValueLabel.ForeColor = System.Drawing.SystemColors.ControlText;
		this.bottomValueLabel.Location = new System.Drawing.Point(97, 108);
		this.bottomValueLabel.Margin = new System.Windows.Forms.Padding(0);
		this.bottomValueLabel.Name = "matchesHeightLabel";
		this.bottomValueLabel.Size = new System.Drawing.Size(1, 0);
		this.bottomValueLabel.TabIndex = 3;
		// 
		// topValueLabel
		// 
		this.topValueLabel.FitToText = true;
		this.topValueLabel.Font = new System.Drawing.Font(ResourceStrings.Get(-552953168), 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this.topValueLabel.ForeColor = System.Drawing.SystemColors.ControlText;
		this.topValueLabel.Location = new System.Drawing.Point(97, 78);
		this.topValueLabel.Margin = new System.Windows.Forms.Padding(0);
		this.topValueLabel.Name = "topLabel";
		this.topValueLabel.Size = new System.Drawing.Size(1, 0);
		this.topValueLabel.TabIndex = 3;
		// 
		// topCaptionLabel
		// 
		this.topCaptionLabel.FitToText = true;
		this.topCaptionLabel.Location = new System.Drawing.Point(4, 78);
		this.topCaptionLabel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.topCaptionLabel.Name = "setLeftButton";
		this.topCaptionLabel.Size = new System.Drawing.Size(37, 20);
		this.topCaptionLabel.TabIndex = 3;
		this.topCaptionLabel.Text = "Top";
		// 
		// clearButton
		// 
		this.clearButton.AntiAlias = true;
		this.clearButton.BackColor = System.Drawing.Color.MistyRose;
		this.clearButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
		this.clearButton.ForeColorDisabled = System.Drawing.Color.Gray;
		this.clearButton.Image = null;
		this.clearButton.Location = new System.Drawing.Point(5, 231);
		this.clearButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.clearButton.Name = "setSettingsButton";
		this.clearButton.Size = new System.Drawing.Size(55, 23);
		this.clearButton.TabIndex = 1;
		this.clearButton.Text = "Clear";
		this.clearButton.UseVisualStyleBackColor = false;
		this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
		// 
		// moreButton
		// 
		this.moreButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.moreButton.AntiAlias = true;
		this.moreButton.BackColor = System.Drawing.Color.MistyRose;
		this.moreButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
		this.moreButton.ForeColorDisabled = System.Drawing.Color.Gray;
		this.moreButton.Image = null;
		this.moreButton.Location = new System.Drawing.Point(201, 231);
		this.moreButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.moreButton.Name = "rightToLeftDesign";
		this.moreButton.Size = new System.Drawing.Size(55, 23);
		this.moreButton.TabIndex = 1;
		this.moreButton.Text = "...";
		this.moreButton.UseVisualStyleBackColor = false;
		this.moreButton.Click += new System.EventHandler(this.moreButton_Click);
		// 
		// gradientPreview
		// 
		this.gradientPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.gradientPreview.Location = new System.Drawing.Point(5, 6);
		this.gradientPreview.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.gradientPreview.Name = "setBoundsInFormDesignButton";
		this.gradientPreview.Size = new System.Drawing.Size(251, 57);
		this.gradientPreview.TabIndex = 0;
		// 
		// GradientAngleEditor
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.BackColor = System.Drawing.SystemColors.Control;
		this.Controls.Add(this.backgroundGroupBox);
		this.Controls.Add(this.bottomSwatch);
		this.Controls.Add(this.topSwatch);
		this.Controls.Add(this.bottomCaptionLabel);
		this.Controls.Add(this.bottomValueLabel);
		this.Controls.Add(this.topValueLabel);
		this.Controls.Add(this.topCaptionLabel);
		this.Controls.Add(this.clearButton);
		this.Controls.Add(this.moreButton);
		this.Controls.Add(this.gradientPreview);
		this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		this.MinimumSize = new System.Drawing.Size(261, 260);
		this.Name = "LookAndFeelPanel";
		this.Size = new System.Drawing.Size(261, 260);
		this.backgroundGroupBox.ResumeLayout(false);
		this.backgroundGroupBox.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.angleUpDown)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	#endregion
}
