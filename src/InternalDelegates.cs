/*
 * Internal callback types for node, node control, column and flag changes. Several share one
 * signature under different names: SimpleCallback and ActionCallback take and return nothing, and
 * NodeFlagChanging and NodeFlagChanged take the same arguments. Delegate types with the same
 * signature still cannot be assigned to each other, so a method group has to be converted to the
 * exact type each field or event declares.
 */
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;

internal delegate void ArgsHandler<T1, T2>(T1 arg1, T2 arg2);

internal delegate void ValueCallback(PeriodicNotifier notifier);

internal delegate void ItemCallback(NodeChangeEventArgs2 args);

internal delegate void NodeControlChanged(NodeControl control, eNodeControlChangeType changeType, object value);

internal delegate void NodeControlChangeAction(eNodeControlChangeType changeType);

internal delegate void NodeChangeHandler(eNodeChangeType changeType, bool flag);

internal delegate void ItemStateHandler(ColorSwatch swatch, bool state);

internal delegate void NodeFlagChanging(BitFlags flags, ulong flag, bool value);

internal delegate void NodeValueHandler(BitFlags flags, ulong oldValue, ulong newValue);

internal delegate void ActionCallback();

internal delegate ulong NodeValueFunc(BitFlags flags, ulong value);

internal delegate void NodeFlagChanged(BitFlags flags, ulong flag, bool value);

internal delegate bool NodeFlagPredicate(BitFlags flags, ulong flag);

internal delegate void SimpleCallback();

/// <summary>
/// The order and the handled flag are passed by ref, so a handler can replace the sort order and
/// mark the sort as done.
/// </summary>
internal delegate void ColumnSortHandler(TreeColumn column, ref SortOrder order, ref bool handled);

internal delegate void ColumnCellHandler(TreeColumn column, ColumnAction action, object value, bool flag);
