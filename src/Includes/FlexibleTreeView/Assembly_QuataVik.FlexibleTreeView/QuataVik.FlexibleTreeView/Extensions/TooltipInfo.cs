/*
 * Holds the text and optional images for a tooltip's header, body and footer as public fields. The
 * three-argument constructor leaves all three images null, and TooltipProvider.Show reads only
 * BodyText.
 */
using System.Drawing;


namespace QuataVik.FlexibleTreeView.Tooltips
{
	public class TooltipInfo
	{
		public string HeaderText;

		public string BodyText;

		public string FooterText;

		public Image HeaderImage;

		public Image BodyImage;

		public Image FooterImage;


		public TooltipInfo(string pHeaderText, string pBodyText, string pFooterText)
		{
			this.HeaderText = pHeaderText;
			this.BodyText = pBodyText;
			this.FooterText = pFooterText;
		}


		public TooltipInfo(string pHeaderText, string pBodyText, string pFooterText, Image pHeaderImage, Image pBodyImage, Image pFooterImage)
		{
			this.HeaderText = pHeaderText;
			this.BodyText = pBodyText;
			this.FooterText = pFooterText;
			this.HeaderImage = pHeaderImage;
			this.BodyImage = pBodyImage;
			this.FooterImage = pFooterImage;
		}
	}
}
