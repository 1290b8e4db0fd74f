using System;
using System.Diagnostics;
using System.Drawing;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Nodes;

#pragma warning disable 1591

/// <summary>
/// A colored node that also carries an icon.
/// </summary>
internal sealed class ImageNode : NodeWithColor
{
    /// <summary>
    /// Icon of this node.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public readonly Image Icon;

    /// <summary>
    /// Initializes a new instance of the <c>ImageNode</c> class with the specified text, color and icon.
    /// </summary>
    /// <param name="text"><c>String</c> of this node.</param>
    /// <param name="color"><c>Color</c> of this node.</param>
    /// <param name="icon"><c>Image</c> shown for this node.</param>
    public ImageNode(string text, Color color, Image icon) : base(text, color)
    {
        // The image is stored by reference, and null is accepted because nothing checks it.
        Icon = icon;
    }
}
