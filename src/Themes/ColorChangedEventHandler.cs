/*
 * Callback type taking the color collection and the int identifying the changed color.
 */
namespace QuataVik.FlexibleTreeView.Themes
{
	public delegate void ColorChangedEventHandler(ColorCollection collection, int changedColor);
}
