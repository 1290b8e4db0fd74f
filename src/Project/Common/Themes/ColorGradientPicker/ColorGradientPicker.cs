/*
 * Lets the user edit a gradient made of two colours and an angle. The gradient object is held by
 * gradientPanel and changed in place. The top and bottom colour boxes open one shared colour
 * picker in a popup. The angle can be set by the selector, the numeric box or four preset buttons,
 * and Clear resets the gradient. Every edit raises GradientChanged, while OK raises
 * GradientSelected so the host can accept the result.
 */
using System;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using QuataVik.Controls.ColorPicker;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Controls;

namespace QuataVik.Controls.ColorGradientPicker
{
    internal class ColorGradientPicker : UserControl
    {
        /// <summary>
        /// Backing delegates for the two explicit events; OnGradientChanged and bOk_Click invoke
        /// them after a null check.
        /// </summary>
        private Action<ColorGradientPicker> fGradientSelected;
        private Action<ColorGradientPicker> fGradientChanged;
        /// <summary>
        /// One picker serves both colour boxes; its Tag holds the ColorBox that opened it, and
        /// OnColorChanged reads that Tag to know which end to edit.
        /// </summary>
        private QuataVik.Controls.ColorPicker.ColorPicker ColorEditor;

        public event Action<ColorGradientPicker> GradientSelected { add { fGradientSelected += value; } remove { fGradientSelected -= value; } }
        public event Action<ColorGradientPicker> GradientChanged { add { fGradientChanged += value; } remove { fGradientChanged -= value; } }
        private PopupWindow Popup;
        /// <summary>
        /// Colour of the source box when the popup opened, restored on hover-out so an unchosen
        /// preview does not stay in the gradient.
        /// </summary>
        private Color OriginalColor;

        private System.ComponentModel.IContainer components;
        private GradientPanel gradientPanel;
        private FlatButton bOk;
        private LabelEx labelEx1;
        private LabelEx labelEx2;
        private AngleSelector angleSelector;
        private ColorBox colorTop;
        private ColorBox colorBottom;
        private GroupBox gbAngle;
        private FlatButton bUpToDown;
        private FlatButton bLeftToRight;
        private FlatButton bRightToLeft;
        private FlatButton bDownToUp;
        private LabelEx lTopColorValue;
        private LabelEx lBottomColorValue;
        private NumericUpDown edAngleValue;
        private FlatButton bClear;
        private LabelEx labelEx3;

        //-------------------------------------------------------------
        public ColorGradientPicker()
        {
            // Must run first: UpdateControls reads gradientPanel.Gradient and writes to colorTop
            // and the labels, which are null until this call creates them.
            InitializeComponent();
            Popup = new PopupWindow();
            Popup.ResizeRedraw = true;
            ColorEditor = new QuataVik.Controls.ColorPicker.ColorPicker();
            ColorEditor.ColorHover += new QuataVik.Controls.ColorPicker.ColorPicker.ColorHoverEventHandler(ColorEditor_ColorHover);
            ColorEditor.ColorSelected += new QuataVik.Controls.ColorPicker.ColorPicker.ColorSelectedEventHandler(ColorEditor_ColorSelected);
            UpdateControls();
        }

        /// <summary>
        /// The setter acts only when != reports a different value, then refreshes the controls and
        /// raises GradientChanged; edits made through the getter change the gradient in place and
        /// skip this path.
        /// </summary>
        public ColorGradient Gradient { get { return gradientPanel.Gradient; } set { if (Gradient != value) { gradientPanel.Gradient = value; UpdateControls(); OnGradientChanged(); } } }

        //-------------------------------------------------------------
        private void OnGradientChanged() { if (fGradientChanged != null) fGradientChanged(this); }

        //-------------------------------------------------------------
        private void UpdateControls()
        {
            colorTop.Color = Gradient.Top;
            lTopColorValue.Text = ColorValueToString(colorTop.Color);
            colorBottom.Color = Gradient.Bottom;
            lBottomColorValue.Text = ColorValueToString(colorBottom.Color);
            angleSelector.Angle = Gradient.Angle;
        }

        //-------------------------------------------------------------
        private void bOk_Click(object pSender, EventArgs e)
        {
            if (fGradientSelected != null) fGradientSelected(this);
        }

        //-----------------------------------------------------------
        private void angleSelector_AngleChanged()
        {
            // Setting edAngleValue.Value raises its ValueChanged, and edAngleValue_ValueChanged
            // assigns the same angle back to the selector.
            Gradient.Angle = angleSelector.Angle;
            edAngleValue.Value = angleSelector.Angle;
            OnGradientChanged();
        }

        //-------------------------------------------------------------
        private void colorTop_Click(object pSender, EventArgs e)
        {
            ShowColorEditor(colorTop);
        }

