using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using System.Drawing;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Provides information associated with the drag &amp; drop operation.
    /// </summary>
    public sealed class DragDropState
    {
        private Node mTargetNode;
        /// <summary>
        /// Inside is also the value Reset returns to; any other position makes RealTargetNode the
        /// target's parent.
        /// </summary>
        private eDropPosition mDropPosition = eDropPosition.Inside;
        private NodeControl mNodeControl;
        private DragDropEffects dgEffects;
        private bool mDragging;
        private DragContentForm mDragContent;
        internal bool mIgnoreContentCacheReset;

        /// <summary>
        /// Gets a node, which the mouse is over.
        /// </summary>
        public Node TargetNode { get { return this.mTargetNode; } }
        /// <summary>
        /// The setters are internal, so handlers only read this state while the tree updates it.
        /// </summary>
        internal void SetTargetNode(Node pTargetNode) { this.mTargetNode = pTargetNode; }

        /// <summary>
        /// Gets a node defined in the drop position and which will be the parent of the dragged nodes.
        /// </summary>
        public Node RealTargetNode { get { return TargetNode == null || Position == eDropPosition.Inside ? TargetNode : TargetNode.Parent; } }

        /// <summary>
        /// Gets the drop position on the <see cref="TargetNode"/>.
        /// </summary>
        public eDropPosition Position { get { return this.mDropPosition; } }
        internal void SetPosition(eDropPosition Value) { this.mDropPosition = Value; }

        /// <summary>
        /// Gets the Node Control, which represents the <see cref="TargetNode"/>.
        /// </summary>
        public NodeControl NodeControl { get { return this.mNodeControl; } }
        internal void SetNodeControl(NodeControl Value) { this.mNodeControl = Value; }

        /// <summary>
        /// Gets the Drag&amp;Drop effects of the DragDropState class.
        /// </summary>
        public DragDropEffects Effects
        {
            get { return this.dgEffects; }
        }
        internal void SetDragDropEffects(DragDropEffects mEffects) { this.dgEffects = mEffects; }

        /// <summary>
        /// Gets a value indicating whether the drag drop operation is in progress.
        /// </summary>
        public bool IsDragging { get { return this.mDragging; } }
        internal void SetDragging(bool pValue) { this.mDragging = pValue; }

        /// <summary>
        /// The form is created hidden on first use and then reused for the life of this state;
        /// Reset does not dispose it.
        /// </summary>
        internal DragContentForm GetContentOwner()
        {
            if (mDragContent == null)
            {
                mDragContent = new DragContentForm();
                this.mDragContent.Visible = false;
            }

            return mDragContent;
        }

        /// <summary>
        /// Gets or sets the image of the drag content shown near the mouse cursor.
        /// </summary>
        public Image ContentThumbnailImage { get { return GetContentOwner().BackgroundImage; } set { if (this.GetContentOwner().BackgroundImage != value) this.GetContentOwner().BackgroundImage = value; } }

        /// <summary>
        /// Clears target, control, position and effects only. The dragging flag, content form and
        /// mIgnoreContentCacheReset keep their values, so IsDragging must be cleared separately.
        /// </summary>
        internal void Reset()
        {
            mTargetNode = null;
            mNodeControl = null;
            mDropPosition = eDropPosition.Inside;
            dgEffects = DragDropEffects.None;
        }
    }
}
