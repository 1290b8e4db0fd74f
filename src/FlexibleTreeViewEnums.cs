/*
 * Internal bit-flag sets for the tree view: deferred actions that can be combined and run later,
 * and options that describe a node selection request.
 */
using System;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView
{
    [Flags]
    internal enum eSuspendedAction
    {
        SelectionChanged = 1,
        Repaint = 2,
        ChangeSortOrder = 4,
        ApplySorting = 8,
        NodeAttachDetachEvent = 16,
        InteractiveCheckStateRecalc = 64,
        FocusedNodeChangedEvent = 128,
        RecalcFlatIndex = 256,
        RecalcFlatIndexAtAll = 512,
        DrawContextUpdate = 1024,
        ApplySingleExpand = 2048,
        FitColumns = 4096,
        EndUpdate = 8192,
        ClearFocusedNode = 16384
    }

    /// <summary>
    /// A selection request combines Select or Deselect with Mouse or Keyboard to record which input
    /// caused it.
    /// </summary>
    [Flags]
    internal enum eNodeSelectionOption { Select = 1, Deselect = 2, Mouse = 4, Keyboard = 8 };
}
