using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

namespace QuataVik.FlexibleTreeView.Themes.ResourceCollections
{
    /// <summary>
    /// Represents a collection of images for the record state representation section.
    /// </summary>
    public sealed class StateImagesCollection
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StateImagesCollection"/> class.
        /// </summary>
        public StateImagesCollection()
        {
        }

        #endregion

        #region Declaration

        /// <summary>
        /// The state images.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Bitmap[] mtfStateImages = new Bitmap[2];

        #endregion

        #region Methods

        /// <summary>
        /// Gets whether the collection has no resources.
        /// </summary>
        /// <returns>
        /// Whether the collection has no resources.
        /// </returns>
        internal bool IsEmpty()
        {
            // Returns false at the first image found. The result is true only when both slots are
            // null.
            foreach (var curImage in mtfStateImages)
            {
                if (curImage != null)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the image for an expanded node with children.
        /// </summary>
        /// <value>
        /// The image for an expanded node with children.
        /// </value>
        [Description("Gets or sets the image for an expanded node with children.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap GroupExpanded
        {
            // The slots are fixed: collapsed uses index 0 and expanded uses index 1. The array has
            // exactly two slots, so adding another image means enlarging it.
            get => mtfStateImages[1];
            set => mtfStateImages[1] = value;
        }

        /// <summary>
        /// Gets or sets the image for a collapsed node with children.
        /// </summary>
        /// <value>
        /// The image for a collapsed node with children.
        /// </value>
        [Description("Gets or sets the image for a collapsed node with children.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap GroupCollapsed
        {
            get => mtfStateImages[0];
            set => mtfStateImages[0] = value;
        }

        #endregion
    }
}
