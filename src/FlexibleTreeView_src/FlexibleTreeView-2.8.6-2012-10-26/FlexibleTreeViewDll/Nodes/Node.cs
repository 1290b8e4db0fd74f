using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Nodes.Arguments;

namespace QuataVik.FlexibleTreeView.Nodes
{
    internal enum eNodeSelectionStatus { NotStarted, Starting, Started }
}
