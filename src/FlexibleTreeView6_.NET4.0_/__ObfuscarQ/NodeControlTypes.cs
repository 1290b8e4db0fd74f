/*
 * Holds two fixed lists of control types, built once by the static constructor before either field
 * is first read. Callers read the arrays directly: the fields are readonly, so the arrays cannot
 * be swapped, but their elements can still be overwritten by any code that holds them.
 */
using System;

internal static class NodeControlTypes
{
	public static readonly Type[] StandardControls;

	public static readonly Type[] ColumnControls;

	static NodeControlTypes()
	{
		// The element order here is the order callers see. There are 22 entries, from
		// NodePlusMinus through NodeMarker.
		Type[] standardControls = new Type[]{typeof(QuataVik.FlexibleTreeView.NodeControls.NodePlusMinus), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeCheckBox), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeColorPicker), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeComboBox), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeComboBoxEnum), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeComboBoxString), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeControlContainer), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeExpandableControlContainer), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeExpandablePanel), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeExpandableTextBox), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeImage), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeLink), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeNumeric), typeof(QuataVik.FlexibleTreeView.NodeControls.NodePaintBox), typeof(QuataVik.FlexibleTreeView.NodeControls.NodePopupContainer), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeTextBox), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeSeparator), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeProgressBar), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeDateTime), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeColumnBackground), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeButton), typeof(QuataVik.FlexibleTreeView.NodeControls.NodeMarker)};
		StandardControls = standardControls;
		// A one-element array holding only DropDownColumnControl.
		Type[] columnControls = new Type[]{typeof(QuataVik.FlexibleTreeView.Columns.Controls.DropDownColumnControl)};
		ColumnControls = columnControls;
	}
}