        //-------------------------------------------------------------
        private void colorBottom_Click(object sender, EventArgs e)
        {
            ShowColorEditor(colorBottom);
        }

        //-------------------------------------------------------------
        void ShowColorEditor(ColorBox pSource)
        {
            // Saved before the popup opens so ColorEditor_ColorHover has a colour to fall back to.
            OriginalColor = pSource.Color;
            ColorEditor.PreviewAreaColor = pSource.Color;
            ColorEditor.Tag = pSource;
            Popup.ShowControl(pSource, ColorEditor);
        }
        //-------------------------------------------------------------
        void ColorEditor_ColorHover(QuataVik.Controls.ColorPicker.ColorPicker pSender, Color pColor, bool pIsUnderCursor)
        {
            // Applies the hovered colour live while the cursor is on a swatch; otherwise it puts
            // OriginalColor back.
            OnColorChanged(pSender, pIsUnderCursor ? pColor : OriginalColor);
        }

        //-------------------------------------------------------------
        void ColorEditor_ColorSelected(QuataVik.Controls.ColorPicker.ColorPicker pSender, Color pColor)
        {
            // The popup closes before the chosen colour is applied and GradientChanged is raised.
            Popup.Close();
            OnColorChanged(pSender, pColor);
        }
        //-------------------------------------------------------------
        private void OnColorChanged(QuataVik.Controls.ColorPicker.ColorPicker pSender, Color pColor)
        {
            // Any Tag other than colorTop is treated as the bottom colour.
            if(object.ReferenceEquals(pSender.Tag, colorTop))
            {
                Gradient.Top = pColor;
                lTopColorValue.Text = ColorValueToString(pColor);
            }
            else
            {
                Gradient.Bottom = pColor;
                lBottomColorValue.Text = ColorValueToString(pColor);
            }
            ((ColorBox)pSender.Tag).Color = pColor;
            OnGradientChanged();
        }

        //-------------------------------------------------------------
        static string ColorValueToString(Color pColor)
        {
            // For example, Color.Empty gives "", Color.Red gives "Red", and Color.FromArgb(255,
            // 10, 20, 30) gives "255; 10; 20; 30".
            if (pColor.IsEmpty) return "";
            if (pColor.IsNamedColor) 
                return pColor.Name;
            else
                return string.Format("{0}; {1}; {2}; {3}", pColor.A, pColor.R, pColor.G, pColor.B);
        }

        private void edAngleValue_ValueChanged(object sender, EventArgs e)
        {
            // The designer limits this box to -180..180, so the decimal always fits an int.
            angleSelector.Angle = (int)edAngleValue.Value;
        }

        private void bTopToBottom_Click(object sender, EventArgs e)
        {
            // Each preset only sets the selector, so the gradient and numeric box are updated
            // through angleSelector_AngleChanged.
            angleSelector.Angle = 90; 
        }

        private void bBottomToTop_Click(object sender, EventArgs e)
        {
            angleSelector.Angle = -90;
        }

        private void bLeftToRight_Click(object sender, EventArgs e)
        {
            angleSelector.Angle = 0;
        }

        private void bRightToLeft_Click(object sender, EventArgs e)
        {
            angleSelector.Angle = 180;
        }

        private void bClear_Click(object sender, EventArgs e)
        {
            // The gradient is cleared in place, so the Gradient setter never runs and the controls
            // and event must be refreshed here by hand.
            Gradient.Clear();
            UpdateControls();
            OnGradientChanged();
        }

