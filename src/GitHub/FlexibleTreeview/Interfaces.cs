/*
 * Declares shared contracts: two delegates that resolve a theme gradient or color from its ID, and
 * a scroll bar abstraction exposing its Control, position, size, range, step sizes, capture and
 * scrolling state plus a ValueChanged event. It also declares an interface for objects that expose
 * a FlexibleTreeView, and a callback that receives an HtmlTextTag together with the current
 * DrawContext.
 */
using System;

namespace QuataVik.FlexibleTreeView
{
    public delegate QuataVik.FlexibleTreeView.Themes.ColorGradient GetColorGradientHandler(QuataVik.FlexibleTreeView.Themes.eColorGradient pGradientId);//... returns the color gradient for the specified gradient ID
    public delegate System.Drawing.Color GetColorHandler(QuataVik.FlexibleTreeView.Themes.eColor pColor);//... returns the color for the specified color ID

    public interface IScrollBarControl
    {
        System.Windows.Forms.Control Control { get; }
        bool Visible { get; set; }
        bool Capture { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        int Top { get; set; }
        int Left { get; set; }
        int Value { get; set; }
        int Minimum { get; set; }
        int Maximum { get; set; }
        int SmallChange { get; set; }
        int LargeChange { get; set; }
        bool IsScrolling { get; }
        event EventHandler ValueChanged;

    }
    public interface ITreeviewDependant
    {
        FlexibleTreeView Treeview { get; }
        
    }

    public interface IHtmlTagInspector
    {
        void ProcessHtmlTag(HtmlTextTag pTag, DrawContext pContext);
    }
  
}
