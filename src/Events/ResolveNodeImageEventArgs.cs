namespace QuataVik.FlexibleTreeView.Events
{
  using System.Windows.Forms;

  using QuataVik.FlexibleTreeView.Nodes;


  /// <summary>
  /// Contains information for the <see cref="Treeview.ResolveNodeImage"/> event.
  /// </summary>
  public class ResolveNodeImageEventArgs : ResolveImageEventArgs
  {
    private string imageName;
    private Node node;


    /// <summary>
    /// Name and node are fixed at construction; only the inherited Image can be changed by
    /// handlers.
    /// </summary>
    internal ResolveNodeImageEventArgs(string imageName, Node node)
    {
      this.setImageName(imageName);
      this.setNode(node);
    }


    /// <summary>
    /// Gets the image name.
    /// </summary>
    public string ImageName
    {
      get { return this.imageName; }
    }

    /// <summary>
    /// Private setter, so ImageName is read-only outside this class.
    /// </summary>
    private void setImageName(string imageName)
    {
      this.imageName = imageName;
    }


    /// <summary>
    /// Gets the node for the image needs to be resolved.
    /// </summary>
    public Node Node
    {
      get { return this.node; }
    }

    private void setNode(Node node)
    {
      this.node = node;
    }
  }
}
