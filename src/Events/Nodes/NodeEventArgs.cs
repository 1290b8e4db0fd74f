namespace QuataVik.FlexibleTreeView.Events.Nodes
{
  using System;

  using QuataVik.FlexibleTreeView.Nodes;


  /// <summary>
  /// Contains information for the node events.
  /// </summary>
  public class NodeEventArgs : EventArgs
  {
    private Node node;


    internal NodeEventArgs()
    {
    }


    internal NodeEventArgs(Node node)
    {
      this.node = node;
    }


    /// <summary>
    /// Gets the node.
    /// </summary>
    public Node Node
    {
      get { return this.node; }
    }
    internal void PrivateSetNode(Node node)
    {
      this.node = node;
    }
  }
}
