/*
 * Callback types that fetch a theme gradient or a theme color by identifier.
 */
using System.Drawing;

using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.Drawing
{
	public delegate ColorGradient GetColorGradientHandler(eColorGradient gradientId);

	public delegate Color GetColorHandler(eColor colorId);
}
