/*
 * Pluggable tooltip contract: a provider is attached to an owner control, then shows text for a
 * tree at a point with a data object attached, and hides it again. Its show and hide delays are
 * plain ints whose unit the implementation defines.
 */
using System.Windows.Forms;
using System.Drawing;

using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.DataBinding;
using QuataVik.FlexibleTreeView.DragDrop;
using QuataVik.FlexibleTreeView.Events.Nodes;
using QuataVik.FlexibleTreeView.Events;

namespace QuataVik.FlexibleTreeView.Components.Tooltips
{
	public interface ITooltipProvider
	{
		int ShowDelay { get; set; }

		int HideDelay { get; set; }

		void AttachTo(Control ownerControl);

		void Show(FlexibleTreeView treeview, Point pt, string tooltipText, object data);

		void Hide();
	}
}
