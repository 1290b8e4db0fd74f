/*
 * Declares a contract for rendering a control from one argument object.
 */
namespace QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base
{
	public interface IControlRenderer
	{
		void Render(ControlRendererArgs renderArgs);
	}
}
