/*
 * Three stages of a node selection, starting at NotStarted as the default.
 */
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.Nodes
{
    internal enum eNodeSelectionStatus { NotStarted, Starting, Started }
}
