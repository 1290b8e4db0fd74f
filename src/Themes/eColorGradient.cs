/*
 * Identifiers for the background gradients a theme supplies: node backgrounds for the hot,
 * selected, focused and soft-selected states with inactive and disabled variants, odd and even row
 * backgrounds, and the treeview, column header, column row and summary backgrounds. None is 0. The
 * other members are fixed numbers, and these are the values a GetColorGradientHandler receives.
 */
namespace QuataVik.FlexibleTreeView.Themes
{
    public enum eColorGradient
    {
        None = 0,
        HotNodeBkgnd = 0x120013,
		HotNodeBkgndInactive = 0x180019,
		HotDisabledNodeBkgnd = 0x150016,
		SelectedNodeBkgnd = 0x1B001C,
		SelectedNodeBkgndInactive = 0x210022,
		SelectedDisabledNodeBkgnd = 0x1E001F,
		FocusedNodeBkgnd = 0x260027,
		FocusedNodeBkgndInactive = 0x2C002D,
		FocusedDisabledNodeBkgnd = 0x29002A,
		SoftSelectedNodeBkgnd = 0x2F0030,
		SoftSelectedNodeBkgndInactive = 0x350036,
		SoftSelectedDisabledNodeBkgnd = 0x320033,
		OddRowBkgnd = 0x370038,
		EvenRowBkgnd = 0x39003A,
        NodeBkgnd = 0x0C000D,
		NodeBkgndInactive = 0x0E000F,
		NodeBkgndDisabled = 0x100011,
		NodeBkgndDisabledInactive = 0x120013,
        TreeviewBackground = 0x560057,
        ColumnHeaderBkgndEnabled = 0x5B005C,
        ColumnHeaderBkgndEnabledHot = 0x5F0060,
        ColumnHeaderBkgndEnabledPressed = 0x630064,
        ColumnRowsBkgnd = 0x650066,
        SummariesBkgnd = 0x6F0070,
        SummaryItemBkgnd = 0x6C006D
    }
}
