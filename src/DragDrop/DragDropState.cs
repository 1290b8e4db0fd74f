using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using System.Drawing;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.DragDrop
{
    /// <summary>
    /// Provides informations about the drag and drop operation. 
    /// </summary>
    public sealed class DragDropState
    {
        /// <summary>
        /// Gets the node where the nodes are being dragged. 
        /// </summary>
        public Node TargetNode
        {
            get;
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
            private set;
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        }
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
        /// <summary>
        /// Only code in this assembly can change the state; consumers only read it through the
        /// public getters.
        /// </summary>
        internal void SetTargetNode(Node value)
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        {
            TargetNode = value;
        }
        /// <summary>
        /// Returns the node under the mouse cursor, taking account the drop position. 
        /// </summary>
        /// <remarks>
        /// Returns node's <see cref="Node.Parent"/> object if the drop position is <see cref="eDropPosition.Before"/> or <see cref="eDropPosition.After"/>.
        /// </remarks>
        public Node RealTargetNode
        {
            get
            {
                // With Before or After, the dropped nodes are placed beside TargetNode, so the
                // parent receives them. With no target or Inside, TargetNode itself is returned,
                // which may be null.
                return
                    TargetNode == null || Position == eDropPosition.Inside ?
                    TargetNode :
                    TargetNode.Parent;
            }
        }
        /// <summary>
        /// Gets the drop position within the target node.
        /// </summary>
        public eDropPosition Position
        {
            get;
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
            private set;
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        }
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
        internal void SetDropPosition(eDropPosition value)
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        {
            Position = value;
        }
        /// <summary>
        /// Gets the node control under the mouse cursor. 
        /// </summary>
        public NodeControl NodeControl
        {
            get;
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
            private set;
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        }
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
        internal void SetNodeControl(NodeControl value)
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        {
            NodeControl = value;
        }

        /// <summary>
        /// Gets the drag and drop effects. 
        /// </summary>
        public DragDropEffects Effects
        {
            get;
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
            private set;
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        }
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
        internal void SetDragEffects(DragDropEffects value)
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        {
            Effects = value;
        }
        /// <summary>
        /// Gets a value indicating whether a tree drag and drop operation is currently in progress. 
        /// </summary>
        public bool IsDragging
        {
            get;
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
            private set;
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        }
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
        internal void SetIsDragging(bool value)
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        {
            IsDragging = value;
        }
        #region Content-Thumbnail management
        /// <summary>
        /// Creates the thumbnail form on first use and reuses that one instance on later calls.
        /// </summary>
        internal DragContentForm GetContentForm()
        {
            if (DragDropContentThumbnail == null)
            {
                DragContentForm x = new DragContentForm();
                DragDropContentThumbnail = x;
                // Kept hidden so that creating the form, even by just reading
                // ContentThumbnailImage, never shows it on screen.
                x.Visible = false;
            }
            return DragDropContentThumbnail;
        }
        /// <summary>
        /// Gets or sets the image thumbnail shown during drag and drop operation. 
        /// </summary>
        public Image ContentThumbnailImage
        {
            get
            {
                // Reading the image creates the hidden form if it does not exist yet.
                return GetContentForm().BackgroundImage;
            }
            set
            {
                // Assigns only on change, which avoids the BackgroundImageChanged event and
                // repaint that a redundant BackgroundImage assignment would cause.
                if (GetContentForm().BackgroundImage != value)
                    GetContentForm().BackgroundImage = value;
            }
        }
        #endregion
        DragContentForm DragDropContentThumbnail;
        /// <summary>
        /// Clears the per-target details only. IsDragging, isLocked and the thumbnail form keep
        /// their values. Position returns to Inside, so RealTargetNode yields the null TargetNode.
        /// </summary>
        internal void ResetState()
        {
            SetTargetNode(null);
            SetNodeControl(null);
            SetDropPosition(eDropPosition.Inside);
            SetDragEffects(DragDropEffects.None);
        }
        internal bool isLocked;
    }
}
