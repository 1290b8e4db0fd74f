/*
 * Declares column filter bit flags, a hit-test record pairing a column, its control and a
 * resize-line flag, and column visual states.
 */
namespace QuataVik.FlexibleTreeView.Column
{
    public enum eColumnFilter : int
    {
        Sortable = (1 << 0),
        Sorted = (1 << 1),
        Visible = (1 << 2),
        AutoSized = (1 << 3)
    }
 
    public struct ColumnTracking
    {
        public TreeColumn Column;
        public Controls.TreeColumnControl ColumnControl;
        public bool IsOnResizeLine;
    }

    public enum eColumnVisualState : int
    {
        Normal = 0,
        Hot,
        Pressed
    }
}
