using System;
using System.Diagnostics;

#pragma warning disable 1591

/// <summary>
/// Sets a handler on a tree view and restores the previous one when disposed.
/// </summary>
internal readonly struct TreeViewUpdateScope : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly QuataVik.FlexibleTreeView.FlexibleTreeView treeView;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly NodeRef previousHandler;

    /// <summary>
    /// Saves the current drag-drop handler before replacing it. Dispose restores it, so nested
    /// scopes must be disposed in reverse order.
    /// </summary>
    public TreeViewUpdateScope(QuataVik.FlexibleTreeView.FlexibleTreeView treeView, NodeRef handler)
    {
        this.treeView = treeView;
        previousHandler = treeView.GetDragDropHandler();
        treeView.SetDragDropHandler(handler);
    }

    public void Dispose()
    {
        treeView.SetDragDropHandler(previousHandler);
    }
}
