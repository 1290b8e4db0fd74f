/*
 * Declares the control render kinds and a renderer contract that draws from a single arguments
 * object.
 */
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.Themes
{
    public enum eControlRender
    {
        ProgressBar,
        Button
    }
}
namespace QuataVik.FlexibleTreeView.Themes.ControlRenderers
{
    public interface IControlRenderer
    {
        void Render(ControlRendererArgs pArgs);
    }
}
