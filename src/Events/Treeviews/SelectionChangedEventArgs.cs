namespace QuataVik.FlexibleTreeView.Events.Treeviews
{
  using System;

  
  /// <summary>
  /// Contains information for the <see cref="Treeview.SelectionChanged"/> event.
  /// </summary>
  public class SelectionChangedEventArgs : EventArgs
  {
    private readonly NodeRef selectionFlags;

    internal SelectionChangedEventArgs(NodeRef selectionFlags)
    {
      this.selectionFlags = selectionFlags;
    }


    /// <summary>
    /// Gets whether a user changed the selection using a mouse. If False, it indicates a selection changing was occurred by keyboard action or programmatically.
    /// </summary>
    public bool ByMouse
    {
      // Flags are tested by bitwise AND, so ByMouse and ByKeyboard can both be true if both bits
      // are set.
      get { return (this.selectionFlags & NodeRef.ByMouse) != 0; }
    }


    /// <summary>
    /// Gets whether a user changed the selection using a keyboard. If False, it indicates a selection changing was occurred by mouse action or programmatically.
    /// </summary>
    public bool ByKeyboard
    {
      get { return (this.selectionFlags & NodeRef.ByKeyboard) != 0; }
    }


    /// <summary>
    /// Gets whether the selection was changed programmatically.
    /// </summary>
    public bool Programmatically
    {
      get 
      {
        // True only when neither bit is set; if ByKeyboard is true, the result is false regardless
        // of ByMouse.
        return this.ByKeyboard ? false : !this.ByMouse;
      }
    }
  }
}
