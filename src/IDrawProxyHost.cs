/*
 * Lets a host register and unregister a draw context as a drawing proxy.
 */
using QuataVik.FlexibleTreeView.Drawing;

internal interface IDrawProxyHost
{
	void RegisterDrawProxy(DrawContext context);

	void UnregisterDrawProxy(DrawContext context);
}
