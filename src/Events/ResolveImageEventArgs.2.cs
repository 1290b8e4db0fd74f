using System;
using System.Drawing;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Represents the arguments of an image resolve request
    /// </summary>
    public class ResolveImageEventArgs : EventArgs
    {
        /// <summary>
        /// The resolved image
        /// </summary>
        public Bitmap Image;
    }
}
