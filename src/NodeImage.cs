using System.ComponentModel;
using System.Drawing;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Represents a node control that displays static or variable content in the shape of an image.
    /// </summary>
    public class NodeImage : BindableControl
    {
        #region Fields (1)
        //
        // Fields
        //

        private bool mUseStateImages;

        #endregion //Fields

        #region Constructors (1)
        //
        // Constructors
        //

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeImage"/> class.
        /// </summary>
        public NodeImage()
        {
            // ShouldSerializeDataFieldName compares against this same identifier, so the two must
            // stay identical.
            DataFieldName = StringTable.GetString(-1943154973);
            // Image cells are left out of selection.
            SetFeatureState(eNodeControlFeature.ExcludeFromSelection, true);
        }
        #endregion //Constructors

        #region Properties (1)
        //
        // Properties
        //

        /// <summary>
        /// Gets or sets a value indicating whether the node control retrieves images 
        /// from the <see cref="FlexibleTreeView.StateImages"/> collection or from node instance.
        /// </summary>
        /// <value><c>true</c> if [use state images]; otherwise, <c>false</c>.</value>
        [DefaultValue(false), 
            Category("Appearance"), 
            Description("Gets or sets a value indicating whether the node control retrieves images from the FlexibleTreeView.StateImages collection or from node instance.")]
        public bool UseStateImages
        {
            get { return mUseStateImages; }
            set
            {
                if (mUseStateImages != value)
                {
                    mUseStateImages = value;
                    OnControlChanged(eNodeControlChangeType.UseStateImages);
                }
            }
        }
        #endregion //Properties

        #region Methods (5)
        //
        // Methods
        //

        /// <summary>
        /// Determines whether the data field name should be serialized.
        /// </summary>
        protected override bool ShouldSerializeDataFieldName()
        {
            // The field name is serialized only when it differs from the default set in the
            // constructor.
            return DataFieldName != StringTable.GetString(-1943154973);
        }

        /// <summary>
        /// Gets a value indicating whether the content of this instance should be placed inside a cache.
        /// </summary>
        /// <value><c>true</c> if static content; otherwise, <c>false</c>.</value>
        protected internal override bool StaticContent { get { return true; } }

        /// <summary>
        /// Measures a size of node image.
        /// </summary>
        /// <param name="pNode">The node.</param>
        /// <param name="pContext">The node draw context.</param>
        /// <returns>The image size.</returns>
        protected override Size MeasureSize(Node pNode, DrawContext pContext)
        {
            Image ltImage = GetImage(pNode);

            // A node without an image takes no space.
            if (ltImage == null)
            {
                return Size.Empty;
            }

            return ltImage.Size;
        }

        /// <summary>
        /// Draws an image in node`s bounds.
        /// </summary>
        /// <param name="pNode">The node.</param>
        /// <param name="pContext">The node draw context.</param>
        protected internal override void Draw(Node pNode, DrawContext pContext)
        {
            Image ltImage = GetImage(pNode);

            GraphicsHelper.DrawImage(ltImage, pContext, ref pContext.ObjectContentFullBounds);
        }

        /// <summary>
        /// Gets the image from the node or <see cref="FlexibleTreeView.StateImages"/> object if the <see cref="NodeImage.UseStateImages"/> property set to <c>True</c>.
        /// </summary>
        /// <param name="pNode">The node to get the image from.</param>
        /// <returns>The image.</returns>
        /// <remarks>If a node has children, a group image is returned</remarks>
        protected virtual Image GetImage(Node pNode)
        {
            if (UseStateImages)
            {
                // In state-image mode, a node with children always shows the group image for its
                // expanded state and ignores its bound value. Leaf nodes still use their bound
                // value.
                if (!pNode.HasChildren)
                {
                    // The bound value must be an Image or null. Any other type throws
                    // InvalidCastException.
                    return (Image)GetValue(pNode);
                }
                else
                {
                    if (pNode.Expanded)
                    {
                        return TreeView.StateImages.GroupExpanded;
                    }
                    else
                    {
                        return TreeView.StateImages.GroupCollapsed;
                    }
                }
            }
            else
            {
                return (Image)GetValue(pNode);
            }
        }

        /// <summary>
        /// Compares the specified node images if their indexes are not the same.
        /// </summary>
        /// <param name="pNode1">The first node.</param>
        /// <param name="pNode2">The second node.</param>
        protected internal override eCompareResult CompareNodes(Node pNode1, Node pNode2)
        {
            // The same node compares equal without looking up its image.
            if (object.ReferenceEquals(pNode1, pNode2))
                return eCompareResult.Equal;

            Image ltImage1 = GetImage(pNode1);
            Image ltImage2 = GetImage(pNode2);

            // Only the presence of an image is compared, never its content. Any two non-null
            // images are Equal, and a node with an image sorts Higher than one without.
            if (ltImage1 == ltImage2 || ltImage1 != null && ltImage2 != null)
                return eCompareResult.Equal;

            if (ltImage1 != null)
                return eCompareResult.Higher;

            return eCompareResult.Lower;
        }
        #endregion //Methods
    }
}
