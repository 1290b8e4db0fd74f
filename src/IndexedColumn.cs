using System.Diagnostics;
using System.Drawing.Imaging;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Nodes;

#pragma warning disable 1591

/// <summary>
/// Column change arguments that also carry a level and a position.
/// </summary>
internal sealed class IndexedColumn : ColumnChangeArgs
{
    /// <summary>
    /// Passes null as the base's third argument. Level and position are stored as given, without
    /// range checks.
    /// </summary>
    internal IndexedColumn(TreeColumn column, ColumnAction action, bool retrieveDescription, int level, int position) : base(column, action, null, retrieveDescription)
    {
        this.Level = level;
        this.Position = position;
    }

    /// <summary>
    /// Level of the column.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public readonly int Level;

    /// <summary>
    /// Position of the column.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public readonly int Position;
}
