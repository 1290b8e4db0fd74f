namespace QuataVik.FlexibleTreeView.Events.Treeviews
{
  using System.ComponentModel;

  using QuataVik.FlexibleTreeView.Nodes;

  
  /// <summary>
  /// Contains information for the <see cref="Treeview.SelectionChanging"/> event.
  /// </summary>
  public class SelectionChangingEventArgs : CancelEventArgs
  {
    private readonly Node node;
    private readonly NodeRef selectionFlags;


    internal SelectionChangingEventArgs(Node node, NodeRef selectionFlags)
    {
      this.node = node;
      this.selectionFlags = selectionFlags;

      // Explicitly starts uncancelled; a handler sets Cancel to true to veto the change.
      this.Cancel = false;
    }


    /// <summary>
    /// Gets the node is selecting or unselecting.
    /// </summary>
    public Node Node
    {
      get { return this.node; }
    }

    /// <summary>
    /// Gets whether the current node is selecting (True) or unselecting (False).
    /// </summary>
    public bool IsNodeSelecting
    {
      // One flags value carries the selecting direction and the input source, each tested as its
      // own bit.
      get { return (this.selectionFlags & NodeRef.IsNodeSelecting) != 0; }
    }
    /// <summary>
    /// Gets whether a user change the selection using a mouse. If False, it indicates a selction chaining was occurred by keyboard action or programmatically.
    /// </summary>
    public bool ByMouse
    {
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
        // Same rule as SelectionChangedEventArgs: programmatic only when neither the keyboard nor
        // the mouse bit is set.
        return this.ByKeyboard ? false : !this.ByMouse;
      }
    }
  }
}
