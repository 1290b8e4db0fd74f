using System.Windows.Forms;

using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Text.Html;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Columns.Controls;

namespace QuataVik.FlexibleTreeView.Components.Tooltips
{
    /// <summary>
    /// Two tooltip placements: the standard position, or under the object.
    /// </summary>
    public enum eTooltipPosition
    {
        Standard,
        UnderObject
    }
}
