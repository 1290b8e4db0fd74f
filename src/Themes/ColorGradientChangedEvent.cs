/*
 * Callback type taking the color gradient that changed.
 */
namespace QuataVik.FlexibleTreeView.Themes
{
	public delegate void ColorGradientChangedEvent(ColorGradient pGradient);
}
