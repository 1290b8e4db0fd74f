using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Enums;

/// <summary>
/// A small box that shows one color; reports hovering (state handlers) and clicks.
/// </summary>
[System.ComponentModel.DesignTimeVisible(false)]
internal sealed class ColorSwatch : Control
{
   #region VARIABLES
   
   private Color _color;
   private Color _borderColor = Color.FromArgb(197, 197, 197);
   private byte _borderWidth = 1;
   private eBorder _borders = eBorder.All;
   private bool _hot;
   private ItemStateHandler _stateChanged;
   private Action<ColorSwatch> _clicked;
   
   #endregion
   
   #region CONSTRUCTORS
   
   public ColorSwatch()
      : this(Color.Empty)
   {
   }
   
   public ColorSwatch(Color color)
   {
      _color = color;
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
   }
   
   #endregion
   
   #region PROPERTIES
   
   protected override Size DefaultSize
   {
      get { return new Size(13, 13); }
   }
   
   public Color GetColor()
   {
      return _color;
   }
   
   public void SetColor(Color color)
   {
      if (_color != color)
      {
         _color = color;
         Invalidate();
      }
   }
   
   /// <summary>
   /// Sets the alpha channel of the shown color.
   /// </summary>
   public byte Alpha
   {
      get { return _color.A; }
      set { SetColor(Color.FromArgb(value, _color)); }
   }
   
   public void SetBorderColor(Color color)
   {
      _borderColor = color;
      Invalidate();
   }
   
   public byte BorderWidth
   {
      get { return _borderWidth; }
      set
      {
         _borderWidth = value;
         Invalidate();
      }
   }
   
   public eBorder Borders
   {
      get { return _borders; }
      set
      {
         _borders = value;
         Invalidate();
      }
   }
   
   #endregion
   
   #region EVENTS
   
   public void AddStateHandler(ItemStateHandler handler)
   {
      _stateChanged += handler;
   }
   
   public void AddClickHandler(Action<ColorSwatch> handler)
   {
      _clicked += handler;
   }
   
   #endregion
   
   #region METHODS
   
   private void SetHot(bool hot)
   {
      if (_hot == hot)
         return;
      
      _hot = hot;
      Invalidate();
      
      if (_stateChanged != null)
         _stateChanged(this, hot);
   }
   
   protected override void OnMouseEnter(EventArgs e)
   {
      base.OnMouseEnter(e);
      SetHot(true);
   }
   
   protected override void OnMouseLeave(EventArgs e)
   {
      base.OnMouseLeave(e);
      SetHot(false);
   }
   
   protected override void OnVisibleChanged(EventArgs e)
   {
      base.OnVisibleChanged(e);
      if (!Visible)
         SetHot(false);
   }
   
   protected override void OnMouseClick(MouseEventArgs e)
   {
      base.OnMouseClick(e);
      
      if (e.Button == MouseButtons.Left && _clicked != null)
         _clicked(this);
   }
   
   protected override void OnPaint(PaintEventArgs e)
   {
      Graphics g = e.Graphics;
      Rectangle rect = ClientRectangle;
      
      if (_color.A < 255)
      {
         // checker board under a transparent color
         using (HatchBrush checker = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.LightGray, Color.White))
            g.FillRectangle(checker, rect);
      }
      
      if (!_color.IsEmpty)
      {
         using (SolidBrush brush = new SolidBrush(_color))
            g.FillRectangle(brush, rect);
      }
      else if (!string.IsNullOrEmpty(Text))
      {
         TextRenderer.DrawText(g, Text, Font, rect, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
      }
      
      if (_borderWidth > 0)
      {
         using (Pen pen = new Pen(_borderColor, _borderWidth))
            GraphicsHelper.DrawBorders(g, pen, rect, _borders);
      }
      
      if (_hot)
      {
         Rectangle hotRect = new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
         g.DrawRectangle(Pens.DarkOrange, hotRect);
         hotRect.Inflate(-1, -1);
         g.DrawRectangle(Pens.LightYellow, hotRect);
      }
      
      base.OnPaint(e);
   }
   
   #endregion
}