        //-------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // components stays null because InitializeComponent never creates it, so the check
            // skips disposing it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //-------------------------------------------------------------
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorGradientPicker));
            this.gbAngle = new System.Windows.Forms.GroupBox();
            this.edAngleValue = new System.Windows.Forms.NumericUpDown();
            this.bLeftToRight = new FlatButton();
            this.angleSelector = new AngleSelector();
            this.bRightToLeft = new FlatButton();
            this.bDownToUp = new FlatButton();
            this.bUpToDown = new FlatButton();
            this.colorBottom = new ColorBox();
            this.colorTop = new ColorBox();
            this.labelEx2 = new LabelEx();
            this.lBottomColorValue = new LabelEx();
            this.lTopColorValue = new LabelEx();
            this.labelEx1 = new LabelEx();
            this.bClear = new FlatButton();
            this.bOk = new FlatButton();
            this.gradientPanel = new GradientPanel();
            this.labelEx3 = new LabelEx();
            this.gbAngle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edAngleValue)).BeginInit();
            this.SuspendLayout();
            // 
            // gbAngle
            // 
            this.gbAngle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbAngle.Controls.Add(this.edAngleValue);
            this.gbAngle.Controls.Add(this.bLeftToRight);
            this.gbAngle.Controls.Add(this.angleSelector);
            this.gbAngle.Controls.Add(this.labelEx3);
            this.gbAngle.Controls.Add(this.bRightToLeft);
            this.gbAngle.Controls.Add(this.bDownToUp);
            this.gbAngle.Controls.Add(this.bUpToDown);
            this.gbAngle.Location = new System.Drawing.Point(4, 107);
            this.gbAngle.Name = "gbAngle";
            this.gbAngle.Size = new System.Drawing.Size(188, 70);
            this.gbAngle.TabIndex = 6;
            this.gbAngle.TabStop = false;
            // 
            // edAngleValue
            // 
            this.edAngleValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.edAngleValue.Location = new System.Drawing.Point(17, 19);
            this.edAngleValue.Maximum = new decimal(new int[] {
            180,
            0,
            0,
            0});
            this.edAngleValue.Minimum = new decimal(new int[] {
            180,
            0,
            0,
            -2147483648});
            this.edAngleValue.Name = "edAngleValue";
            this.edAngleValue.Size = new System.Drawing.Size(95, 18);
            this.edAngleValue.TabIndex = 6;
            this.edAngleValue.ValueChanged += new System.EventHandler(this.edAngleValue_ValueChanged);
            // 
            // bLeftToRight
            // 
            this.bLeftToRight.AntiAlias = true;
            this.bLeftToRight.BackColor = System.Drawing.Color.MistyRose;
            this.bLeftToRight.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
            this.bLeftToRight.Image = ((System.Drawing.Bitmap)(resources.GetObject("bLeftToRight.Image")));
            this.bLeftToRight.Location = new System.Drawing.Point(67, 41);
            this.bLeftToRight.Name = "bLeftToRight";
            this.bLeftToRight.Size = new System.Drawing.Size(19, 19);
            this.bLeftToRight.TabIndex = 1;
            this.bLeftToRight.UseVisualStyleBackColor = false;
            this.bLeftToRight.Click += new System.EventHandler(this.bLeftToRight_Click);
            // 
            // angleSelector
            // 
            this.angleSelector.Angle = 0;
            this.angleSelector.Cursor = System.Windows.Forms.Cursors.Hand;
            this.angleSelector.Location = new System.Drawing.Point(130, 20);
            this.angleSelector.Name = "angleSelector";
            this.angleSelector.Size = new System.Drawing.Size(40, 40);
            this.angleSelector.TabIndex = 5;
            this.angleSelector.AngleChanged += this.angleSelector_AngleChanged;
            // 
            // bRightToLeft
            // 
            this.bRightToLeft.AntiAlias = true;
            this.bRightToLeft.BackColor = System.Drawing.Color.MistyRose;
            this.bRightToLeft.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
            this.bRightToLeft.Image = ((System.Drawing.Bitmap)(resources.GetObject("bRightToLeft.Image")));
            this.bRightToLeft.Location = new System.Drawing.Point(92, 41);
            this.bRightToLeft.Name = "bRightToLeft";
            this.bRightToLeft.Size = new System.Drawing.Size(19, 19);
            this.bRightToLeft.TabIndex = 1;
            this.bRightToLeft.UseVisualStyleBackColor = false;
            this.bRightToLeft.Click += new System.EventHandler(this.bRightToLeft_Click);
            // 
            // bDownToUp
            // 
            this.bDownToUp.AntiAlias = true;
            this.bDownToUp.BackColor = System.Drawing.Color.MistyRose;
            this.bDownToUp.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
            this.bDownToUp.Image = ((System.Drawing.Bitmap)(resources.GetObject("bDownToUp.Image")));
            this.bDownToUp.Location = new System.Drawing.Point(42, 41);
            this.bDownToUp.Name = "bDownToUp";
            this.bDownToUp.Size = new System.Drawing.Size(19, 19);
            this.bDownToUp.TabIndex = 1;
            this.bDownToUp.UseVisualStyleBackColor = false;
            this.bDownToUp.Click += new System.EventHandler(this.bBottomToTop_Click);
            // 
            // bUpToDown
            // 
            this.bUpToDown.AntiAlias = true;
            this.bUpToDown.BackColor = System.Drawing.Color.MistyRose;
            this.bUpToDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
            this.bUpToDown.Image = ((System.Drawing.Bitmap)(resources.GetObject("bUpToDown.Image")));
            this.bUpToDown.Location = new System.Drawing.Point(17, 41);
            this.bUpToDown.Name = "bUpToDown";
            this.bUpToDown.Size = new System.Drawing.Size(19, 19);
            this.bUpToDown.TabIndex = 1;
            this.bUpToDown.UseVisualStyleBackColor = false;
            this.bUpToDown.Click += new System.EventHandler(this.bTopToBottom_Click);
            // 
            // colorBottom
            // 
            this.colorBottom.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorBottom.Location = new System.Drawing.Point(46, 84);
            this.colorBottom.Name = "colorBottom";
            this.colorBottom.Size = new System.Drawing.Size(22, 20);
            this.colorBottom.Text = "";
            this.colorBottom.Click += new System.EventHandler(this.colorBottom_Click);
            // 
            // colorTop
            // 
            this.colorTop.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorTop.Location = new System.Drawing.Point(46, 59);
            this.colorTop.Name = "colorTop";
            this.colorTop.Size = new System.Drawing.Size(22, 20);
            this.colorTop.Text = "";
            this.colorTop.Click += new System.EventHandler(this.colorTop_Click);
            // 
            // labelEx2
            // 
            this.labelEx2.AntiAlias = true;
            this.labelEx2.AutoSize = true;
            this.labelEx2.Location = new System.Drawing.Point(3, 88);
            this.labelEx2.Name = "labelEx2";
            this.labelEx2.Size = new System.Drawing.Size(40, 13);
            this.labelEx2.TabIndex = 3;
            this.labelEx2.Text = "Bottom";
            // 
            // lBottomColorValue
            // 
            this.lBottomColorValue.AntiAlias = true;
            this.lBottomColorValue.AutoSize = true;
            this.lBottomColorValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lBottomColorValue.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lBottomColorValue.Location = new System.Drawing.Point(73, 88);
            this.lBottomColorValue.Margin = new System.Windows.Forms.Padding(0);
            this.lBottomColorValue.Name = "lBottomColorValue";
            this.lBottomColorValue.TabIndex = 3;
            // 
            // lTopColorValue
            // 
            this.lTopColorValue.AntiAlias = true;
            this.lTopColorValue.AutoSize = true;
            this.lTopColorValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lTopColorValue.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lTopColorValue.Location = new System.Drawing.Point(73, 63);
            this.lTopColorValue.Margin = new System.Windows.Forms.Padding(0);
            this.lTopColorValue.Name = "lTopColorValue";
            this.lTopColorValue.TabIndex = 3;
            // 
            // labelEx1
            // 
            this.labelEx1.AntiAlias = true;
            this.labelEx1.AutoSize = true;
            this.labelEx1.Location = new System.Drawing.Point(3, 63);
            this.labelEx1.Name = "labelEx1";
            this.labelEx1.Size = new System.Drawing.Size(26, 13);
            this.labelEx1.TabIndex = 3;
            this.labelEx1.Text = "Top";
            // 
            // bClear
            // 
            this.bClear.AntiAlias = true;
            this.bClear.BackColor = System.Drawing.Color.MistyRose;
            this.bClear.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.bClear.Location = new System.Drawing.Point(4, 188);
            this.bClear.Name = "bClear";
            this.bClear.Size = new System.Drawing.Size(41, 19);
            this.bClear.TabIndex = 1;
            this.bClear.Text = "Clear";
            this.bClear.UseVisualStyleBackColor = false;
            this.bClear.Click += new System.EventHandler(this.bClear_Click);
            // 
            // bOk
            // 
            this.bOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bOk.AntiAlias = true;
            this.bOk.BackColor = System.Drawing.Color.MistyRose;
            this.bOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.bOk.Location = new System.Drawing.Point(151, 188);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(41, 19);
            this.bOk.TabIndex = 1;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = false;
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // gradientPanel
            // 
            this.gradientPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gradientPanel.Location = new System.Drawing.Point(4, 5);
            this.gradientPanel.Name = "gradientPanel";
            this.gradientPanel.Size = new System.Drawing.Size(188, 46);
            this.gradientPanel.TabIndex = 0;
            // 
            // labelEx3
            // 
            this.labelEx3.AntiAlias = true;
            this.labelEx3.AutoSize = true;
            this.labelEx3.Location = new System.Drawing.Point(9, 0);
            this.labelEx3.Name = "labelEx3";
            this.labelEx3.Size = new System.Drawing.Size(34, 13);
            this.labelEx3.TabIndex = 3;
            this.labelEx3.Text = "Angle";
            // 
            // ColorGradientPicker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.gbAngle);
            this.Controls.Add(this.colorBottom);
            this.Controls.Add(this.colorTop);
            this.Controls.Add(this.labelEx2);
            this.Controls.Add(this.lBottomColorValue);
            this.Controls.Add(this.lTopColorValue);
            this.Controls.Add(this.labelEx1);
            this.Controls.Add(this.bClear);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.gradientPanel);
            this.MinimumSize = new System.Drawing.Size(196, 211);
            this.Name = "ColorGradientPicker";
            this.Size = new System.Drawing.Size(196, 211);
            this.gbAngle.ResumeLayout(false);
            this.gbAngle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edAngleValue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
