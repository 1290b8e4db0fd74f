using QuataVik.FlexibleTreeView.Rendering;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Nodes.Arguments;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    public enum eNodeControlFeature { WrapContent = 0x1, SupportHtml = 2, ExcludeFromSelection = 4 }
}
