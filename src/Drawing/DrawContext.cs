using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.Drawing
{
	/// <summary>
	/// Contains events that leads data drawing.
	/// </summary>
	public sealed partial class DrawContext : IDisposable
	{
		private object owner;

		private object parameters;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private FlexibleTreeView treeview;

		/// <summary>
		/// Graphics interface for this drawing context.
		/// </summary>
		public Graphics Graphics;

		/// <summary>
		/// Node to be drawn.
		/// </summary>
		public QuataVik.FlexibleTreeView.Nodes.Node Node;

		/// <summary>
		/// Indicates whether this context is enabled.
		/// </summary>
		public bool IsEnabled;

		/// <summary>
		/// Indicates whether this node is focused.
		/// </summary>
		public bool IsFocused;

		internal bool useDefaultColors;

		/// <summary>
		/// Bounds of where to be drawn.
		/// </summary>
		public Rectangle Bounds;

		/// <summary>
		/// Full bounds of visible text part.
		/// </summary>
		public Rectangle ObjectContentFullBounds;

		private readonly Stack<Rectangle> boundsHistory = new Stack<Rectangle>();

		private Rectangle currentClip;

		private readonly Stack<Rectangle> clipHistory = new Stack<Rectangle>();

		/// <summary>
		/// Selection state of node. It can be combination of <see cref="M:QuataVik.FlexibleTreeView.Drawing.DrawContext.IsSelected" /> flag and one of <see cref="T:QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState" />.
		/// </summary>
		public QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState SelectionState;

		internal Size contentSize;

		/// <summary>
		/// Gets color on <see cref="T:QuataVik.FlexibleTreeView.Enums.eStyleColor" /> base.
		/// </summary>
		public GetColorHandler GetColor;

		/// <summary>
		/// Gets colors on <see cref="T:QuataVik.FlexibleTreeView.Enums.eStyleColor" /> base.
		/// </summary>
		public GetColorGradientHandler GetColorGradient;

		internal DrawFlags drawState;

		private Point mousePosition;

		internal readonly QuataVik.FlexibleTreeView.Text.TextStyle textStyle;

		/// <summary>
		/// Gets owner of this drawing context.
		/// </summary>
		/// <value>Owner of drawing context.</value>
		public object Owner {
			get {
				return owner;
			}
			set {
				owner = value;
			}
		}

		/// <summary>
		/// Gets content used for drawing.
		/// </summary>
		/// <value>Content.</value>
		public object Parameters {
			get {
				return parameters;
			}
			set {
				parameters = value;
			}
		}

		/// <summary>
		/// Gets the current treeview.
		/// </summary>
		public FlexibleTreeView Treeview {
			get {
				return treeview;
			}
		}

		private void SetTreeview(FlexibleTreeView value)
		{
			treeview = value;
		}

		/// <summary>
		/// Indicates whether displayed instance is selected.
		/// </summary>
		public bool IsSelected {
			get {
				// A node that is only focused also counts as selected here.
				if ((SelectionState & QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.IsSelected) != 0)
				{
					return true;
				}
				return (SelectionState & QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.IsFocused) != 0;
			}
		}

		/// <summary>
		/// Gets default font of data.
		/// </summary>
		/// <value>A font.</value>
		/// <remarks>
		/// This method returns <see cref="P:QuataVik.FlexibleTreeView.Drawing.DrawContext.Treeview" />.<see cref="P:System.Windows.Forms.Control.Font" />.
		/// </remarks>
		public Font DefaultFont {
			get {
				return Treeview.Font;
			}
		}

		/// <summary>
		/// Gets actual clip rectangle.
		/// </summary>
		/// <returns>Actual clip rectangle.</returns>
		internal Rectangle GetCurrentClip()
		{
			return currentClip;
		}

		internal Point GetMousePosition()
		{
			// Only X is shifted. For example, a client X of 40 with a ScrollXShift of 100 gives
			// 140, while Y stays in client coordinates.
			Point point = Treeview.PointToClient(Control.MousePosition);
			point.X += Treeview.ScrollXShift;
			return point;
		}

		/// <summary>
		/// Indicates whether cursor is within <see cref="F:QuataVik.FlexibleTreeView.Drawing.DrawContext.Bounds" />.
		/// </summary>
		public bool IsMouseWithinBounds {
			get {
				// This tests the position cached by PrepareForNode, not the live cursor, so it
				// holds the value from the last node prepared.
				if (Bounds.Contains(mousePosition))
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// This context is built without a Graphics or a tree. IsObjectVisible sets the tree under
		/// a lock, because the instance is shared between callers.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private static readonly DrawContext sharedContext = new DrawContext();

		/// <summary>
		/// A context without a <see cref="Graphics" /> of its own: its users set one (or need none).
		/// </summary>
		internal DrawContext()
		{
		}

		/// <summary>
		/// The 1x1 bitmap only supplies a Graphics when there is no real drawing target.
		/// </summary>
		internal DrawContext(FlexibleTreeView tv) : this(tv, new Bitmap(1, 1))
		{
		}

		internal DrawContext(FlexibleTreeView tv, Image image)
		{
			Graphics = Graphics.FromImage(image);
			IsEnabled = false;
			treeview = tv;
			Bounds = Rectangle.Empty;
			SelectionState = QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.None;
			contentSize = Size.Empty;
			// With a null tree the colour delegates and textStyle stay null. DefaultFont and
			// GetMousePosition then throw.
			if (tv != null)
			{
				GetColor = tv.GetColor;
				GetColorGradient = tv.GetColorGradient;
				textStyle = tv.TextStyle;
			}
		}

		/// <summary>
		/// Releases the used system resources.
		/// </summary>
		/// <remarks>Calls <see cref="M:System.Drawing.Graphics.Dispose" />.</remarks>
		public void Dispose()
		{
			// Graphics is null for contexts made with the parameterless constructor.
			if (Graphics != null)
			{
				Graphics.Dispose();
			}
		}

		/// <summary>
		/// Prepares instance to be used.
		/// </summary>
		public void Reset()
		{
			// The clip and bounds histories are emptied together, and this needs a non-null
			// Graphics.
			clipHistory.Clear();
			Graphics.ResetClip();
			boundsHistory.Clear();
		}

		/// <summary>
		/// Stores current bounds.
		/// </summary>
		public void SaveCurrentBounds()
		{
			boundsHistory.Push(Bounds);
		}

		/// <summary>
		/// Stores current bounds and sets new instance.
		/// </summary>
		/// <param name="rect">New bounds</param>
		public void SaveAndSetBounds(Rectangle rect)
		{
			boundsHistory.Push(Bounds);
			Bounds = rect;
		}

		/// <summary>
		/// rect is only read, never written.
		/// </summary>
		internal void SaveAndSetBounds2(ref Rectangle rect)
		{
			boundsHistory.Push(Bounds);
			Bounds = rect;
		}

		/// <summary>
		/// Restores recently stored bounds.
		/// </summary>
		public void RestoreBounds()
		{
			// Every RestoreBounds needs an earlier push. An empty history throws
			// InvalidOperationException.
			if (boundsHistory.Count == 0)
			{
				throw new InvalidOperationException();
			}
			Bounds = boundsHistory.Pop();
		}

		/// <summary>
		/// Sets new clip area in this context.
		/// </summary>
		/// <param name="clipArea">New clip area.</param>
		/// <param name="saveOldToHistory">true stores prevous clip state.</param>
		public void SetClip(Rectangle clipArea, bool saveOldToHistory)
		{
			if (saveOldToHistory)
			{
				// With saveOldToHistory false nothing is pushed, so a later RestoreClip pops
				// whatever was saved before.
				clipHistory.Push(currentClip);
			}
			currentClip = clipArea;
			Graphics.SetClip(currentClip);
		}

		internal void SetClip2(ref Rectangle value, bool saveOldToHistory)
		{
			if (saveOldToHistory)
			{
				clipHistory.Push(currentClip);
			}
			currentClip = value;
			Graphics.SetClip(currentClip);
		}

		/// <summary>
		/// Modifies current clip area.
		/// </summary>
		/// <param name="clipArea">Clip area that would be intersected with current clip area</param>
		/// <param name="saveOldToHistory">true stores prevous clip state.</param>
		public void AddClip(ref Rectangle clipArea, bool saveOldToHistory)
		{
			if (saveOldToHistory)
			{
				clipHistory.Push(currentClip);
			}
			// The current clip is narrowed, never widened. For example, (0,0,100,50) intersected
			// with (80,10,40,60) gives (80,10,20,40). With no overlap the clip becomes
			// Rectangle.Empty.
			currentClip.Intersect(clipArea);
			Graphics.SetClip(currentClip);
		}

		/// <summary>
		/// Stores current clip area.
		/// </summary>
		public void SaveCurrentClip()
		{
			clipHistory.Push(currentClip);
		}

		/// <summary>
		/// Sets clip from bounds.
		/// </summary>
		/// <param name="saveOldToHistory">True to store prevous clip state.</param>
		public void SetClipFromBounds(bool saveOldToHistory = false)
		{
			if (saveOldToHistory)
			{
				clipHistory.Push(currentClip);
			}
			// The clip takes Bounds as it is now. Later changes to Bounds do not move it.
			currentClip = Bounds;
			Graphics.SetClip(currentClip);
		}

		/// <summary>
		/// Restores recently stored clip.
		/// </summary>
		public void RestoreClip()
		{
			if (clipHistory.Count == 0)
			{
				throw new InvalidOperationException();
			}
			currentClip = clipHistory.Pop();
			Graphics.SetClip(currentClip);
		}

		internal void PrepareForNode(QuataVik.FlexibleTreeView.Nodes.Node node, int visibleNodeIndex)
		{
			// SelectionState and drawState are reset first so that UpdateNodeSelectionState starts
			// from None and only adds flags to this context. The mouse position is then cached for
			// IsMouseWithinBounds.
			SelectionState = QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.None;
			drawState = default(DrawFlags);
			Treeview.UpdateNodeSelectionState(node, visibleNodeIndex, this);
			mousePosition = GetMousePosition();
		}

		/// <summary>
		/// Indicates whether corresponding column of corresponding node is visible.
		/// </summary>
		/// <param name="treeview">Parent treeview.</param>
		/// <param name="node">Tested node.</param>
		/// <param name="visibility">Visible node part.</param>
		/// <returns>True - if visible; otherwise false.</returns>
		public static Boolean? IsObjectVisible(FlexibleTreeView treeview, QuataVik.FlexibleTreeView.Nodes.Node node, QuataVik.FlexibleTreeView.Enums.eObjectVisibility visibility)
		{
			ArgumentChecks.RequireNotNull(treeview, "treeview");
			ArgumentChecks.RequireNotNull(node, "node");
			lock (sharedContext)
			{
				sharedContext.SetTreeview(treeview);
				return sharedContext.IsNodeVisible(node, visibility, performNodeMeasure: true);
			}
		}

		internal Boolean? IsNodeVisible(QuataVik.FlexibleTreeView.Nodes.Node node, QuataVik.FlexibleTreeView.Enums.eObjectVisibility visibility, bool performNodeMeasure)
		{
			// Never and Always are answered without touching the node or the tree.
			if (visibility == QuataVik.FlexibleTreeView.Enums.eObjectVisibility.Never)
			{
				return (Boolean)false;
			}
			if (visibility == QuataVik.FlexibleTreeView.Enums.eObjectVisibility.Always)
			{
				return (Boolean)true;
			}
			if (performNodeMeasure)
			{
				// When no measurement is asked for, the SelectionState left by the last
				// PrepareForNode call is tested as it stands.
				PrepareForNode(node, -1);
			}
			// GeneralNode counts only when the node has no selection state at all. Any hot,
			// focused or selected state makes it ignored.
			if (SelectionState == QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.None)
			{
				if ((visibility & QuataVik.FlexibleTreeView.Enums.eObjectVisibility.GeneralNode) != 0)
				{
					return (Boolean)true;
				}
			}
			else
			{
				// Focus wins over selection: a focused node matches FocusedNode but never
				// SelectedNode, even when its IsSelected flag is also set.
				bool flag = (SelectionState & QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.IsFocused) != 0;
				if ((visibility & QuataVik.FlexibleTreeView.Enums.eObjectVisibility.FocusedNode) != 0 & flag)
				{
					return (Boolean)true;
				}
				if ((visibility & QuataVik.FlexibleTreeView.Enums.eObjectVisibility.SelectedNode) != 0 && (SelectionState & QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.IsSelected) != 0 && !flag)
				{
					return (Boolean)true;
				}
				if ((visibility & QuataVik.FlexibleTreeView.Enums.eObjectVisibility.HotNode) != 0 && (SelectionState & QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.IsHot) != 0)
				{
					return (Boolean)true;
				}
				if ((visibility & QuataVik.FlexibleTreeView.Enums.eObjectVisibility.SoftSelectedNode) != 0 && (SelectionState & QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.IsSoftSelect) != 0)
				{
					return (Boolean)true;
				}
			}
			// Null means no requested flag matched this node's state, which is not the same as an
			// explicit false from Never.
			return null;
		}

		/// <summary>
		/// Gets current state of text.
		/// </summary>
		/// <returns>Current state of text.</returns>
		public QuataVik.FlexibleTreeView.Enums.eTextColor GetTextColorId()
		{
			// Only these exact states are listed. Any other value, including combinations, falls
			// through to the general rules below. Hot and soft-select ignore useDefaultColors; the
			// focused and selected cases fall through when it is set.
			switch (SelectionState)
			{
			case QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.Focused:
				if (!useDefaultColors)
				{
					if (!IsEnabled)
					{
						return QuataVik.FlexibleTreeView.Enums.eTextColor.TextDisabledFocused;
					}
					return QuataVik.FlexibleTreeView.Enums.eTextColor.TextEnabledFocused;
				}
				break;
			case QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.FocusedInactive:
				if (!useDefaultColors)
				{
					if (!IsEnabled)
					{
						return QuataVik.FlexibleTreeView.Enums.eTextColor.TextDisabledFocused;
					}
					return QuataVik.FlexibleTreeView.Enums.eTextColor.TextEnabledFocusedInactive;
				}
				break;
			case QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.Hot:
			case QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.SoftSelect:
				if (!IsEnabled)
				{
					return QuataVik.FlexibleTreeView.Enums.eTextColor.TextDisabledHot;
				}
				return QuataVik.FlexibleTreeView.Enums.eTextColor.TextEnabledHot;
			case QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.Selected:
				if (!useDefaultColors)
				{
					if (!IsEnabled)
					{
						return QuataVik.FlexibleTreeView.Enums.eTextColor.TextDisabledSelected;
					}
					return QuataVik.FlexibleTreeView.Enums.eTextColor.TextEnabledSelected;
				}
				break;
			case QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.SelectedInactive:
				if (!useDefaultColors)
				{
					if (!IsEnabled)
					{
						return QuataVik.FlexibleTreeView.Enums.eTextColor.TextDisabledSelected;
					}
					return QuataVik.FlexibleTreeView.Enums.eTextColor.TextEnabledSelectedInactive;
				}
				break;
			case QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.HotInactive:
			case QuataVik.FlexibleTreeView.Nodes.eNodeSelectionState.SoftSelectInactive:
				if (!IsEnabled)
				{
					return QuataVik.FlexibleTreeView.Enums.eTextColor.TextDisabledHot;
				}
				return QuataVik.FlexibleTreeView.Enums.eTextColor.TextEnabledHotInactive;
			}
			if (!IsEnabled)
			{
				return QuataVik.FlexibleTreeView.Enums.eTextColor.TextDisabled;
			}
			// This reads the IsFocused field, not the focus flag in SelectionState.
			if (!IsFocused)
			{
				return QuataVik.FlexibleTreeView.Enums.eTextColor.TextEnabledInactive;
			}
			return QuataVik.FlexibleTreeView.Enums.eTextColor.TextEnabled;
		}
	}
}
