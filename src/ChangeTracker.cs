using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using System;
using System.Windows.Forms;

/// <summary>
///   Base of the mouse and keyboard behaviours of the tree (the control holds the active one in <c>changes</c>
///   and swaps it with <c>SetNodeEditor</c>: the previous one is disposed, the new one begins its capture).
/// </summary>
internal abstract class ChangeTracker : IDisposable
{
	/// <summary>
	/// Set once in the constructor and never changed.
	/// </summary>
	private readonly QuataVik.FlexibleTreeView.FlexibleTreeView treeViewHost;

	protected ChangeTracker(QuataVik.FlexibleTreeView.FlexibleTreeView treeview)
	{
		treeViewHost = treeview;
	}

	public QuataVik.FlexibleTreeView.FlexibleTreeView TreeViewHost
	{
		get
		{
			return treeViewHost;
		}
	}

	/// <summary>Whether the behaviour shows tooltips while it handles the mouse moves.</summary>
	public virtual bool AcceptsMouseInput
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Tooltip permission follows AcceptsMouseInput, so overriding that property changes both.
	/// </summary>
	internal bool AllowsTooltip()
	{
		return AcceptsMouseInput;
	}

	/// <summary>Whether a drag of this behaviour is under way (the control then keeps it active).</summary>
	public virtual bool DragActive()
	{
		return false;
	}

	/// <summary>Called when the behaviour becomes the active one.</summary>
	internal virtual void BeginCapture()
	{
	}

	internal abstract void HandleKeyDown(KeyEventArgs args);

	internal abstract void HandleKeyUp(KeyEventArgs args);

	/// <summary>
	/// Mouse-down and mouse-up are abstract, so every behaviour must handle clicks. Moves, focus
	/// loss and tracking default to doing nothing.
	/// </summary>
	internal abstract void HandleMouseDown(MouseActionArgs args, DrawContext context);

	internal abstract void HandleMouseUp(MouseActionArgs args, DrawContext context);

	/// <summary>Returns true when the behaviour handled the move.</summary>
	internal virtual bool HandleMouseMove(MouseEventArgs args, DrawContext context)
	{
		// A behaviour that does not override this never reports a move as handled.
		return false;
	}

	internal virtual void HandleFocusLost(bool hasCapture)
	{
	}

	/// <summary>Forgets the hot item tracked under the mouse (the mouse left the control).</summary>
	internal virtual void ClearTracking()
	{
	}

	/// <summary>Called when the behaviour stops being the active one.</summary>
	public virtual void Dispose()
	{
	}
}
