/*
 * An exception whose message names the given eVisualElement value as the visual element whose
 * image is not defined.
 */
using System;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.Exceptions
{
    public class ImageNotDefinedException : Exception
    {
        public ImageNotDefinedException(eVisualElement element)
            : base(string.Format("The image of the visual element '{0}' is not defined.", element))
        {
        }
    }
}
