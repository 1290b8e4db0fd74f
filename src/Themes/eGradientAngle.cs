/*
 * Gradient directions as angles in degrees; RightToLeft's 0xB4 is 180.
 */
namespace QuataVik.FlexibleTreeView.Themes
{
	public enum eGradientAngle
	{
		LeftToRight = 0,
		TopToBottom = 90,
		RightToLeft = 0xB4,
		BottomToTop = -90
	}
}
