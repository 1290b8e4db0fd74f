using QuataVik.FlexibleTreeView.Drawing;

internal abstract class BaseRenderer : TreeColumnHeader
{
	virtual internal void OnRender(DrawContext context)
	{
	}
}
