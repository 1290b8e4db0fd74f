using QuataVik.FlexibleTreeView.Column;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Represents the arguments of the ResolveNodeImage event
    /// </summary>
    public class ResolveNodeImageEventArgs : ResolveImageEventArgs
    {
        /// <summary>
        /// Both fields are assigned only through the private setters, so outside code can read them
        /// but not change them.
        /// </summary>
        private string imageName;
        private Node node;

        /// <summary>
        /// The name of the image
        /// </summary>
        public string ImageName
        {
            get { return this.imageName; }
        }

        private void SetImageName(string value)
        {
            this.imageName = value;
        }

        /// <summary>
        /// The node the image is requested for
        /// </summary>
        public Node Node
        {
            get { return this.node; }
        }

        private void SetNode(Node value)
        {
            this.node = value;
        }
    }
}
