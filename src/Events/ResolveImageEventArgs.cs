namespace QuataVik.FlexibleTreeView.Events
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;


  /// <summary>
  /// Contains information for the <see cref="Treeview.ResolveImage"/> event.
  /// </summary>
  public class ResolveImageEventArgs : EventArgs
  {
    /// <summary>
    /// Stays null until a handler assigns a bitmap; no constructor sets it.
    /// </summary>
    private Bitmap image;


    /// <summary>
    /// Gets or sets the resolved image.
    /// </summary>
    public Bitmap Image
    {
      get { return this.image; }
      set { this.image = value; }
    }
  }
}
