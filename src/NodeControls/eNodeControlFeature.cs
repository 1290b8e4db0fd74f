/*
 * Power-of-two values naming optional behaviours a node control may have.
 */
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    public enum eNodeControlFeature { WrapContent = 0x1, SupportHtml = 2, ExcludeFromSelection = 4 }
}
