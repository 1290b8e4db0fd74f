/*
 * Enumerates visual elements, grouped into plus/minus glyphs, column header backgrounds and marks,
 * and button, checkbox and radio button states.
 */
namespace QuataVik.FlexibleTreeView.Themes
{
    /// <summary>
    /// No values are assigned, so each member's number follows declaration order.
    /// </summary>
    public enum eVisualElement
    {
        #region Plus/Minus

        PlusMinusExpanded,
        PlusMinusCollapsed,

        #endregion

        #region Columns

        ColumnBackgroundNormal,
        ColumnBackgroundPressed,
        ColumnBackgroundHot,

        ColumnSortDown,
        ColumnSortUp,
        ColumnDragPositionMark,
        ColumnDragPositionMarkDenied,
        ColumnControlDropDownArrow,

        #endregion

        #region Button

        ButtonNormal,
        ButtonHot,
        ButtonPressed,
        ButtonDisabled,

        #endregion

        #region Checkbox

        CheckboxChecked,
        CheckboxCheckedHot,
        CheckboxUnchecked,
        CheckboxUncheckedHot,
        /// <summary>
        /// Unknown is a third checkbox state with its own hot variant.
        /// </summary>
        CheckboxUnknown,
        CheckboxUnknownHot,

        #endregion

        #region Radio button

        /// <summary>
        /// Radio buttons have no unknown state.
        /// </summary>
        RadioButtonChecked,
        RadioButtonCheckedHot,
        RadioButtonUnchecked,
        RadioButtonUncheckedHot,

        #endregion
    }
}
