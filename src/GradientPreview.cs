/*
 * Control that fills its client area with a ColorGradient and frames it with a one-pixel border.
 * The Gradient setter keeps one subscription to the current gradient's GradientChanged, so changes
 * to that gradient object repaint the control.
 */
using System.Drawing;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Themes;

/// <summary>
/// Shows a color gradient.
/// </summary>
[System.ComponentModel.DesignTimeVisible(false)]
internal sealed class GradientPreview : Control
{
   #region VARIABLES
   
   private ColorGradient _gradient;
   
   #endregion
   
   #region CONSTRUCTORS
   
   public GradientPreview()
   {
      // Double-buffered user painting with redraw on resize, so the gradient is stretched again
      // when the size changes.
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
      Gradient = new ColorGradient();
   }
   
   #endregion
   
   #region PROPERTIES
   
   /// <summary>
   /// Gets or sets the shown gradient.
   /// </summary>
   public ColorGradient Gradient
   {
      get { return _gradient; }
      set
      {
         if (_gradient != null)
            _gradient.GradientChanged -= Gradient_Changed;
         
         // A null value becomes an empty gradient, so OnPaint never reads a null field.
         _gradient = value ?? new ColorGradient();
         _gradient.GradientChanged += Gradient_Changed;
         Invalidate();
      }
   }
   
   #endregion
   
   #region METHODS
   
   private void Gradient_Changed(ColorGradient gradient)
   {
      Invalidate();
   }
   
   protected override void OnPaint(PaintEventArgs e)
   {
      Rectangle rect = ClientRectangle;
      
      e.Graphics.Clear(BackColor);
      if (!_gradient.IsEmpty)
         GraphicsHelper.DrawRectangleGradient(e.Graphics, rect, _gradient);
      
      // One pixel less in each direction because DrawRectangle covers one extra pixel: a 100x20
      // client gets a border from 0,0 to 99,19.
      e.Graphics.DrawRectangle(SystemPens.ControlDark, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
      
      base.OnPaint(e);
   }
   
   #endregion
}
