using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// A round dial that shows and edits an angle in degrees (-180..180); 0 points right, 90 points up.
/// </summary>
[System.ComponentModel.DesignTimeVisible(false)]
internal sealed class AngleDial : Control
{
   #region VARIABLES
   
   private int _angle;
   private SimpleCallback _angleChanged;
   
   #endregion
   
   #region CONSTRUCTORS
   
   public AngleDial()
   {
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
   }
   
   #endregion
   
   #region PROPERTIES
   
   public int GetAngle()
   {
      return _angle;
   }
   
   public void SetAngle(int angle)
   {
      // Clamped first so the check below compares the stored form; 200 is kept as 180.
      angle = Math.Max(-180, Math.Min(180, angle));
      
      // When the clamped angle is unchanged there is no repaint and no callback, so a drag within
      // one degree stays quiet.
      if (_angle == angle)
         return;
      
      _angle = angle;
      Invalidate();
      
      if (_angleChanged != null)
         _angleChanged();
   }
   
   #endregion
   
   #region EVENTS
   
   public void AddAngleChanged(SimpleCallback handler)
   {
      _angleChanged += handler;
   }
   
   #endregion
   
   #region METHODS
   
   private Rectangle GetDialBounds()
   {
      // Largest square that fits, less one so the outline stays inside. A 100x60 client gives side
      // 59 at (20, 0).
      int size = Math.Min(ClientSize.Width, ClientSize.Height) - 1;
      return new Rectangle((ClientSize.Width - size) / 2, (ClientSize.Height - size) / 2, size, size);
   }
   
   private void SetAngleFromPoint(Point location)
   {
      Rectangle dial = GetDialBounds();
      double dx = location.X - (dial.X + dial.Width / 2.0);
      // Screen Y grows downward. Flipping it makes points above the centre give positive angles.
      double dy = (dial.Y + dial.Height / 2.0) - location.Y;
      
      // The centre itself has no direction, so a click there keeps the current angle.
      if (dx == 0 && dy == 0)
         return;
      
      // Atan2 yields -180..180 degrees; a point straight above the centre gives 90.
      SetAngle((int)Math.Round(Math.Atan2(dy, dx) * 180.0 / Math.PI));
   }
   
   protected override void OnMouseDown(MouseEventArgs e)
   {
      base.OnMouseDown(e);
      
      if (e.Button == MouseButtons.Left)
         SetAngleFromPoint(e.Location);
   }
   
   protected override void OnMouseMove(MouseEventArgs e)
   {
      base.OnMouseMove(e);
      
      if (e.Button == MouseButtons.Left)
         SetAngleFromPoint(e.Location);
   }
   
   protected override void OnPaint(PaintEventArgs e)
   {
      Graphics g = e.Graphics;
      g.SmoothingMode = SmoothingMode.AntiAlias;
      
      Rectangle dial = GetDialBounds();
      using (SolidBrush back = new SolidBrush(Enabled ? Color.White : SystemColors.Control))
         g.FillEllipse(back, dial);
      g.DrawEllipse(SystemPens.ControlDark, dial);
      
      PointF center = new PointF(dial.X + dial.Width / 2f, dial.Y + dial.Height / 2f);
      double radians = _angle * Math.PI / 180.0;
      // Two pixels short of the rim so the needle end stays inside the outline.
      float radius = dial.Width / 2f - 2;
      PointF end = new PointF(center.X + (float)(Math.Cos(radians) * radius), center.Y - (float)(Math.Sin(radians) * radius));
      
      using (Pen pen = new Pen(Enabled ? Color.Black : SystemColors.GrayText, 2f))
         g.DrawLine(pen, center, end);
      g.FillEllipse(Brushes.Black, center.X - 2, center.Y - 2, 4, 4);
      
      base.OnPaint(e);
   }
   
   #endregion
}
