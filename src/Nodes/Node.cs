namespace QuataVik.FlexibleTreeView.Nodes {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using System.Windows.Forms.VisualStyles;

	using QuataVik.FlexibleTreeView.Properties;
	using QuataVik.FlexibleTreeView.Themes;
	using QuataVik.FlexibleTreeView.Enums;
	using QuataVik.FlexibleTreeView.Controls.ControlContainer;
	using QuataVik.FlexibleTreeView.Drawing;
	using QuataVik.FlexibleTreeView.Exceptions;

	/// <summary>
	///   Represents a node of the tree.
	/// </summary>
	[Serializable, DebuggerDisplay("{Text}")]
	public partial class Node: ICloneable, IComparable<Node> {
		#region Fields

		/// <summary>
		/// Bit masks into the properties field; each is a distinct power of two so several can be
		/// combined in one ulong.
		/// </summary>
		private const ulong Bit_Enabled = 1ul;
		private const ulong Bit_LoadOnDemand = 2ul;
		private const ulong Bit_Expanded = 4ul;
		private const ulong Bit_AllowExpand = 8ul;
		private const ulong Bit_AllowCollapse = 16ul;
		private const ulong Bit_Selectable = 32ul;
		private const ulong Bit_Hoverable = 64ul;
		private const ulong Bit_ThreeCheckState = 128ul;
		private const ulong Bit_Filtered = 256ul;
		/// <summary>
		/// Flags every new node starts with; Expanded, LoadOnDemand, ThreeCheckState and Filtered
		/// start cleared unless NodeInitFlags adds them.
		/// </summary>
		private const ulong Bit_Default = Bit_Enabled | Bit_AllowExpand | Bit_AllowCollapse | Bit_Selectable | Bit_Hoverable;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private object tag = null;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string text = string.Empty;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private Node realParent = null;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private RootNode root = null;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly bool isRootNode;
		/// <summary>
		/// Row offset of this node inside its parent's expanded block, -1 until assigned. Row adds
		/// (rowIndex + 1) of every ancestor below the tree root.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int rowIndex = -1;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private NodeCollection childNodes = null;

		/// <summary>
		/// Child order that UndoSort restores; null means no snapshot exists. NodeCollection adds
		/// and removes entries as children come and go, except while reordering.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private List<Node> unsortedChildNodesCopy = null;

		/// <summary>
		/// Null defers to VisibilityFilter and then to the treeview; see IsNodeVisible.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool? visible = null;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private Func<Node, bool> visibilityFilter = null;

		/// <summary>
		/// Holds the Bit_* flags. Bit_Filtered is only set while SwitchVisibility is moving the
		/// node between its parent's visible and hidden lists.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private BitFlags properties;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private NodeStyle readonlyStyle = null;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private eCheckState checkState = eCheckState.Unchecked;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private eCheckType checkType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private eInteractiveCheckMode interactiveCheckMode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private ContainerCollection controlContainers = null;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int summaryLevelsCount = 0;
		/// <summary>
		/// -1 means auto size for height, and no limit for minHeight and maxHeight.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int height = -1;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int minHeight = -1;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int maxHeight = -1;

		/// <summary>
		/// One instance shared by every sort of every node. It is re-initialized before each
		/// handler call, so a handler may read it only during that call.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static readonly NodeCompareEventArgs compareArgs = new NodeCompareEventArgs();

		#endregion

		#region Constructors

		/// <summary>
		/// The flags are OR-ed into Bit_Default, so NodeInitFlags must use the same bit positions
		/// as the Bit_* constants.
		/// </summary>
		internal Node(NodeInitFlags flags) { Node_New(string.Empty, null, flags); }

		public Node() { Node_New(string.Empty, null, NodeInitFlags.None); }

		/// <summary>
		/// New instance of <see cref="Node"/>.
		/// </summary>
		/// <param name="text">The node text.</param>
		public Node(string text) { Node_New(text, null, NodeInitFlags.None); }

		/// <summary>
		///   New instance of <see cref="Node"/>.
		/// </summary>
		/// <param name="text">The node text.</param>
		/// <param name="tag">
		///   Some data bound to the node.
		/// </param>
		public Node(string text, object tag) { Node_New(text, tag, NodeInitFlags.None); }
		#endregion

		#region Initialization

		/// <summary>
		///   Binds some data to the node.
		/// </summary>
		[Browsable(false)]
		public object Tag {
			get { return tag; }
			set { tag = value; }
		}

		/// <summary>
		/// Gets or sets the node text.
		/// </summary>
		public string Text {
			get { return text; }
			set {
				// The setter stores null as an empty string and raises a Content update only when
				// the stored text differs.
				if(text != value) {
					text = value ?? string.Empty;
					Node_EvOnUpdate(eNodeChangeType.Content, false);
				}
			}
		}
		#endregion

		#region Parents

		public Node RealParent { get { return realParent; } }
		private void Node_RealParent(Node parent) { realParent = parent; }

		/// <summary>
		///   Gets or sets the direct parent <see cref="Node"/>, if it is not the tree root.
		/// </summary>
		public Node Parent {
			get {
				// The invisible tree root is hidden here: a top-level node has the RootNode as
				// RealParent but reports a null Parent.
				if(RealParent == null || RealParent.IsTreeRoot) return null;
				return RealParent;
			}
			set { SetParentInternal(value, false); }
		}

		/// <summary>
		///   Gets the top level parent node.
		/// </summary>
		public Node TopLevelParent {
			// Returns null for a top-level node itself, not the node.
			get {
				if(Parent == null) return null;

				var node = Parent;

				while(node.Parent != null) node = node.Parent;

				return node;
			}
		}

		/// <summary>
		///   Gets the <see cref="Treeview"/> which holds current node.
		/// </summary>
		public virtual FlexibleTreeView Treeview {
			get {
				if(Root == null) return null;
				return Root.Treeview;
			}
		}

		/// <summary>
		///   Gets the value indicating whether node
		///   is a part of the tree and its <see cref="Root"/> <see cref="RootNode"/> is set.
		/// </summary>
		public bool IsAttached { get { return Root != null; } }

		/// <summary>
		///   Gets <see cref="RootNode"/> where this <see cref="Node"/> belongs to.
		///   Returns null, if node is not attached to tree.
		/// </summary>
		protected internal RootNode Root { get { return root; } }
		private void Node_Root(RootNode rootNode) { root = rootNode; }

		/// <summary>
		///   Gets the value indicating whether current <see cref="Node"/> instance is the main <see cref="RootNode"/>.
		/// </summary>
		protected internal bool IsTreeRoot { get { return isRootNode; } init { isRootNode = value; } }
		#endregion

		#region Structure Info
		/// <summary>
		///   Gets or sets the index of current <see cref="Node"/> in <see cref="RealParent"/>.<see cref="Nodes"/>.
		///   Gets -1, if the node has no parent.
		/// </summary>
		public int Index {
			get {
				if(RealParent == null) return -1;
				// Uses the collection's index cache, so repeated reads avoid a linear search.
				return RealParent.Nodes.IndexOfCached(this);
			}
			set {
				if(RealParent == null) return;
				// The value is an insertion position counted before this node is removed: Index
				// and Index + 1 leave it in place. MoveItem clamps it to 0..Count.
				RealParent.Nodes.MoveItem(this, value, true);
			}
		}

		/// <summary>
		///   Gets the row index of current <see cref="Node"/> in whole <see cref="Treeview"/>.
		///   Gets -1, when one of its parents is collapsed.
		/// </summary>
		public int Row {
			get {
				// Example: parent at offset 3 under a top-level node at offset 0, and this node at
				// offset 1: 1 + (3 + 1) + (0 + 1) = 6.
				var row = this.rowIndex;
				var n = RealParent;

				// Any collapsed ancestor hides the row, so there is no row number.
				if(!IsFullyExpanded) return -1;

				while(n != null && !n.IsTreeRoot) {
					row += (n.rowIndex + 1);
					n = n.RealParent;
				}

				return row;
			}
		}

		/// <summary>
		///   Gets the zero based level of <see cref="Node"/>.
		/// </summary>
		public int Level {
			get {
				// Top-level nodes are level 0, because Parent stops before the tree root.
				int lvl = 0;
				var node = Parent;

				while(node != null) {
					lvl++;
					node = node.Parent;
				}

				return lvl;
			}
		}

		/// <summary>
		///   Gets the <see cref="Node"/> which directly follows this node on the same level or null if it is the last node.
		/// </summary>
		public Node NextSiblingNode {
			get {
				// Index is -1 for a node without a parent, so the bounds checks also cover
				// detached nodes.
				int index = Index;
				if(index >= 0) {
					if(index < RealParent.Nodes.Count - 1) return RealParent.Nodes[index + 1];
				}
				return null;
			}
		}

		/// <summary>
		///   Gets the node which directly precedes this node on the same level or null if it is the first node.
		/// </summary>
		public Node PreviousSiblingNode {
			get {
				int index = Index;
				if(index > 0) return RealParent.Nodes[index - 1];
				return null;
			}
		}
		#endregion

		#region Expanded Info

		/// <summary>
		/// Gets a <see cref="Node"/> which directly follows current node no matter what level it is.
		/// If one of current parent nodes is collapsed - null will be returned.
		/// </summary>
		public Node NextExpandedNode {
			get {
				var treeview = Treeview;
				if(IsFullyExpanded && treeview != null) return treeview.GetNodeByRow(Row + 1);
				return null;
			}
		}

		/// <summary>
		/// Gets a <see cref="Node"/> which directly precedes current node no matter what level it is.
		/// If one of current parent nodes is collapsed - null will be returned.
		/// </summary>
		public Node PreviousExpandedNode {
			get {
				var treeview = Treeview;
				if(IsFullyExpanded && treeview != null) {
					int row = Row;
					if(row > 0) return treeview.GetNodeByRow(row - 1);
				}
				return null;
			}
		}
		
		/// <summary>
		/// Gets the next selected node relative to current node.
		/// </summary>
		public Node NextSelectedNode {
			get {
				// Throws InvalidOperationException unless this node is selected.
				Node_EnsureSelected();

				return Treeview.GetNodeByPrimaryRow(Row);
			}
		}

		/// <summary>
		/// Gets the previous selected node relative to current node.
		/// </summary>
		public Node PreviousSelectedNode {
			get {
				Node_EnsureSelected();

				return Treeview.GetNodeBySecondaryRow(Row);
			}
		}
		#endregion

		#region Node Info
		/// <summary>
		///   Gets the <see cref="Node" /> complete path.
		/// </summary>
		public NodePath Path {
			get {
				return new NodePath(this);
			}
		}

		/// <summary>
		///   Gets a value indicating whether this node row is currently shown in the treeview.
		/// </summary>
		public bool IsRowVisible {
			get {
				var local_row = Row;
				// A collapsed ancestor gives -1, which counts as not shown.
				if(local_row != -1) {
					var tree = Treeview;
					return local_row >= tree.DisplayRevision && local_row <= tree.GetVisibleRowCount();
				}
				return false;
			}
		}
		#endregion

		#region Child Node Info
		/// <summary>
		///   Gets a <see cref="NodeCollection"/> containing the child nodes.
		/// </summary>
		public NodeCollection Nodes {
			// Created on first access. HasChildren and ChildrenCount read the field, so a check
			// alone does not allocate a collection.
			get { return childNodes ?? (childNodes = new NodeCollection(this)); }
		}

		/// <summary>
		///   Gets all child <see cref="Nodes"/> including all their child nodes recursively.
		/// </summary>
		public IEnumerable<Node> AllNodes {
			get {
				return Node_GetAllNodes();
			}
		}

		/// <summary>
		/// Gets all child nodes that are shown under expanded nodes.
		/// </summary>
		public IEnumerable<Node> ExpandedNodes {
			get {
				return Node_GetExpandedNodes();
			}
		}

		/// <summary>
		///   Gets a value indicating whether this <see cref="Node"/> has child nodes.
		/// </summary>
		public bool HasChildren { get { return childNodes != null && !childNodes.isEmpty; } }

		/// <summary>
		///   Gets the count of child <see cref="Nodes"/>.
		/// </summary>
		public int ChildrenCount {
			get {
				if(childNodes == null) return 0;
				return Nodes.Count;
			}
		}

		/// <summary>
		///   Gets the count of all child <see cref="Nodes"/>
		///   including all their child nodes recursively.
		/// </summary>
		public int AllChildrenCount { get { return Node_GetChildrenCount(false, false); } }

		/// <summary>
		///   Gets the count of all expanded child <see cref="Nodes"/>
		///   including all their child nodes recursively.
		///   If the node itself is collapsed, zero is returned.
		/// </summary>
		public int ExpandedChildrenCount { get { return Node_GetChildrenCount(true, false); } }

		/// <summary>
		///   Gets the count of all expanded child <see cref="Nodes"/>
		///   including all their child nodes recursively, regardless of the node's own expanded state.
		/// </summary>
		public int AllExpandedChildrenCount { get { return Node_GetChildrenCount(true, true); } }
		#endregion

		#region Visible Info

		/// <summary>
		///   Gets a value indicating whether the node is not filtered out of its parent's <see cref="Nodes"/>.
		/// </summary>
		public bool IsVisible {
			get {
				// A node is visible unless it is held in its parent's hidden (Filtered) list.
				// PassesFilter returns true for hidden nodes.
				if(RealParent != null) return !RealParent.Nodes.PassesFilter(this);
				return true;
			}
		}

		/// <summary>
		/// True only in the middle of a SwitchVisibility move. InsertItem, DetachChild,
		/// RemoveFromView and Node_Root_Changed then keep the node's parent and root.
		/// </summary>
		internal bool IsFilteredOut() { return properties[Bit_Filtered]; }

		/// <summary>
		///   Gets or sets visibility of node.
		///   If Visible = null, the condition set by VisibilityFilter is intended.
		/// </summary>
		public bool? Visible {
			get { return visible; }
			set {
				if(visible != value) {
					visible = value;
					// Has an effect only when the node is attached or is the tree root.
					InvalidateVisibility(false);
				}
			}
		}

		/// <summary>
		///   Gets or sets the condition whether the node is visible (includes also his child nodes).
		///   Set the <see cref="VisibilityFilter"/> to null to restore the node and its children (with respect to <see cref="Visible"/>).
		///   This is applied only when the <see cref="Node"/> is attached.
		/// </summary>
		public Func<Node, bool> VisibilityFilter {
			get { return visibilityFilter; }
			set {
				if(visibilityFilter != value) {
					visibilityFilter = value;
					InvalidateVisibility(false);
				}
			}
		}

		/// <summary>
		///   Gets all parent nodes of an attached node, from the direct parent upwards.
		/// </summary>
		public IEnumerable<Node> AllParentNodes {
			get {
				return Node_GetAllParentNodes();
			}
		}
		#endregion

		#region Style Info
		/// <summary>
		/// Gets the custom style of the node.
		/// </summary>
		public NodeStyle Style {
			get {
				// Created on first access. The handler makes every style change raise an update on
				// this node.
				return readonlyStyle ?? (readonlyStyle = new NodeStyle(new NodeChangeHandler(Node_EvOnUpdate)));
			}
		}

		/// <summary>
		/// Gets or sets whether the node is enabled.
		/// </summary>
		public bool Enabled {
			get { return properties[Bit_Enabled]; }
			set { if(properties[Bit_Enabled] != value) { properties[Bit_Enabled] = value; Node_EvOnUpdate(eNodeChangeType.Enabled, false); } }
		}

		/// <summary>
		/// Gets or sets whether the node is expanded, with respect to <see cref="AllowExpand"/> and <see cref="AllowCollapse"/>.
		/// </summary>
		public bool Expanded {
			get { return properties[Bit_Expanded]; }
			set {
				// The tree root's expanded state is never changed through this setter.
				if(properties[Bit_Expanded] != value && !IsTreeRoot) Node_Expand(value);
			}
		}

		/// <summary>
		/// Gets or sets the condition whether the <see cref="Node"/> <see cref="Expanded"/> state will be allowed to set true.
		/// </summary>
		public bool AllowExpand {
			get { return properties[Bit_AllowExpand]; }
			set {
				if(!IsTreeRoot && properties[Bit_AllowExpand] != value) {
					properties[Bit_AllowExpand] = value;
					// Turning expansion off also tries to collapse the node. Turning AllowCollapse
					// off likewise tries to expand it.
					if(!value && Expanded) Expanded = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets the condition whether the <see cref="Node"/> <see cref="Expanded"/> state will be allowed to set false (collapse node).
		/// </summary>
		public bool AllowCollapse {
			get { return properties[Bit_AllowCollapse]; }
			set {
				if(!IsTreeRoot && properties[Bit_AllowCollapse] != value) {
					properties[Bit_AllowCollapse] = value;
					if(!value && !Expanded) Expanded = true;
				}
			}
		}

		/// <summary>
		///   Gets whether all the parent nodes are <see cref="Expanded"/>.
		/// </summary>
		public bool IsFullyExpanded {
			get {
				var node = Parent;

				// The tree root is not tested, because Parent stops before it.
				while(node != null) {
					if(!node.Expanded) return false;
					node = node.Parent;
				}

				return true;
			}
		}
		#endregion

		#region Selection Info

		/// <summary>
		/// Gets or sets whether the node can be selected at all.
		/// </summary>
		public bool Selectable {
			get { return properties[Bit_Selectable]; }
			set { if(properties[Bit_Selectable] != value) { properties[Bit_Selectable] = value; Node_EvOnUpdate(eNodeChangeType.Selectable, false); } }
		}

		/// <summary>
		/// Gets whether the node row is selected.
		/// </summary>
		public bool IsSelected { get { return IsAttached && Treeview.IsRowSelected(Row); } }

		/// <summary>
		///   Gets whether current <see cref="Node"/> instance is focused.
		/// </summary>
		public bool IsFocused { get { return IsAttached && this == Treeview.FocusedNode; } }

		/// <summary>
		///   Gets whether current <see cref="Node"/> instance is hot tracked.
		/// </summary>
		public bool IsHot {
			get {
				return IsAttached && this == Treeview.HotNode;
			}
		}

		/// <summary>
		/// Gets or sets whether the node reacts to hovering.
		/// </summary>
		public bool Hoverable {
			get { return properties[Bit_Hoverable]; }
			set { if(properties[Bit_Hoverable] != value) { properties[Bit_Hoverable] = value; Node_EvOnUpdate(eNodeChangeType.Hoverable, false); } }
		}
		#endregion

		#region Miscellaneous

		/// <summary>
		/// Gets or sets whether the child nodes are loaded on demand.
		/// </summary>
		public bool LoadOnDemand {
			get { return properties[Bit_LoadOnDemand]; }
			set {
				if(properties[Bit_LoadOnDemand] != value) {
					// With existing children only the flag changes and no update is raised.
					if(HasChildren) properties[Bit_LoadOnDemand] = value;
					else {
						// A childless node that stops loading on demand is collapsed first.
						if(!value && Expanded) Expanded = false;
						properties[Bit_LoadOnDemand] = value;
						Node_EvOnUpdate(eNodeChangeType.Content, false);
					}
				}
			}
		}

		public eCheckType CheckType {
			get { return checkType; }
			set {
				if(checkType != value) {
					checkType = value;
					// checkType is assigned first because the InteractiveCheckMode setter throws
					// for radio buttons with any mode other than Disabled.
					if(value == eCheckType.RadioButton) {
						InteractiveCheckMode = eInteractiveCheckMode.Disabled;
						if(CheckState == eCheckState.Unknown) {
							SetCheckStateInternal(eCheckState.Unchecked);
							// Returning skips the Content update. SetCheckStateInternal raises its
							// own CheckStateChanged update when the state changes on an attached
							// node.
							return;
						}
					}
					Node_EvOnUpdate(eNodeChangeType.Content, false);
				}
			}
		}

		/// <summary>
		/// Gets or sets the check state of the node.
		/// </summary>
		public eCheckState CheckState {
			get {
				return GetCheckState();
			}
			set {
				if(CheckState == value) return;
				// A radio node can only be checked through this setter. It is unchecked when a
				// checked radio sibling appears.
				if(CheckType == eCheckType.RadioButton && value != eCheckState.Checked) return;
				// ManualChangeDenied blocks the change entirely. Only ManualChangeAllowed cascades
				// the requested value to the children.
				if(InteractiveCheckMode != eInteractiveCheckMode.ManualChangeDenied) {
					SetCheckStateInternal(value);
					if(InteractiveCheckMode == eInteractiveCheckMode.ManualChangeAllowed) {
						if(CheckType != eCheckType.RadioButton) {
							// The AutoSize state flag stays set while the children are updated,
							// and is removed afterwards.
							if(IsAttached) Treeview.AddStateFlags(UpdateFlags.AutoSize);
							ChangeChildrenCheckState(value);
							if(IsAttached) Treeview.RemoveStateFlags(UpdateFlags.AutoSize);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether the node is checked (the same as CheckState = eCheckState.Checked).
		/// </summary>
		public bool Checked {
			get { return CheckState == eCheckState.Checked; }
			set { CheckState = value ? eCheckState.Checked : eCheckState.Unchecked; }
		}

		/// <summary>
		/// Gets or sets the value indicating whether the check state of <see cref="Node"/> may be Unknown.
		/// If ThreeCheckState is set to false and CheckState is Unknown, the node is unchecked.
		/// </summary>
		public bool ThreeCheckState {
			get { return properties[Bit_ThreeCheckState]; }
			// Turning three-state off converts an Unknown state to Unchecked.
			set { if(properties[Bit_ThreeCheckState] != value) { properties[Bit_ThreeCheckState] = value; if(!value && CheckState == eCheckState.Unknown) SetCheckStateInternal(eCheckState.Unchecked); } }
		}

		/// <summary>
		///   Gets or sets the allowance for user to manually change the check state of current <see cref="Node"/>.
		/// </summary>
		public eInteractiveCheckMode InteractiveCheckMode {
			get { return interactiveCheckMode; }
			set {
				if(interactiveCheckMode != value) {
					// Radio nodes accept only Disabled; any other value throws ArgumentException.
					if(value != eInteractiveCheckMode.Disabled && CheckType == eCheckType.RadioButton) {
						throw new ArgumentException("Cannot be set for eCheckType.RadioButton.");
					}
					interactiveCheckMode = value;
					Node_EvOnUpdate(eNodeChangeType.InteractiveCheckMode, false);
				}
			}
		}

		/// <summary>
		/// Gets control containers.
		/// </summary>
		public ContainerCollection ControlContainers { get { return controlContainers; } }
		private void ControlContainer_Collection(ContainerCollection collection) { controlContainers = collection; }
		#endregion

		#region Size Info
		/// <summary>
		///   Gets or sets the <see cref="Node"/> summary levels count.
		///   Default value is 0. Values less than -1 are rejected.
		/// </summary>
		public int SummaryLevelsCount {
			get { return summaryLevelsCount; }
			set {
				if(summaryLevelsCount != value) {
					// -1 is accepted; only values below -1 throw.
					if(value < -1) throw new ArgumentOutOfRangeException(nameof(SummaryLevelsCount), Resources.ex__summaryLevelsCount_out_of_range);

					summaryLevelsCount = value;

					OnContentChanged();
				}
			}
		}

		/// <summary>
		///   Gets or sets the <see cref="Node"/> height.
		///   Default value is -1 (auto size). Other negative values are converted to zero (0).
		///   The value is limited by <see cref="MinHeight"/> and <see cref="MaxHeight"/>.
		/// </summary>
		public int Height {
			get { return height; }
			set {
				// Example: -5 becomes 0, while -1 stays auto and passes through ClampHeight
				// unchanged. With MinHeight 10 and MaxHeight 20, 25 becomes 20.
				if(value != -1 && value < 0) value = 0;
				value = ClampHeight(value);
				if(height != value) {
					height = value;
					OnContentChanged();
				}
			}
		}

		/// <summary>
		///   Gets or sets the <see cref="Node"/> minimal height.
		///   Default value is -1 (no limit). Other negative values are converted to 0.
		/// </summary>
		public int MinHeight {
			get { return minHeight; }
			set {
				if(value != -1) {
					if(value < 0) value = 0;
					// A minimum above the maximum is lowered to it. Example: MaxHeight 20 and
					// value 30 give MinHeight 20.
					if(MaxHeight != -1 && value > MaxHeight) value = MaxHeight;
				}
				minHeight = value;
				// Re-clamps the current height. An update is raised only if the height actually
				// changes; the limit alone raises none.
				Height = ClampHeight(Height);
			}
		}

		/// <summary>
		///   Gets or sets the <see cref="Node"/> maximal height.
		///   Default value is -1 (no limit). Other negative values are converted to 0.
		/// </summary>
		public int MaxHeight {
			get { return maxHeight; }
			set {
				if(value != -1) {
					if(value < 0) value = 0;
					// A maximum below the minimum is raised to it, so MinHeight <= MaxHeight holds
					// whenever both are set.
					if(MinHeight != -1 && value < MinHeight) value = MinHeight;
				}
				maxHeight = value;
				Height = ClampHeight(Height);
			}
		}
		#endregion

		#region Initialization Methods

		private void Node_New(string text, object tag, NodeInitFlags flags) {
			// Writes the field directly, so construction raises no update and a null text is
			// stored as given.
			this.text = text;
			childNodes = null;
			Tag = tag;
			properties = new BitFlags(Bit_Default | (ulong) flags);
		}

		/// <summary>
		/// Throws InvalidOperationException for a node without a Root. Public operations that need
		/// the treeview call this first.
		/// </summary>
		private void Node_EnsureRealNodeIsRealNode() { if(!IsAttached) throw new InvalidOperationException(Resources.ex__cannot_manage_orphan); }

		internal int ClampHeight(int value) {
			// -1 (auto) is never clamped.
			if(value == -1) return value;
			if(MinHeight != -1 && value < MinHeight) value = MinHeight;
			if(MaxHeight != -1 && value > MaxHeight) value = MaxHeight;

			return value;
		}
		#endregion

		#region Base Overrides
		/// <summary>
		///   Returns a String representing the current Node.
		/// </summary>
		/// <returns>The Text of current Node.</returns>
		public override string ToString() { return Text; }
		#endregion

		#region Cloning
		/// <summary>
		///   Copies node with all properties, control containers and child nodes.
		/// </summary>
		/// <returns>Returns new cloned Node.</returns>
		public object Clone() {
			// CreateInstance is virtual, so a derived type that overrides it and CopyFrom clones
			// as its own type.
			var node = CreateInstance();
			node.CopyFrom(this);
			return node;
		}

		/// <summary>
		/// Copies all features of source node, including clones of its control containers and child nodes, to the current instance.
		/// </summary>
		/// <param name="source">The node to copy from.</param>
		protected virtual void CopyFrom(Node source) {
			// Tag and visibilityFilter are shared with the source, not copied. The style, control
			// containers and children are cloned.
			Text = source.Text;
			Tag = source.Tag;

			// Copies every flag, including Expanded, LoadOnDemand and Filtered.
			properties.CopyFrom(source.properties);

			// The style clone is bound to this node's handler, so later changes to it notify the
			// copy and not the source.
			if(source.readonlyStyle != null) readonlyStyle = source.readonlyStyle.Clone(new NodeChangeHandler(Node_EvOnUpdate));

			checkType = source.checkType;
			checkState = source.checkState;
			interactiveCheckMode = source.interactiveCheckMode;

			summaryLevelsCount = source.summaryLevelsCount;
			height = source.height;
			visible = source.visible;
			visibilityFilter = source.visibilityFilter;

			if(source.ControlContainers != null) {
				// Each cloned container is bound to this node through its Node property.
				foreach(ControlContainer ctl_src in source.ControlContainers) ((ControlContainer) ctl_src.Clone()).Node = this;
			}
			// Deep copy through Clone. Nodes holds only the visible children, so children in the
			// Filtered list are not copied.
			foreach(Node node_src in source.Nodes) Nodes.Add((Node) node_src.Clone());
		}

		/// <summary>
		/// Creates (without copying anything) instance of <see cref="Node"/> of current type.
		/// </summary>
		/// <returns>New instance of <see cref="Node"/>.</returns>
		protected virtual Node CreateInstance() { return new Node(); }
		#endregion

		#region Comparing
		/// <summary>
		///   Compares this <see cref="Node"/> to another <see cref="Node"/> for sorting.
		///   Uses <see cref="Node.Text"/> property for comparing.
		/// </summary>
		/// <param name="node">The Node to compare to.</param>
		/// <returns>Integer describing the compare relation.</returns>
		public virtual int CompareTo(Node node) {
			// Throws for null.
			ArgumentChecks.RequireNotNull(node, nameof(node));

			if(this == node) return 0;

			// Uses a culture-sensitive comparison of Text.
			return Text.CompareTo(node.Text);
		}
		#endregion

		#region Navigation
		/// <summary>
		///   Gets the value indicating whether the specific Node is node's (this instance) parent.
		/// </summary>
		/// <param name="parentNode">The instance to test.</param>
		/// <returns>Value indicating whether the specific Node is Node's (this instance) parent.</returns>
		public bool IsParentNode(Node parentNode) {
			// Walks RealParent, so this returns true for any ancestor, including the tree root,
			// not just the direct parent.
			var temp = RealParent;

			while(temp != null) {
				if(temp == parentNode) return true;
				temp = temp.RealParent;
			}

			return false;
		}

		/// <summary>
		///   Returns true if current node can have the parent specified in newParent argument.
		///   This just tests, whether newParent isn't child of current node, or newParent isn't the same instance
		///   as current node.
		/// </summary>
		/// <param name="newParent">The new parent node to test.</param>
		/// <returns>Value indicating, whether current node can have newParent as parent node.</returns>
		public bool CanMoveToParent(Node newParent) {
			// Rejects self and descendants, which would create a cycle. Null is allowed and means
			// detaching.
			if(newParent == this) return false;
			if(newParent != null && newParent.IsParentNode(this)) return false;
			return true;
		}

		internal void SetParentInternal(Node newParent, bool flag) {
			// A null newParent reaches the removal below only when RealParent is not null, because
			// equal values return here.
			if(RealParent == newParent) return;
			if(newParent == null) {
				RealParent.Nodes.RemoveNode(this);
				return;
			}

			// Invalid targets are ignored silently here, while NodeCollection.InsertItem throws
			// NodeMovementException for them.
			if(!CanMoveToParent(newParent)) return;
			// An attached node is not moved here. Only a Parent update carrying the target is
			// raised, with flag passed as 1 or 0.
			if(IsAttached) Node_EvOnUpdate(eNodeChangeType.Parent, false, newParent, (uint) (flag ? 1 : 0));
			else AddTo(newParent);
		}

		internal void AddTo(Node newParent) {
			Node node = null;
			// The old parent is captured before Add moves the node away.
			var p = Parent;

			newParent.Nodes.Add(this);

			if(p != null) {
				// An old parent left without children is marked collapsed directly, without an
				// update event.
				if(p.ChildrenCount == 0) p.properties[Bit_Expanded] = false;
			}
			// Keeps a single checked radio among the new siblings: a checked radio entering the
			// parent unchecks the others.
			if(CheckType == eCheckType.RadioButton && CheckState == eCheckState.Checked) {
				foreach(Node nd in newParent.Nodes) {
					node = nd;
					if(node == this) continue;
					if(node.CheckType == eCheckType.RadioButton && node.CheckState == eCheckState.Checked) node.SetCheckStateInternal(eCheckState.Unchecked);
				}
			}
		}

		private void Node_Root_Changed() {
			var old = Root;

			if(RealParent != null) {
				// Root comes from the parent: the RootNode itself under the tree root, otherwise
				// the parent's Root.
				if(RealParent.IsTreeRoot) Node_Root((RootNode) RealParent);
				else Node_Root(RealParent.Root);
			}
			else if(IsVisible || !IsFilteredOut()) Node_Root(null);

			// Descendants are updated only when Root changed. AllNodes covers the visible children
			// only.
			if(Root != old) foreach(var nd in AllNodes) nd.Node_Root(Root);
		}
		#endregion

		#region AttachTo

		/// <summary>
		///   "Attach" current node instance (with his all child nodes) to another node.
		/// </summary>
		/// <param name="newParent">The node to which the current instance should be attached.</param>
		/// <returns>Current instance.</returns>
		public Node AttachTo(Node newParent) {
			ArgumentChecks.RequireNotNull(newParent, nameof(newParent));
			// Adding moves the node out of any previous parent. A cycle throws
			// NodeMovementException.
			newParent.Nodes.Add(this);
			return this;
		}

		/// <summary>
		///   "Attach" current node instance (with his all child nodes) to treeview root node.
		/// </summary>
		/// <param name="treeview">The treeview where the current instance (with child nodes) should be attached to.</param>
		/// <returns>Current instance.</returns>
		public Node AttachTo(FlexibleTreeView treeview) { treeview.Nodes.Add(this); return this; }

		/// <summary>
		///   Detaches the node from its parent.
		/// </summary>
		/// <param name="moveChildrenToTopParent">Should the child nodes be moved to the parent of current node first?</param>
		public void Detach(bool moveChildrenToTopParent) {
			Node_EnsureRealNodeIsRealNode();
			if(moveChildrenToTopParent) {
				Treeview.BeginUpdate();
				// Children move one at a time to RealParent, which is the tree root for a
				// top-level node.
				while(Nodes.Count > 0) {
					int old_count = Nodes.Count;
					Nodes[0].Parent = RealParent;
					// If a move does not shrink the list, this throws instead of looping forever.
					if(old_count == Nodes.Count) throw new InvalidOperationException(Resources.ex__not_move_child_node);
				}
				Treeview.EndUpdate();
			}
			Parent = null;
		}

		public void Detach() { Node_EnsureRealNodeIsRealNode(); Parent = null; }
		#endregion

		#region Moving

		/// <summary>
		/// Removes the node from the filtered collection of its parent, if it is there and not being filtered right now.
		/// </summary>
		internal void RemoveFromView() {
			// Drops a hidden node from its parent's Filtered list, except during a hide where it
			// must stay there.
			if(!IsVisible && !IsFilteredOut()) RealParent.Nodes.Filtered.Remove(this);
		}

		/// <summary>
		/// Moves the node one position up (closer to 0) among its siblings, if it is possible.
		/// </summary>
		public void MoveUp() {
			Node_EnsureRealNodeIsRealNode();
			// Index - 1 as an insertion position places the node before its previous sibling.
			if(RealParent != null && Index > 0) RealParent.Nodes.MoveItem(this, Index - 1, true);
		}

		/// <summary>
		/// Moves the node one position down (away from 0) among its siblings, if it is possible.
		/// </summary>
		public void MoveDown() {
			Node_EnsureRealNodeIsRealNode();
			// The insertion position is counted before removal, so + 2 is needed. Example: index 1
			// inserts at 3; after removing index 1 the node ends at 2.
			if(RealParent != null && Index < RealParent.Nodes.Count - 1) RealParent.Nodes.MoveItem(this, Index + 2, true);
		}

		private int Node_GetChildrenCount(bool expandedOnly, bool ignoreOwnState) {
			if((childNodes == null) || (childNodes.Count == 0)) return 0;

			// ignoreOwnState skips only this node's own collapsed check. Below it, only expanded
			// children are descended.
			if(expandedOnly && !ignoreOwnState && !Expanded) return 0;

			var r = childNodes.Count;

			for(var i = childNodes.Count - 1; i >= 0; i--)
				if(!expandedOnly || childNodes[i].Expanded) r += childNodes[i].Node_GetChildrenCount(expandedOnly, ignoreOwnState);
			return r;
		}
		#endregion

		#region Child Node Management
		/// <summary>
		///   Adds <see cref="Node" /> to current <see cref="Node" />.
		/// </summary>
		/// <param name="node">The node to add to the current node.</param>
		public void Add(Node node) { node.Parent = this; }

		/// <summary>
		///   Adds all nodes of the source to current <see cref="Node" />.
		/// </summary>
		/// <param name="source">The nodes to add.</param>
		public void AddRange(IEnumerable source) {
			ArgumentChecks.RequireNotNull(source, nameof(source));

			if(IsAttached) Treeview.BeginUpdate();

			// Each element is cast to Node; other element types throw InvalidCastException.
			foreach(Node node in source) node.Parent = this;

			if(IsAttached) Treeview.EndUpdate();
		}
		#endregion

		#region Selection Operations
		/// <summary>
		///   Sets focus to current row.
		/// </summary>
		/// <param name="keepSelection">Should the current selection be kept?</param>
		public void Focus(bool keepSelection = false) {
			Node_EnsureRealNodeIsRealNode();

			// A non-selectable node is ignored silently.
			if(!Selectable) return;
			Treeview.ExpandAndSelectNode(this, !keepSelection);
		}

		/// <summary>
		///   Selects the row of the current Node instance.
		/// </summary>
		/// <param name="focusNode">Should be the row focused?</param>
		/// <returns>Value indicating, whether selected row was changed as a result of the operation.</returns>
		public bool Select(bool focusNode = false) {
			Node_EnsureRealNodeIsRealNode();
			return Treeview.TrySelectNode(this, true, true, focusNode);
		}

		/// <summary>
		///   Deselects the row of the current Node instance.
		/// </summary>
		/// <returns>Value indicating, whether selected row was changed as a result of the operation.</returns>
		public bool Deselect() {
			Node_EnsureRealNodeIsRealNode();
			return Treeview.TryDeselectNode(this, true);
		}

		private void Node_EnsureSelected() { if(!IsSelected) throw new InvalidOperationException(Resources.ex__node_is_not_selected); }
		#endregion

		#region Style

		internal bool HasStyle() { return readonlyStyle != null; }

		/// <summary>
		/// Removes node specific style, so all values are inherited again.
		/// </summary>
		public void DropStyle() {
			if(readonlyStyle == null) return;
			var font = readonlyStyle.Font != null;
			readonlyStyle = null;
			Node_EvOnUpdate(font ? eNodeChangeType.Font : eNodeChangeType.Style, false);
		}

		/// <summary>
		/// Gets the specified Color for the specified node control.
		/// Checks, whether Color is inherited from parent node or is specifically defined for current Node.
		/// Otherwise the treeview is asked. If no color is found, an empty color is returned.
		/// </summary>
		/// <param name="control">The node control for which the Color is requested.</param>
		/// <param name="color">The requested color element.</param>
		/// <returns>Requested Color.</returns>
		public virtual Color GetColor(QuataVik.FlexibleTreeView.NodeControls.NodeControl control, eColor color) {
			if(IsAttached && !IsTreeRoot) {
				Color c;
				if(readonlyStyle != null) {
					// An inheriting style hands the whole lookup to the parent. Under the tree
					// root, inheritance is ignored and the node's own colors are used.
					if(readonlyStyle.IsInherited && !RealParent.IsTreeRoot) return RealParent.GetColor(control, color);

					if(readonlyStyle.HasColors()) {
						c = readonlyStyle.GetColor((int) color);
						// An empty color means unset, so the lookup continues.
						if(!c.IsEmpty) return c;
					}
				}

				FlexibleTreeView treeview = Treeview;

				// The treeview's GetColor event is raised only when IsSelectionLocked is true;
				// otherwise Color.Empty is returned.
				if(treeview.IsSelectionLocked()) {
					c = Color.Empty;

					treeview.RaiseNodeStyleGetColor(this, control, color, ref c);

					return c;
				}
			}
			return Color.Empty;
		}

		/// <summary>
		/// Gets the background gradient of the node for the given drawing context.
		/// Checks, whether it is inherited from parent node or is specifically defined for current Node.
		/// Otherwise the treeview is asked. If nothing is found, null is returned.
		/// </summary>
		/// <param name="context">The drawing context.</param>
		/// <returns>Requested gradient.</returns>
		public virtual ColorGradient GetBackColor(DrawContext context) {
			if(!IsAttached || IsTreeRoot) return null;

			// Picks one of four gradients. Example: enabled but not focused gives
			// NodeBkgndInactive; disabled and focused gives NodeBkgndDisabled.
			eColorGradient el = context.IsEnabled ? (context.IsFocused ? eColorGradient.NodeBkgnd :
																											eColorGradient.NodeBkgndInactive)
																							:
																							(context.IsFocused ? eColorGradient.NodeBkgndDisabled :
																																	 eColorGradient.NodeBkgndDisabledInactive);

			FlexibleTreeView treeview;
			if(readonlyStyle != null) {
				if(readonlyStyle.IsInherited && !RealParent.IsTreeRoot) return RealParent.GetBackColor(context);
				ColorGradient grad = readonlyStyle.gradients.Lookup(el, false, false);
				if(grad != null) return grad;
			}

			treeview = Treeview;

			if(treeview.IsSelectionLocked()) return treeview.RaiseNodeStyleGetColorGradient(this, el);
			return null;
		}

		/// <summary>
		/// Gets the Font for the specified node control.
		/// Checks, whether Font is inherited from parent node or is specifically defined for current Node.
		/// Otherwise the treeview is asked. If nothing is found, the default font of the context is returned.
		/// </summary>
		/// <param name="control">The node control for which the Font is requested.</param>
		/// <param name="context">The drawing context.</param>
		/// <returns>Requested Font.</returns>
		public virtual Font GetFont(QuataVik.FlexibleTreeView.NodeControls.NodeControl control, DrawContext context) {
			ArgumentChecks.RequireNotNull(control, nameof(control));
			ArgumentChecks.RequireNotNull(context, nameof(context));

			if(IsAttached && !IsTreeRoot) {
				// The focused-node font overrides the node's own style and any inheritance.
				if((context.SelectionState & eNodeSelectionState.IsFocused) != 0 && context.Treeview.FocusedNodeStyle.Font != null) return context.Treeview.FocusedNodeStyle.Font;

				if(readonlyStyle != null) {
					if(readonlyStyle.IsInherited && !RealParent.IsTreeRoot) return RealParent.GetFont(control, context);

					if(readonlyStyle.Font != null) return readonlyStyle.Font;
				}

				FlexibleTreeView treeview = Treeview;

				if(treeview.IsSelectionLocked()) {
					Font font = context.DefaultFont;
					treeview.RaiseNodeStyleGetFont(this, control, ref font);
					// A handler may set null, which falls back to the context font.
					return font ?? context.DefaultFont;
				}
			}

			return context.DefaultFont;
		}
		#endregion

		#region Check State

		/// <summary>
		/// Overrides change how the state is stored. SetCheckStateInternal compares through
		/// CheckState, so an overridden getter decides equality.
		/// </summary>
		protected virtual eCheckState GetCheckState() {
			return checkState;
		}

		protected virtual void SetCheckState(eCheckState checkState) {
			this.checkState = checkState;
		}

		/// <summary>
		/// Changes check state of child nodes recursively (radio button nodes keep their own state).
		/// </summary>
		/// <param name="state">New check state.</param>
		public void ChangeChildrenCheckState(eCheckState state) {
			Node nd;
			if(IsAttached) Treeview.BeginUpdate();
			foreach(Node node in Nodes) {
				nd = node;
				// Radio nodes keep their state, but their children are still processed. Each
				// child's own InteractiveCheckMode applies.
				if(nd.CheckType != eCheckType.RadioButton) nd.CheckState = state;
				nd.ChangeChildrenCheckState(state);
			}
			if(IsAttached) Treeview.EndUpdate();
		}

		internal void SetCheckStateInternal(eCheckState state) {
			// Unknown is normalized both before and after the Changing event, because a handler
			// may propose Unknown.
			if(state == eCheckState.Unknown && (!ThreeCheckState || CheckType == eCheckType.RadioButton)) state = eCheckState.Unchecked;

			// An unchanged state raises no event.
			if(CheckState == state) return;

			bool cancel = false;
			Node_EvOnCheckStateChanging(ref state, ref cancel);

			if(cancel) return;

			if(state == eCheckState.Unknown && (!ThreeCheckState || CheckType == eCheckType.RadioButton)) state = eCheckState.Unchecked;

			if(CheckState == state) return;

			SetCheckState(state);
			if(IsAttached) {
				Node_EvOnUpdate(eNodeChangeType.CheckStateChanged, false);
				// Checking an attached radio unchecks every other checked radio sibling.
				if(CheckType == eCheckType.RadioButton && CheckState == eCheckState.Checked && RealParent.ChildrenCount > 1) foreach(Node sibling in RealParent.Nodes) if(sibling != this && sibling.CheckType == eCheckType.RadioButton && sibling.CheckState == eCheckState.Checked) sibling.SetCheckStateInternal(eCheckState.Unchecked);
			}
		}

		private void Node_EvOnCheckStateChanging(ref eCheckState state, ref bool cancel) {
			// Detached nodes raise no Changing event and cannot be cancelled.
			if(IsAttached) {
				NodeCheckStateChangingEventArgs args = new NodeCheckStateChangingEventArgs(this, state);
				Root?.evOnNodeUpdate?.Invoke(new NodeChangeEventArgs2(this, eNodeChangeType.CheckStateChanging, true, args));

				state = args.NewCheckState;
				cancel = args.Cancel;
			}
		}
		#endregion

		#region Expanding

		private void Node_Expand(bool expand) {
			if(!IsAttached) {
				// Detached: only the flag changes, still respecting AllowExpand and AllowCollapse,
				// with no events.
				if(AllowExpand || !expand) if(AllowCollapse || expand) properties[Bit_Expanded] = expand;
				return;
			}
			// When the root is always expanded, a collapse request becomes an expand, so an
			// expanded node stays expanded.
			if(Root.IsAlwaysExpanded()) expand = true;

			FlexibleTreeView local_treeview = Treeview;
			if(Expanded != expand) {
				if(AllowExpand || !expand) {
					if((AllowCollapse || expand) && local_treeview.CanToggleCheck(this, expand)) {
						NodeExpandingEventArgs args = new NodeExpandingEventArgs(this, expand);
						// Captured before the Expanding event, so the row cache is cleared
						// whenever the node was load-on-demand on entry, even if a handler changes
						// it.
						bool temp = LoadOnDemand;

						// The before-event can cancel. The flag is set only after it, and the
						// after-event follows the flag.
						Node_EvOnUpdate(eNodeChangeType.ExpandedState, true, args, 0);
						if(args.Cancel) return;

						properties[Bit_Expanded] = expand;
						if(temp) local_treeview.ClearRowCache();
						Node_EvOnUpdate(eNodeChangeType.ExpandedState, false);
					}
				}
			}
		}

		/// <summary>
		///   Expands all the parent nodes recursively, so all parent nodes
		///   will be set to <see cref="Expanded" /> = true;
		/// </summary>
		public void FullExpand() {
			// Expands ancestors only, not this node, and never the tree root.
			var parentNode = Parent;

			if(parentNode == null) return;

			if(IsAttached) Treeview.BeginUpdate();

			while(parentNode != null) {
				parentNode.Expanded = true;
				parentNode = parentNode.Parent;
			}

			if(IsAttached) Treeview.EndUpdate();
		}

		/// <summary>
		/// Ensures, that the current node will be visible in <see cref="Treeview"/> (so also all parent nodes will be expanded).
		/// Optionally aligns the node vertically.
		/// </summary>
		public void EnsureVisible(VerticalAlignment? nodeAlign = null) {
			Node_EnsureRealNodeIsRealNode();

			if(!IsRowVisible) {
				FullExpand();
				// When scrolling fails, the requested alignment is skipped.
				if(!Treeview.ScrollTo(this)) return;
			}
			if(nodeAlign.HasValue) {
				Treeview.ScrollNodeIntoView(this, nodeAlign.Value);
			}
		}

		/// <summary>
		///   Expands all its child nodes (recursively) including all the child node's child nodes.
		/// </summary>
		/// <param name="expandSelf">Sets value indicating, whether <see cref="Expanded" /> should be set to true on self too.</param>
		public void ExpandChildren(bool expandSelf) { ExpandChildren(expandSelf, -1); }

		/// <summary>
		/// Expands all its child nodes.
		/// </summary>
		/// <param name="expandSelf">Sets value indicating, whether Expanded should be set to true on self too.</param>
		/// <param name="expandLevel">The maximum level of recursion of child node's child nodes.</param>
		public void ExpandChildren(bool expandSelf, int expandLevel) {
			if(HasChildren) {
				if(IsAttached) Treeview.BeginUpdate();
				Node_ExpandChildren(this, true, expandSelf, expandLevel);
				if(IsAttached) Treeview.EndUpdate();
			}
			else if(expandSelf && !Expanded) Expanded = true;
		}

		/// <summary>
		///   Collapses all its child nodes recursively including all the child node's child nodes.
		/// </summary>
		/// <param name="collapseSelf">Sets value indicating, whether <see cref="Expanded" /> should be set to false on self too.</param>
		public void CollapseChildren(bool collapseSelf) { CollapseChildren(collapseSelf, -1); }

		/// <summary>
		/// Collapses all its child nodes.
		/// </summary>
		/// <param name="collapseSelf">Sets value indicating, whether Expanded should be set to false on self too.</param>
		/// <param name="collapseLevel">The maximum level of recursion of child node's child nodes.</param>
		public void CollapseChildren(bool collapseSelf, int collapseLevel) {
			if(HasChildren) {
				if(IsAttached) Treeview.BeginUpdate();
				Node_ExpandChildren(this, false, collapseSelf, collapseLevel);
				if(IsAttached) Treeview.EndUpdate();
			}
			else if(collapseSelf && Expanded) Expanded = false;
		}

		private void Node_ExpandChildren(Node parent, bool expand, bool includeSelf, int level) {
			// The node collapses itself before its children and expands itself after them.
			// includeSelf is only true on the first call, where parent is this node.
			if(includeSelf && !expand) Expanded = false;

			if(parent.HasChildren) {
				// Example: expandLevel 1 gives 0, so children are set without recursion; 2 also
				// reaches grandchildren. 0 or any negative value has no limit.
				level--;
				foreach(var node in parent.Nodes) {
					node.Expanded = expand;
					if(!(level > -1 && level <= 0)) Node_ExpandChildren(node, expand, false, level);
				}
			}

			if(includeSelf & expand) Expanded = true;
		}
		#endregion

		#region Seeking Nodes

		/// <summary>
		///   Gets first child <see cref="Node" />, which is kind of type T and has Text equal with given text.
		///   Caller node is not processed. Only its child nodes (recursively).
		/// </summary>
		/// <typeparam name="T">The kind of resulting child node instances.</typeparam>
		/// <param name="text">The Text to look for.</param>
		/// <returns>First occurence of Node with given Text.</returns>
		public T FindChildNodeByText<T>(string text) where T: Node { return FindChildNodeByText<T>(text, false); }

		private static Regex GetRegExByMask(string mask) {
			// Only masks that start and end with '*' become a pattern, where * means any run and ?
			// any character. Example: "*ab?*" becomes "^.*ab..*$".
			if(!string.IsNullOrEmpty(mask) && mask.StartsWith("*") && mask.EndsWith("*")) return new Regex("^" + Regex.Escape(mask).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.Multiline | RegexOptions.Compiled);
			return null;
		}

		/// <summary>
		/// Gets all child <see cref="Node"/> instances of given generic type with specific text.
		/// Caller node is not processed. Only its child nodes (recursively).
		/// </summary>
		/// <typeparam name="T">As which type of <see cref="Node"/> should the nodes be returned.</typeparam>
		/// <param name="text">Text to search.</param>
		/// <returns>Enumerable where every returned node is kind of type T.</returns>
		public IEnumerable<T> FindChildNodesByText<T>(string text) where T: Node { return FindChildNodesByText<T>(text, false); }

		private static IEnumerable<T> Node_FindChildNodesByText<T>(Node parent, string text, Regex regex, bool ignoreCase) where T: Node {
			foreach(Node node in parent.Nodes) {
				var node_t = node as T;
				if(node_t != null) {
					// A null text returns every node of type T.
					if(text != null) {
						if(regex != null) if(regex.IsMatch(node.Text)) yield return node_t;

						if(ignoreCase) {
							if((node.Text).Equals(text, StringComparison.CurrentCultureIgnoreCase)) yield return node_t;
						}
						else {
							if((node.Text).Equals(text, StringComparison.CurrentCulture)) yield return node_t;
						}
					}
					else yield return node_t;
				}

				// Recurses depth-first even when the node itself is not a T.
				if(node.HasChildren) foreach(T nd in Node_FindChildNodesByText<T>(node, text, regex, ignoreCase)) yield return nd;
			}
		}

		/// <summary>
		/// Gets all child <see cref="Node"/> instances of given generic type by a tag.
		/// Caller node is not processed. Only its child nodes (recursively).
		/// </summary>
		/// <typeparam name="T">As which type of <see cref="Node"/> should the nodes be returned.</typeparam>
		/// <param name="tag">Tag to search.</param>
		/// <returns>Enumerable where every returned node is kind of type T.</returns>
		public IEnumerable<T> FindChildNodesByTag<T>(object tag) where T: Node { return FindChildNodesByTag<T>(tag, false); }

		private static IEnumerable<T> Node_FindChildNodesByTag<T>(Node parent, object tag, bool flag) where T: Node {
			foreach(Node node in parent.Nodes) {
				// A null tag matches nodes whose Tag is null; otherwise tag.Equals decides.
				bool matches = tag == null ? node.Tag == null : tag.Equals(node.Tag);

				var node_t = node as T;

				if(node_t != null && matches) yield return node_t;

				if(node.HasChildren) foreach(T nd in Node_FindChildNodesByTag<T>(node, tag, flag)) yield return nd;
			}
		}

		private static IEnumerable<T> Node_FindChildNodes<T>(Node parent, Func<T, bool> filter, bool flag) where T: Node {
			foreach(Node node in parent.Nodes) {
				var node_t = node as T;

				if(node_t != null && (filter == null || filter(node_t))) yield return node_t;

				if(node.HasChildren) foreach(T nd in Node_FindChildNodes<T>(node, filter, flag)) yield return nd;
			}
		}
		#endregion

		#region Enumerating Nodes

		private IEnumerable<Node> Node_GetAllNodes() {
			if(childNodes == null) yield break;

			// Depth-first pre-order over the visible children only. Changing a collection while it
			// is being enumerated throws InvalidOperationException.
			foreach(Node node in Nodes) {
				yield return node;

				foreach(Node child in node.AllNodes) yield return child;
			}
		}

		private IEnumerable<Node> Node_GetExpandedNodes() {
			if(childNodes == null) yield break;

			int count = Nodes.Count;
			for(int i = 0; i < count; i++) {
				Node node = Nodes[i];
				yield return node;

				// Every child is yielded; only the children of collapsed nodes are skipped.
				if(node.Expanded && node.HasChildren) {
					foreach(Node child in node.ExpandedNodes) yield return child;
				}
			}
		}

		private IEnumerable<Node> Node_GetAllParentNodes() {
			// Detached nodes yield nothing. The walk stops below the tree root.
			if(!IsAttached) yield break;

			for(Node parent = Parent; parent != null; parent = parent.Parent) yield return parent;
		}
		#endregion

		#region Change Processing

		internal virtual void OnChanged(eNodeChangeType changeType, bool isBefore) {
			// In the after phase of Attach or Detach, all control containers are hidden and
			// unparented first.
			if(!isBefore) Node_ReleaseControlContainers(changeType);

			switch(changeType) {
				case eNodeChangeType.Attach:
					if(ControlContainers != null) foreach(ControlContainer node_ctl in ControlContainers) node_ctl.AttachVisibilityManager();
					// The visibility is not refreshed when the node re-enters its parent through
					// SwitchVisibility, or when it has no Root.
					if(IsFilteredOut() || !IsAttached) break;
					Node_RefreshVisibility(true);
					break;
				case eNodeChangeType.Deselected:
					OnSelectionChanged(false);
					break;
				case eNodeChangeType.Detach:
					if(isBefore && ControlContainers != null) foreach(ControlContainer node_ctl in ControlContainers) node_ctl.DetachVisibilityManager();
					break;
				case eNodeChangeType.Selected:
					OnSelectionChanged(true);
					break;
			}
		}

		private void Node_ReleaseControlContainers(eNodeChangeType changeType) {
			if(ControlContainers == null) return;

			if(changeType == eNodeChangeType.Attach || changeType == eNodeChangeType.Detach) {
				foreach(ControlContainer node_ctl in ControlContainers) {
					node_ctl.Visible = false;
					node_ctl.Parent = null;
				}
			}
		}

		/// <summary>
		///   Raises an event notifying about changed content in node.
		/// </summary>
		protected void OnContentChanged() { Node_EvOnUpdate(eNodeChangeType.Content, false); }

		/// <summary>
		///   Called when the <see cref="IsSelected" /> state changes.
		/// </summary>
		/// <param name="isSelected">The new value of <see cref="IsSelected" /> denoted by the event.</param>
		protected internal virtual void OnSelectionChanged(bool isSelected) {
		}

		private void Node_EvOnUpdate(eNodeChangeType changeType, bool isBefore) { Node_EvOnUpdate(changeType, isBefore, null, 0); }

		private void Node_EvOnUpdate(eNodeChangeType changeType, bool isBefore, object argument, uint flags) {
			// Root listeners run before the node's own OnChanged. A detached node gets only
			// OnChanged.
			if(Root != null) Root.evOnNodeUpdate?.Invoke(new NodeChangeEventArgs2(this, changeType, isBefore, argument, flags));
			OnChanged(changeType, isBefore);
		}
		#endregion

		#region Sorting

		/// <summary>
		///   Sorts child nodes in ascending or descending order using the treeview's default comparer.
		///   If the sort order is set to None, the original order is restored.
		/// </summary>
		/// <param name="sortOrder">The sort order which should be used to perform the sort operation.</param>
		public void Sort(SortOrder sortOrder) {
			Sort(sortOrder, IsAttached || IsTreeRoot ? Treeview.DefaultNodeComparer : null);
		}

		/// <summary>
		/// Sorts child nodes in ascending or descending order.
		/// With this method, it is possible to set your own custom comparer for sorting.
		/// If the sort order is set to None, the original order is restored.
		/// </summary>
		/// <param name="sortOrder">The sort order which should be used to perform the sort operation.</param>
		/// <param name="customComparer">If null, the nodes are compared by <see cref="CompareTo"/>.</param>
		public void Sort(SortOrder sortOrder, CompareNodesHandler customComparer) {
			if(IsAttached || IsTreeRoot) {
				Dictionary<SortOrder, List<QuataVik.FlexibleTreeView.NodeControls.NodeControl>> dictionary = Treeview.BuildSortGroups();

				SortInternal(sortOrder, customComparer, dictionary); // no sorted column: the caller's comparer still orders
			}
		}

		internal void SortInternal(SortOrder sortOrder, CompareNodesHandler comparer, Dictionary<SortOrder, List<QuataVik.FlexibleTreeView.NodeControls.NodeControl>> sortGroups) {
			// Nothing is done, and no update is begun, for an empty or detached node.
			if((!IsAttached && !IsTreeRoot) || this.Nodes.Count == 0) return;
			FlexibleTreeView tree = Treeview;
			tree.BeginUpdate();

			var context = new SortContext(sortGroups, tree.GetIsGroupNodesHandler(), comparer);
			Node_Sort(sortOrder, comparer, tree.GetNodePostCompareHandler(), context);
			tree.FullRepaint();

			tree.EndUpdate();
		}

		private void Node_Sort(SortOrder sortOrder, CompareNodesHandler comparer, TreeEventHandler<NodeCompareEventArgs> compareHandler, SortContext context) {
			var count = this.Nodes.Count;
			if(count == 0) return;

			if(sortOrder == SortOrder.None) {
				// None restores the saved order, and UndoSort handles the whole subtree itself.
				UndoSort();
				return;
			}

			// A single child needs no comparison, but its own children still get sorted.
			if(count == 1) {
				if(this.Nodes[0].HasChildren) this.Nodes[0].Node_Sort(sortOrder, comparer, compareHandler, context);
				return;
			}

			eCompareResult ires;

			if(sortOrder == SortOrder.Ascending) {
				// Insertion sort: each node is compared with earlier siblings, nearest first. Each
				// Lower result moves the target back and any other result stops. Equal nodes keep
				// their order.
				for(int i = 0; i < count; i++) {
					Node node1 = this.Nodes[i];
					if(i > 0) {
						int iOU = -1;
						for(int iO = i - 1; iO >= 0; iO--) {
							var node2 = childNodes[iO];

							if(comparer != null) ires = comparer(node2, node1, context);
							else ires = (eCompareResult) node2.CompareTo(node1);

							// The treeview's compare handler may replace the comparer's result.
							if(compareHandler != null) {
								compareArgs.Initialize(node2, node1, sortOrder, ires, context.NodeControls);
								compareHandler(Treeview, compareArgs);
								ires = compareArgs.CompareResult;
							}

							if(ires == eCompareResult.Lower) iOU = iO; else break;
						}
						if(iOU != -1) {
							// The undo snapshot is taken lazily, just before the first actual move
							// at this level.
							if(unsortedChildNodesCopy == null) EnableSortUndo();
							this.Nodes.MoveItem(node1, iOU, false);
						}
					}
					// Recurses once the node is at its final place.
					if(node1.HasChildren) node1.Node_Sort(sortOrder, comparer, compareHandler, context);
				}
			}
			if(sortOrder == SortOrder.Descending) {
				for(int i = count - 1; i >= 0; i--) {
					Node node1 = this.Nodes[i];
					if(i < count - 1) {
						int iOU = -1;
						for(int iO = i + 1; iO < count; iO++) {
							var node2 = childNodes[iO];

							if(comparer != null) ires = comparer(node2, node1, context);
							else ires = (eCompareResult) node2.CompareTo(node1);

							if(compareHandler != null) {
								compareArgs.Initialize(node2, node1, sortOrder, ires, context.NodeControls);
								compareHandler(Treeview, compareArgs);
								ires = compareArgs.CompareResult;
							}

							// Negated so the same Lower/Higher test can scan from the other end.
							ires = (eCompareResult) ((int) ires * -1);

							// iO + 1 because MoveItem counts the insertion position before
							// removal.
							if(ires == eCompareResult.Higher) iOU = iO + 1; else break;
						}
						if(iOU != -1) {
							if(unsortedChildNodesCopy == null) EnableSortUndo();
							this.Nodes.MoveItem(node1, iOU, false);
						}
					}
					if(node1.HasChildren) node1.Node_Sort(sortOrder, comparer, compareHandler, context);
				}
			}
		}

		/// <summary>
		///   Copies the current child nodes order to an additional list that is used for UndoSort operation.
		/// </summary>
		public void EnableSortUndo() {
			// An existing snapshot is kept, so repeated calls do not replace the older order.
			if(unsortedChildNodesCopy == null) {
				if(this.Nodes.Count > 0) {
					unsortedChildNodesCopy = new List<Node>(this.Nodes);
				}
				else unsortedChildNodesCopy = new List<Node>();
			}
		}

		/// <summary>
		///   Restores the child nodes order saved before sorting, keeping the selection.
		/// </summary>
		public void UndoSort() {
			if(IsAttached || IsTreeRoot) {
				var treeview = Treeview;

				treeview.BeginUpdate();

				if(treeview.HasSelection) {
					// Selected nodes are remembered as objects and their rows re-added after
					// restoring, because restoring changes row numbers.
					treeview.PaintState.BeginBatch();
					var list = treeview.SelectedNodesList;
					treeview.PaintState.Clear();

					Node_UndoSort(this, list);
					treeview.PaintState.EndBatch();
				}
				else Node_UndoSort(this, null);
				treeview.ClearRowCache();
				treeview.FullRepaint();

				treeview.EndUpdate();
			}
		}

		private void Node_UndoSort(Node node, List<Node> selectedNodes) {
			if(node.unsortedChildNodesCopy != null) {
				// Copied first: Clear removes entries from the snapshot and then sets it to null,
				// so the snapshot is used up at this level.
				List<Node> tmp = new List<Node>(node.unsortedChildNodesCopy);
				// With suspendCount raised, Clear and Add only change the list: no parent change
				// and no attach or detach events.
				node.Nodes.suspendCount++;
				node.Nodes.Clear();

				for(int i = 0; i < tmp.Count; i++) {
					var child = tmp[i];
					node.Nodes.Add(child);
					child.Treeview.UpdateNodeOffsets(child, false, false);
					if(selectedNodes != null && selectedNodes.Contains(child)) Treeview.PaintState.AddValue(child.Row);
					Node_UndoSort(child, selectedNodes);
				}
				node.Nodes.suspendCount--;
			}
			else {
				foreach(Node child in node.Nodes) Node_UndoSort(child, selectedNodes);
			}
			// The node's row is re-added after its subtree, because rows are only final once the
			// children are restored.
			if(selectedNodes != null && selectedNodes.Contains(node)) Treeview.PaintState.AddValue(node.Row);
		}

		/// <summary>
		/// Makes the current (sorted) order of <see cref="Nodes"/> the order restored by <see cref="UndoSort"/>, recursively.
		/// </summary>
		public void FreezeSortResult() {
			if(childNodes != null) if(childNodes.Count > 0) Node_FreezeSortResult();
		}

		private void Node_FreezeSortResult() {
			// The current order becomes the order that UndoSort restores, recursively.
			if(unsortedChildNodesCopy == null) EnableSortUndo();
			else {
				unsortedChildNodesCopy.Clear();
				unsortedChildNodesCopy.AddRange(childNodes);
			}

			for(int i = childNodes.Count - 1; i >= 0; i--) {
				Node node = childNodes[i];
				if(node.childNodes != null) if(node.childNodes.Count > 0) node.Node_FreezeSortResult();
			}
		}
		#endregion

		#region Control Containers
		internal void AddControlContainer(ControlContainer container) {
			if(ControlContainers == null) ControlContainer_Collection(new ContainerCollection());

			if(!ControlContainers.Contains(container)) {
				ControlContainers.Add(container);

				// Container updates are forwarded as Content changes; RemoveControlContainer
				// unsubscribes.
				container.evOnUpdate += OnContentChanged;
				OnContentChanged();
				// Hides and unparents every container in the collection, not only the new one.
				Node_ReleaseControlContainers(eNodeChangeType.Attach);
			}
		}

		internal void RemoveControlContainer(ControlContainer container) {
			if(ControlContainers != null) {
				container.evOnUpdate -= OnContentChanged;

				Node_ReleaseControlContainers(eNodeChangeType.Detach);

				ControlContainers.Remove(container);
				OnContentChanged();
			}
		}
		#endregion

		#region Flashing and Invalidation
		/// <summary>
		///   Makes the node blink by toggling its selection.
		///   Default params will be used: flashCount = 2, delay = 300, selectAfter keeps the current selection.
		/// </summary>
		public void Flash() { Flash(2, 300, IsSelected); }

		/// <summary>
		///   Makes the node blink by toggling its selection.
		/// </summary>
		/// <param name="flashCount">The node selection will toggle <paramref name="flashCount" /> * 2 times.</param>
		/// <param name="delay">The delay between toggles in milliseconds.</param>
		/// <param name="selectAfter">Does the node remain selected or deselected after flashing?</param>
		public void Flash(int flashCount, int delay, bool selectAfter) {
			Node_EnsureRealNodeIsRealNode();

			bool HideSelection = false;

			if(Selectable) {
				FlexibleTreeView treeview = Treeview;
				bool isFocused = treeview.Focused;

				if(!isFocused) {
					// When the treeview is unfocused, selection hiding is turned off for the flash
					// and restored afterwards.
					HideSelection = treeview.Options.Selection.HideSelection;

					treeview.Options.Selection.HideSelection = false;
				}

				// Blocks the calling thread. Example: the defaults 2 and 300 give 4 toggles and
				// about 1200 ms of sleeping.
				for(int i = 0; i < flashCount * 2; i++) {
					treeview.BeginUpdate();

					if(IsSelected) Deselect(); else Select(false);

					treeview.FullRepaint();

					treeview.EndUpdate();

					treeview.Refresh();
					System.Threading.Thread.Sleep(delay);
				}

				treeview.BeginUpdate();

				if(selectAfter) Select(false); else Deselect();

				if(!isFocused) treeview.Options.Selection.HideSelection = HideSelection;

				treeview.FullRepaint();

				treeview.EndUpdate();

				treeview.Refresh();
			}
		}

		/// <summary>
		///   Refreshes the bounds of the node in the treeview.
		/// </summary>
		public void Invalidate() {
			if(IsAttached) Treeview.RefreshNodeBounds(this, false);
		}
		#endregion

		#region Nodes Visibility
		/// <summary>
		/// Re-evaluates the visibility of the node and switches it, if needed.
		/// </summary>
		/// <param name="includeChildren">Should child nodes be included in the operation.</param>
		public void InvalidateVisibility(bool includeChildren = false) {
			if(IsAttached || IsTreeRoot) {
				Treeview.BeginUpdate();

				Node_RefreshVisibility(includeChildren);

				Treeview.EndUpdate();
			}
		}

		private void Node_RefreshVisibility(bool includeChildren) {
			FlexibleTreeView treeView = Treeview;

			// The Filtering state flag is set while visibility is re-evaluated and removed
			// afterwards.
			treeView.AddStateFlags(UpdateFlags.Filtering);

			if(includeChildren) Node_InvalidateVisibility(treeView, this);

			else Node_InvalidateVisibility(treeView);

			treeView.RemoveStateFlags(UpdateFlags.Filtering);
		}

		private void Node_InvalidateVisibility(FlexibleTreeView treeView) {
			if(!IsTreeRoot) {
				var isVisible = IsNodeVisible(treeView);

				SwitchVisibility(isVisible);
			}
		}

		private void Node_InvalidateVisibility(FlexibleTreeView treeView, Node node) {
			node.Node_InvalidateVisibility(treeView);

			if(node.childNodes == null) return;

			// The visible and hidden children are listed first, because switching moves nodes
			// between the two lists.
			var children = new List<Node>(node.childNodes);
			children.AddRange(node.childNodes.Filtered);

			foreach(var child in children) Node_InvalidateVisibility(treeView, child);
		}

		/// <summary>
		/// Sets node visibility to isVisible.
		/// </summary>
		/// <param name="isVisible">Should the node be visible?</param>
		public void SwitchVisibility(bool isVisible) {
			if(IsTreeRoot) return;

			if(isVisible) {
				if(!IsVisible) {
					// The Filtered bit makes InsertItem accept a parent the node already has and
					// skip the Attach visibility refresh.
					properties[Bit_Filtered] = true;
					NodeCollection nodes = RealParent.Nodes;
					// Remove returns the position stored on hiding. It is clamped because siblings
					// may have been removed since. Example: stored 5 with 3 children gives 3.
					int index = nodes.Filtered.Remove(this);
					if(index > nodes.Count) index = nodes.Count;
					nodes.Insert(index, this);
					properties[Bit_Filtered] = false;
				}
			}
			else {
				if(IsVisible) {
					properties[Bit_Filtered] = true;
					// The position is recorded before Detach. With the bit set, DetachChild keeps
					// RealParent and Root.
					RealParent.Nodes.Filtered.Add2(this, Index);
					Detach();
					properties[Bit_Filtered] = false;
				}
			}
		}

		/// <summary>
		///   Determines whether the current node might be visible and included in its parent's <see cref="Nodes"/>.
		///   <para>
		///     If the treeview does not filter nodes, the node is visible.
		///   </para>
		///   <para>
		///     Then the <see cref="Visible"/> and <see cref="VisibilityFilter"/> is used.
		///     If both are null, the result is given by the treeview's method
		///     <see cref="QuataVik.FlexibleTreeView.FlexibleTreeView.IsNodeVisible"/>
		///   </para>
		/// </summary>
		/// <param name="treeView">The <see cref="FlexibleTreeView"/> instance to check.</param>
		/// <returns>Whether the current node is visible.</returns>
		protected internal virtual bool IsNodeVisible(FlexibleTreeView treeView) {
			// Checked in priority order: no filtering, then Visible, then VisibilityFilter, then
			// the treeview.
			if(treeView.FilterMode == eNodeFilterMode.Disabled) return true;

			if(Visible != null) return Visible.Value;

			if(VisibilityFilter != null) return VisibilityFilter(this);

			return treeView.IsNodeVisible(this);
		}
		#endregion

		#region Node Collection

		/// <summary>
		///   Represents the collection of child <see cref="Node" />s.
		/// </summary>
		[Serializable]
		public class NodeCollection: Collection<Node> {
			#region Fields

			/// <summary>
			/// Reparenting is set while a moving node leaves its old parent, so its Root is not
			/// cleared in between. Reordering keeps MoveItem's internal insert and remove out of
			/// the undo snapshot.
			/// </summary>
			private const ulong Bit_Reparenting = 1ul;
			private const ulong Bit_Reordering = 2ul;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly Node owner;
			/// <summary>
			/// While above zero, inserts and removes only change the list: no reparenting, root
			/// change or attach/detach events.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int suspendCount;
			/// <summary>
			/// While above zero, the index cache is not maintained incrementally. The outermost
			/// operation clears it on exit.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int cacheLockCount;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)] private NodeFilteredCollection notVisibleChildNodes;
			/// <summary>
			/// Mirrors Count == 0; updated after every insert and remove.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool isEmpty = true;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly BitFlags behaviors = new BitFlags(0ul);
			[DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly Dictionary<Node, int> IndexCache = new Dictionary<Node, int>();

			#endregion

			#region Constructors

			/// <summary>
			///   Initializes a new instance of the <see cref="NodeCollection" /> class.
			/// </summary>
			/// <param name="owner">The <see cref="Node" /> to which instance of this collection belongs to.</param>
			public NodeCollection(Node owner) { this.owner = owner; }
			#endregion

			#region Properties
			public NodeFilteredCollection Filtered { get { return notVisibleChildNodes ?? (notVisibleChildNodes = new NodeFilteredCollection()); } }
			#endregion

			#region Methods
			internal int IndexOfCached(Node node) {
				int index;
				if(!IndexCache.TryGetValue(node, out index)) {
					index = IndexOf(node);
					// Entries are added on first lookup and kept valid by OnItemInserted and
					// OnItemRemoved.
					IndexCache.Add(node, index);
				}
				return index;
			}

			protected override void ClearItems() {
				// With no visible children, only the hidden ones are cleared.
				if(isEmpty) { ClearFilteredItems(); return; }

				cacheLockCount++;

				if(suspendCount == 0) {
					owner.Node_EvOnUpdate(eNodeChangeType.ClearChildrenNodes, true);

					owner.Treeview?.ClearRowCache();

					// Children are removed from the end with suspendCount raised, so RemoveAt
					// takes the raw path. One ClearChildrenNodes pair is raised instead of a
					// Detach per child.
					suspendCount++;

					int i;
					Node node;

					while(!isEmpty) {
						i = Count - 1; node = this[i];
						RemoveAt(i);

						node.Node_RealParent(null);
						node.Node_Root_Changed();
					}

					suspendCount--;

					owner.unsortedChildNodesCopy = null;
					owner.Node_EvOnUpdate(eNodeChangeType.ClearChildrenNodes, false);
				}
				else {
					while(!isEmpty) RemoveAt(0);

					owner.unsortedChildNodesCopy = null;
				}
				if(--cacheLockCount == 0) IndexCache.Clear();
			}

			private void ClearFilteredItems() {
				if(notVisibleChildNodes == null || notVisibleChildNodes.Count == 0) return;

				var treeview = owner.Treeview;
				treeview?.BeginUpdate();

				Node[] nodes = Filtered.ToArray();
				Filtered.Clear();

				// -1 tells DetachChild the node is not in the visible list.
				foreach(var n in nodes) DetachChild(n, -1);
				treeview?.EndUpdate();
			}

			private void OnItemInserted(int index, Node node) {
				isEmpty = Count == 0;
				if(cacheLockCount != 0 || IndexCache.Count == 0) return;

				// Appending leaves the other indexes valid, so only the new one is stored; any
				// other insert clears the cache.
				if(index == Count - 1) IndexCache[node] = index;
				else IndexCache.Clear();
			}

			private void OnItemRemoved(int index, Node node) {
				isEmpty = Count == 0;
				if(cacheLockCount != 0 || IndexCache.Count == 0) return;
				
				// After the removal, index >= Count means the node was last, so the other entries
				// stay valid.
				if(index >= Count) IndexCache.Remove(node);
				else IndexCache.Clear();
			}

			protected override void InsertItem(int index, Node node) {
				ArgumentChecks.RequireNotNull(node, nameof(node));

				// Raw insert used by suspended operations: RealParent is not changed and no events
				// are raised.
				if(suspendCount > 0) {
					base.InsertItem(index, node);

					if(owner.unsortedChildNodesCopy != null) if(!behaviors[Bit_Reordering]) owner.unsortedChildNodesCopy.Add(node);

					OnItemInserted(index, node);
					return;
				}

				if(!node.CanMoveToParent(owner)) throw new NodeMovementException();

				Node oldParent = node.RealParent;
				// Re-inserting into the same parent is ignored unless SwitchVisibility is showing
				// the node. Use MoveItem or Index to reorder.
				if(oldParent == owner && !node.IsFilteredOut()) return;

				var treeview = owner.Treeview;

				treeview?.BeginUpdate();

				if(oldParent != null && oldParent != owner) {
					behaviors[Bit_Reparenting] = true;

					// The ClearSelection state stays set until the attach completes below.
					if(treeview != null) treeview.Values[StateKey.ClearSelection] = true;

					oldParent.Nodes.RemoveNode(node);

					behaviors[Bit_Reparenting] = false;
				}

				// RealParent is set before the insert, and Root after it, so the Attach handlers
				// see a fully attached node.
				node.Node_RealParent(owner);

				base.InsertItem(index, node);

				OnItemInserted(index, node);

				if(owner.unsortedChildNodesCopy != null && !behaviors[Bit_Reordering]) owner.unsortedChildNodesCopy.Add(node);

				node.Node_Root_Changed();
				node.Node_EvOnUpdate(eNodeChangeType.Attach, false);

				if(treeview != null) {
					treeview.Values[StateKey.ClearSelection] = false;
					treeview.EndUpdate();
				}
			}

			internal void RemoveNode(Node node) {
				// A node not in the visible list may be a hidden child. It is dropped from
				// Filtered and detached with -1.
				if(!Remove(node)) {
					node.RemoveFromView();

					DetachChild(node, -1);
				}
			}

			protected override void RemoveItem(int index) {
				var node = this[index];

				// During a hide the node is already in Filtered with the bit set, so it stays
				// there.
				node.RemoveFromView();

				if(suspendCount > 0) {
					base.RemoveItem(index);

					if(owner.unsortedChildNodesCopy != null) if(!behaviors[Bit_Reordering]) owner.unsortedChildNodesCopy.Remove(node);

					OnItemRemoved(index, node);
				}
				else DetachChild(node, index);
			}

			internal void DetachChild(Node node, int index) {
				var treeview = owner.Treeview;

				treeview?.BeginUpdate();

				// The before-event is raised while the node is still in the list.
				node.Node_EvOnUpdate(eNodeChangeType.Detach, true);

				if(index != -1) {
					base.RemoveItem(index);
					OnItemRemoved(index, node);
				}

				if(owner.unsortedChildNodesCopy != null && !behaviors[Bit_Reordering]) owner.unsortedChildNodesCopy.Remove(node);

				// Captured because Node_Root_Changed may clear the node's Root before the
				// after-event is sent.
				var rootnode = node.Root;

				// False only during a hide: the node keeps RealParent and Root so it can be shown
				// again.
				bool detach = node.IsVisible || !node.IsFilteredOut();

				if(detach) node.Node_RealParent(null);

				if(rootnode != null) {
					// Skipped while reparenting, because InsertItem sets the new Root right after.
					if(detach && !behaviors[Bit_Reparenting]) node.Node_Root_Changed();

					rootnode.evOnNodeUpdate?.Invoke(new NodeChangeEventArgs2(node, eNodeChangeType.Detach, false, null));
					node.OnChanged(eNodeChangeType.Detach, false);
				}

				treeview?.EndUpdate();
			}

			protected override void SetItem(int index, Node item) {
				ArgumentChecks.RequireNotNull(item, nameof(item));

				// Holds the cache unchanged across the overridden RemoveAt and InsertItem. The new
				// item is therefore fully attached.
				cacheLockCount++;

				var node = this[index]; var row = node.Row;

				RemoveAt(index);
				InsertItem(index, item);

				if(--cacheLockCount == 0) {
					if(IndexCache.Count > 0) IndexCache.Remove(node);
					if(row > 0 && owner.Treeview != null) owner.Treeview.nodeControlsById[row] = item;
				}
			}

			/// <summary>
			///   Inserts an element into the <see cref="Node.NodeCollection" /> at the specified index.
			/// </summary>
			/// <param name="index">The zero-based index at which node should be inserted.</param>
			/// <param name="node">The node to insert.</param>
			/// <param name="keepSelection">Keeps selection of the node rows.</param>
			public void Insert(int index, Node node, bool keepSelection) {
				// Plain insert unless the selection is kept within one tree that has a selection.
				if(!keepSelection || owner.Treeview != node.Treeview ||
					owner.Treeview == null || !node.IsAttached || !node.Treeview.HasSelection) {
					base.Insert(index, node);
					return;
				}

				FlexibleTreeView treeView = owner.Treeview;

				try {
					treeView.BeginUpdate();

					if(!owner.Expanded) {
						// Under a collapsed owner no rows are visible, so there is no selection to
						// restore.
						this.Insert(index, node);
						treeView.FullRepaint();
						return;
					}

					treeView.PaintState.BeginBatch();
					int firstRow, lastRow;
					// The rows are collected before the insert because inserting shifts them.
					List<int> rows = treeView.CollectExpandedRows(node, out firstRow, out lastRow);
					treeView.AddStateFlags(UpdateFlags.ClearSelectionBeforeOperation);
					base.Insert(index, node);
					treeView.RemoveStateFlags(UpdateFlags.ClearSelectionBeforeOperation);
					treeView.RestoreRowSelection(rows, node, firstRow, lastRow);
					treeView.PaintState.EndBatch();
					treeView.FullRepaint();
				}
				finally {
					treeView.EndUpdate();
				}
			}

			internal void MoveItem(Node node, int newIndex, bool withSelection) {
				// Null or non-member nodes throw ArgumentException.
				if(node == null || !Contains(node)) throw new ArgumentException(nameof(node));

				var count = Count;
				if(count <= 1) return;

				// newIndex is an insertion position counted before removal, clamped to 0..Count.
				if(newIndex > count) newIndex = count;
				if(newIndex < 0) newIndex = 0;

				int index = this.IndexOf(node);
				int oldIndex = index;

				if(index == newIndex || index == newIndex - 1) return;

				int rowOld = node.Row;
				int delta = newIndex - index;
				// children is the number of rows the node occupies: itself plus its expanded
				// descendants.
				int children = node.ExpandedChildrenCount + 1, low, high;

				if(newIndex < index) {
					// Moving up: the node takes the offset of the sibling at newIndex, and the
					// siblings it passes shift down by children. Example: A 0, B 1, C 2 with C to
					// 0 gives C 0, A 1, B 2.
					low = newIndex + 1;
					high = index;
					node.rowIndex = this[newIndex].rowIndex;
					// The insert at a lower position pushes the old entry one place right.
					index++;
				}
				else {
					low = index;
					high = newIndex - 2;
					if(newIndex == count) {
						var lastNode = this[count - 1];
						// Moving down: the passed siblings shift up by children. Example: A 0, B
						// 1, C 2 with A to 3 gives A = 2 - 1 + 0 + 1 = 2, B 0, C 1.
						node.rowIndex = lastNode.rowIndex - children + lastNode.ExpandedChildrenCount + 1;
					}
					else {
						node.rowIndex = this[newIndex].rowIndex - children;
					}
					children *= -1;
				}

				// The insert and removal below take the raw path, so no detach or attach events
				// are raised.
				suspendCount++;

				try {
					behaviors[Bit_Reordering] = true;

					try {
						IndexCache.Remove(node);
						base.Insert(newIndex, node);
						RemoveAt(index);
					}
					finally {
						behaviors[Bit_Reordering] = false;
					}

					while(low <= high) {
						this[low].rowIndex += children;
						low++;
					}
				}
				finally {
					suspendCount--;
				}

				if(node.IsAttached) {
					FlexibleTreeView treeview = owner.Treeview;

					treeview.ClearRowCache();

					// -1 means the node sat under a collapsed ancestor, so only the index change
					// is reported.
					if(rowOld != -1) {
						int rowNew = node.Row;

						treeview.SetRowState(rowOld, rowNew, node.ExpandedChildrenCount);

						if(withSelection) node.Root.evOnNodeUpdate?.Invoke(new IndexChangeArgs(node, false, rowNew - delta, oldIndex, rowNew, newIndex));
					}
					else if(withSelection) treeview.OnNodeIndexChanged(node, oldIndex, newIndex);
				}
			}

			internal bool PassesFilter(Node node) {
				// True when the node is held in the hidden list.
				if(notVisibleChildNodes == null) return false;
				return notVisibleChildNodes.Contains(node);
			}
			#endregion
		}
		#endregion
	}
}
