namespace QuataVik.Controls.ColorPicker
{
   using System.Drawing;
   using System.Windows.Forms;
   using QuataVik.FlexibleTreeView;

   partial class ColorPicker
   {
      private System.ComponentModel.IContainer components;
      private Panel panel1;
      private Panel panAlphaChannel;
      private f clPreview;
      private TrackBar tbAlphaChannel;
      private s lThemeColors;
      private s lAlpha;
      private Panel panThemeColors;
      private s lStandardColors;
      private Panel panStdColors;
      private FlatButton bMoreColors;
      private Panel panLastColors;
      private s lLastColors;
      private FlatButton bSelectTransparent;

      private void InitializeComponent()
      {
         this.panel1 = new Panel();
         this.bMoreColors = new FlatButton();
         this.bSelectTransparent = new FlatButton();
         this.panLastColors = new Panel();
         this.lLastColors = new s();
         this.panStdColors = new Panel();
         this.lStandardColors = new s();
         this.panThemeColors = new Panel();
         this.lThemeColors = new s();
         this.panAlphaChannel = new Panel();
         this.lAlpha = new s();
         this.tbAlphaChannel = new TrackBar();
         this.clPreview = new f();
         this.panel1.SuspendLayout();
         this.panAlphaChannel.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.tbAlphaChannel)).BeginInit();
         this.SuspendLayout();
         // 
         // panel1
         // 
         this.panel1.BackColor = Color.FromArgb(250, 250, 250);
         this.panel1.Controls.Add(this.bMoreColors);
         this.panel1.Controls.Add(this.bSelectTransparent);
         this.panel1.Controls.Add(this.panLastColors);
         this.panel1.Controls.Add(this.lLastColors);
         this.panel1.Controls.Add(this.panStdColors);
         this.panel1.Controls.Add(this.lStandardColors);
         this.panel1.Controls.Add(this.panThemeColors);
         this.panel1.Controls.Add(this.lThemeColors);
         this.panel1.Dock = DockStyle.Fill;
         this.panel1.Location = new Point(0, 0);
         this.panel1.Name = dq.xy(-834360263);
         this.panel1.Size = new Size(175, 282);
         this.panel1.TabIndex = 3;
         // 
         // bMoreColors
         // 
         this.bMoreColors.BackColor = Color.FromArgb(221, 231, 238);
         this.bMoreColors.Dock = DockStyle.Top;
         this.bMoreColors.ForeColor = Color.FromArgb(0, 21, 110);
         this.bMoreColors.Image = fp.afd();
         this.bMoreColors.ImageAlign = ContentAlignment.MiddleLeft;
         this.bMoreColors.ImageHorzShift = 3;
         this.bMoreColors.Location = new Point(0, 212);
         this.bMoreColors.Name = dq.xy(-834359860);
         this.bMoreColors.Padding = new Padding(23, 0, 0, 0);
         this.bMoreColors.Size = new Size(175, 19);
         this.bMoreColors.TabIndex = 8;
         this.bMoreColors.Text = dq.xy(-834359846);
         this.bMoreColors.TextAlign = ContentAlignment.MiddleLeft;
         this.bMoreColors.UseVisualStyleBackColor = false;
         this.bMoreColors.Click += this.bMoreColors_Click;
         // 
         // bSelectTransparent
         // 
         this.bSelectTransparent.BackColor = Color.FromArgb(221, 231, 238);
         this.bSelectTransparent.Dock = DockStyle.Top;
         this.bSelectTransparent.Font = new Font(dq.xy(-834359678), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
         this.bSelectTransparent.ForeColor = Color.FromArgb(0, 21, 110);
         this.bSelectTransparent.Image = fp.afw();
         this.bSelectTransparent.ImageAlign = ContentAlignment.MiddleLeft;
         this.bSelectTransparent.ImageHorzShift = 3;
         this.bSelectTransparent.Location = new Point(0, 193);
         this.bSelectTransparent.Name = dq.xy(-834359819);
         this.bSelectTransparent.Padding = new Padding(23, 0, 0, 0);
         this.bSelectTransparent.Size = new Size(175, 19);
         this.bSelectTransparent.TabIndex = 11;
         this.bSelectTransparent.Text = dq.xy(-834359613);
         this.bSelectTransparent.TextAlign = ContentAlignment.MiddleLeft;
         this.bSelectTransparent.UseVisualStyleBackColor = false;
         this.bSelectTransparent.Click += this.bSelectEmpty_Click;
         // 
         // panLastColors
         // 
         this.panLastColors.Dock = DockStyle.Top;
         this.panLastColors.Location = new Point(0, 172);
         this.panLastColors.MaximumSize = new Size(175, 21);
         this.panLastColors.MinimumSize = new Size(175, 21);
         this.panLastColors.Name = dq.xy(-834359924);
         this.panLastColors.Size = new Size(175, 21);
         this.panLastColors.TabIndex = 10;
         // 
         // lLastColors
         // 
         this.lLastColors.BackColor = Color.FromArgb(221, 231, 238);
         this.lLastColors.kc(eBorder.Bottom);
         this.lLastColors.kc(Color.FromArgb(197, 197, 197));
         this.lLastColors.Dock = DockStyle.Top;
         this.lLastColors.Font = new Font(dq.xy(-834359678), 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
         this.lLastColors.ForeColor = Color.FromArgb(0, 21, 110);
         this.lLastColors.Location = new Point(0, 153);
         this.lLastColors.Name = dq.xy(-834359912);
         this.lLastColors.Padding = new Padding(8, 0, 0, 0);
         this.lLastColors.Size = new Size(175, 19);
         this.lLastColors.TabIndex = 9;
         this.lLastColors.Text = dq.xy(-834359882);
         this.lLastColors.kc(ContentAlignment.MiddleLeft);
         // 
         // panStdColors
         // 
         this.panStdColors.Dock = DockStyle.Top;
         this.panStdColors.Location = new Point(0, 132);
         this.panStdColors.MaximumSize = new Size(175, 21);
         this.panStdColors.MinimumSize = new Size(175, 21);
         this.panStdColors.Name = dq.xy(-834359996);
         this.panStdColors.Size = new Size(175, 21);
         this.panStdColors.TabIndex = 6;
         // 
         // lStandardColors
         // 
         this.lStandardColors.BackColor = Color.FromArgb(221, 231, 238);
         this.lStandardColors.kc(eBorder.Bottom);
         this.lStandardColors.kc(Color.FromArgb(197, 197, 197));
         this.lStandardColors.Dock = DockStyle.Top;
         this.lStandardColors.Font = new Font(dq.xy(-834359678), 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
         this.lStandardColors.ForeColor = Color.FromArgb(0, 21, 110);
         this.lStandardColors.Location = new Point(0, 113);
         this.lStandardColors.Name = dq.xy(-834359983);
         this.lStandardColors.Padding = new Padding(8, 0, 0, 0);
         this.lStandardColors.Size = new Size(175, 19);
         this.lStandardColors.TabIndex = 4;
         this.lStandardColors.Text = dq.xy(-834359957);
         this.lStandardColors.kc(ContentAlignment.MiddleLeft);
         // 
         // panThemeColors
         // 
         this.panThemeColors.Dock = DockStyle.Top;
         this.panThemeColors.Location = new Point(0, 19);
         this.panThemeColors.MaximumSize = new Size(175, 94);
         this.panThemeColors.MinimumSize = new Size(175, 94);
         this.panThemeColors.Name = dq.xy(-834360059);
         this.panThemeColors.Size = new Size(175, 94);
         this.panThemeColors.TabIndex = 5;
         // 
         // lThemeColors
         // 
         this.lThemeColors.BackColor = Color.FromArgb(221, 231, 238);
         this.lThemeColors.kc(eBorder.Bottom);
         this.lThemeColors.kc(Color.FromArgb(197, 197, 197));
         this.lThemeColors.Dock = DockStyle.Top;
         this.lThemeColors.Font = new Font(dq.xy(-834359678), 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
         this.lThemeColors.ForeColor = Color.FromArgb(0, 21, 110);
         this.lThemeColors.Location = new Point(0, 0);
         this.lThemeColors.Name = dq.xy(-834360048);
         this.lThemeColors.Padding = new Padding(8, 0, 0, 0);
         this.lThemeColors.Size = new Size(175, 19);
         this.lThemeColors.TabIndex = 3;
         this.lThemeColors.Text = dq.xy(-834360019);
         this.lThemeColors.kc(ContentAlignment.MiddleLeft);
         // 
         // panAlphaChannel
         // 
         this.panAlphaChannel.BackColor = Color.FromArgb(221, 231, 238);
         this.panAlphaChannel.Controls.Add(this.lAlpha);
         this.panAlphaChannel.Controls.Add(this.tbAlphaChannel);
         this.panAlphaChannel.Controls.Add(this.clPreview);
         this.panAlphaChannel.Dock = DockStyle.Right;
         this.panAlphaChannel.Location = new Point(175, 0);
         this.panAlphaChannel.Name = dq.xy(-834360006);
         this.panAlphaChannel.Size = new Size(45, 282);
         this.panAlphaChannel.TabIndex = 3;
         // 
         // lAlpha
         // 
         this.lAlpha.AutoSize = true;
         this.lAlpha.Font = new Font(dq.xy(-834359678), 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
         this.lAlpha.ForeColor = Color.FromArgb(0, 22, 135);
         this.lAlpha.Location = new Point(10, 206);
         this.lAlpha.Name = dq.xy(-834360620);
         this.lAlpha.Size = new Size(27, 12);
         this.lAlpha.TabIndex = 3;
         this.lAlpha.Text = dq.xy(-834360601);
         // 
         // tbAlphaChannel
         // 
         this.tbAlphaChannel.AutoSize = false;
         this.tbAlphaChannel.Location = new Point(11, 41);
         this.tbAlphaChannel.Maximum = 255;
         this.tbAlphaChannel.Name = dq.xy(-834360597);
         this.tbAlphaChannel.Orientation = Orientation.Vertical;
         this.tbAlphaChannel.Size = new Size(24, 171);
         this.tbAlphaChannel.TabIndex = 2;
         this.tbAlphaChannel.TickStyle = TickStyle.None;
         this.tbAlphaChannel.Value = 255;
         this.tbAlphaChannel.Scroll += this.tbAlphaChannel_Scroll;
         // 
         // clPreview
         // 
         this.clPreview.hy(Color.Black);
         this.clPreview.hx(Color.FromArgb(255, 255, 255));
         this.clPreview.Location = new Point(6, 5);
         this.clPreview.Name = dq.xy(-834360698);
         this.clPreview.Size = new Size(35, 35);
         this.clPreview.DoubleClick += this.clPreview_DoubleClick;
         this.clPreview.hx(this.ColorItem_ColorHover);
         // 
         // ColorPicker
         // 
         this.AutoScaleDimensions = new SizeF(6F, 13F);
         this.AutoScaleMode = AutoScaleMode.Font;
         this.BackColor = SystemColors.Control;
         this.Controls.Add(this.panel1);
         this.Controls.Add(this.panAlphaChannel);
         this.Name = dq.xy(-834360682);
         this.Size = new Size(220, 282);
         this.panel1.ResumeLayout(false);
         this.panAlphaChannel.ResumeLayout(false);
         this.panAlphaChannel.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.tbAlphaChannel)).EndInit();
         this.ResumeLayout(false);

      }
   }
}
