/*
 * Receives one HTML text tag together with the draw context it applies to.
 */
using QuataVik.FlexibleTreeView.Drawing;

namespace QuataVik.FlexibleTreeView.Text.Html
{
	public interface IHtmlTagInspector
	{
		void ProcessHtmlTag(HtmlTextTag tag, DrawContext context);
	}
}
