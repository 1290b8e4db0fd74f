namespace QuataVik.FlexibleTreeView.Events.Treeviews
{
  using System.Collections.Generic;
  using System.Windows.Forms;

  using QuataVik.FlexibleTreeView.Nodes;


  /// <summary>
  /// Contains information for the <see cref="Treeview.DragStarting"/> event.
  /// </summary>
  public class DragStartingEventArgsEx : ItemDragEventArgs
  {
    private bool cancel;
    private DragDropEffects allowedEffects;


    internal DragStartingEventArgsEx(MouseButtons button, object item, DragDropEffects allowedEffects)
      : base(button, item)
    {
      // Starts uncancelled; a handler must set Cancel to true to stop the drag from starting.
      this.Cancel = false;
      this.AllowedEffects = allowedEffects;
    }


    /// <summary>
    /// Gets or sets whether the initialization of drag and drop isn't executed. If True - the drag-and-drop operation is canceled.
    /// </summary>
    public bool Cancel
    {
      get { return this.cancel; }
      set { this.cancel = value; }
    }


    /// <summary>
    /// Gets or sets the drag and drop operations that are allowed in the drag event for a treeview dragging.
    /// </summary>
    public DragDropEffects AllowedEffects
    {
      get { return this.allowedEffects; }
      set { this.allowedEffects = value; }
    }


    /// <summary>
    /// Gets the list of nodes is dragging.
    /// </summary>
    public List<Node> Nodes
    {
      get
      {
        // Direct cast: throws InvalidCastException if Item is anything other than a List of Node,
        // and returns null if Item is null.
        return (List<Node>)this.Item;
      }
    }
  }
}
