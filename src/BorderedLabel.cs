using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Enums;

/// <summary>
/// A label that draws borders on chosen sides and can render its text anti-aliased.
/// </summary>
[System.ComponentModel.DesignTimeVisible(false)]
internal sealed class BorderedLabel : Label
{
   #region VARIABLES
   
   private eBorder _borders = eBorder.None;
   private Color _borderColor = SystemColors.ControlDark;
   private bool _transparency;
   
   #endregion
   
   #region CONSTRUCTORS
   
   public BorderedLabel()
   {
      TextAlign = ContentAlignment.MiddleLeft;
      SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
   }
   
   #endregion
   
   #region PROPERTIES
   
   public eBorder Borders
   {
      get { return _borders; }
      set
      {
         _borders = value;
         // Each setter repaints, even when the value is unchanged.
         Invalidate();
      }
   }
   
   public Color BorderColor
   {
      get { return _borderColor; }
      set
      {
         _borderColor = value;
         Invalidate();
      }
   }
   
   /// <summary>
   /// Gets or sets whether the text is drawn anti-aliased.
   /// </summary>
   public bool Transparency
   {
      get { return _transparency; }
      set
      {
         _transparency = value;
         Invalidate();
      }
   }
   
   /// <summary>
   /// Gets or sets whether the label sizes itself to its text.
   /// </summary>
   public bool FitToText
   {
      get { return AutoSize; }
      // Forwards to AutoSize; no separate state is kept.
      set { AutoSize = value; }
   }
   
   #endregion
   
   #region METHODS
   
   protected override void OnPaint(PaintEventArgs e)
   {
      // Set before base.OnPaint so the text drawn there sees the hint.
      if (_transparency)
         e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
      
      base.OnPaint(e);
      
      // Borders are drawn after the base paint so they lie over the background and text.
      if (_borders == eBorder.None)
         return;
      
      using (Pen pen = new Pen(_borderColor))
         GraphicsHelper.DrawBorders(e.Graphics, pen, ClientRectangle, _borders);
   }
   
   #endregion
}
