/*
 * Base for renderers that are tree column headers built with a null second base argument;
 * subclasses override OnRender, which does nothing here.
 */
using QuataVik.FlexibleTreeView.Drawing;

internal abstract class BaseRenderer : TreeColumnHeader
{
	protected BaseRenderer(QuataVik.FlexibleTreeView.FlexibleTreeView treeview)
		: base(treeview, null)
	{
	}

	virtual internal void OnRender(DrawContext context)
	{
	}
}
