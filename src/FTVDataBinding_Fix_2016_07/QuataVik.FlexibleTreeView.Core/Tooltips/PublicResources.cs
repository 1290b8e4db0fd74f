using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Column;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.Tooltips
{
    public enum eTooltipPosition
    {
        Standard,
        UnderObject
    }
    /// <summary>
    /// These match the kinds of pData that ITooltipProvider.Show receives: a node, a
    /// BindableControl, or a ColumnTracking for a column.
    /// </summary>
    public enum eTooltipArea
    {
        Node,
        NodeControl,
        Column
    }
    /// <summary>
    /// Chooses where tooltip text comes from: the node alone, or the node control before the node.
    /// </summary>
    public enum eTooltipSourceOrder
    {
        Node,
        NodeControlThenNode
    }
    /// <summary>
    /// Represents base interface to implement when creating new tooltip providers to attach to FlexibleTreeView.
    /// </summary>
    public interface ITooltipProvider
    {
        /// <summary>
        /// Tooltip provider display delage in MS.
        /// </summary>
        int BeforePopupDelay { get; set; }
        /// <summary>
        /// Tooltip visibility time in MS.
        /// </summary>
        int VisibilityTime { get; set; }
        /// <summary>
        /// Attaches provider to FlexibleTreeView.
        /// </summary>
        /// <param name="pOwnerControl">FlexibleTreeView to attach tooltip provider.</param>
        void AttachTo(System.Windows.Forms.Control pOwnerControl);
        /// <summary>
        /// Displays tooltip for given FlexibleTreeView at specified point.
        /// </summary>
        /// <param name="pTreeview">FlexibleTreeView to show tooltip for.</param>
        /// <param name="pPt">Cursor position to display tooltip at.</param>
        /// <param name="pTooltipText">Text to be shown within tooltip.</param>
        /// <param name="pData">Associated data (ColumnTracking for a column tooltip, node for a node tooltip
        /// or BindableControl for a nodecontrol tooltip.</param>
        void Show(FlexibleTreeView pTreeview, Point pPt, string pTooltipText, object pData);
        /// <summary>
        /// Hides tooltip for given FlexibleTreeView.
        /// </summary>
        void Hide();
    }
}
