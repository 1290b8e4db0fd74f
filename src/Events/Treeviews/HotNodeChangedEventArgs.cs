namespace QuataVik.FlexibleTreeView.Events.Treeviews
{
  using System;

  using QuataVik.FlexibleTreeView.Nodes;


  /// <summary>
  /// Contains information for the <see cref="Treeview.NodeMouseHotTrack"/> event.
  /// </summary>
  public class HotNodeChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Both nodes are stored as passed, with no null check; nothing here requires them to differ.
    /// </summary>
    private readonly Node oldHotNode;
    private readonly Node newHotNode;


    /// <summary>
    /// Internal, so only the library can create these args.
    /// </summary>
    internal HotNodeChangedEventArgs(Node oldHotNode, Node newHotNode)
      : base()
    {
      this.oldHotNode = oldHotNode;
      this.newHotNode = newHotNode;
    }


    /// <summary>
    /// Gets the former hot node.
    /// </summary>
    public Node OldHotNode
    {
      get { return this.oldHotNode; }
    }


    /// <summary>
    /// Gets the new current hot node.
    /// </summary>
    public Node NewHotNode
    {
      get { return this.newHotNode; }
    }
  }
}
