using QuataVik.FlexibleTreeView.Text;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace QuataVik.FlexibleTreeView.Nodes {

	/// <summary>
	/// Represents a unique path to a node. Node path is invalidated
	/// when the tree structure in modified.
	/// </summary> 
	public sealed class NodePath {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Node[] fullpath;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool cuthead;

		[SuppressMessage("Style", "IDE1006:Stili di denominazione", Justification = "<In sospeso>")]
		public static readonly NodePath Empty = new NodePath();

		/// <summary>
		/// Initializes a new instance of the <see cref="NodePath"/> class.
		/// </summary>
		public NodePath() {
			SetFullPath(Array.Empty<Node>());
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NodePath"/> class.
		/// </summary>
		public NodePath(Node node) {
			// Slots are filled from this node up its parent chain, each at its own level. Example:
			// a node at level 2 gives an array of 3, with itself at [2] and the root at [0].
			int level = node.Level;
			SetFullPath(new Node[level +1]);
			Node parent = node;
			while(parent != null) {
				FullPath[level] = parent;
				parent = parent.Parent;
				level--;
			}
		}

		/// <summary>
		/// Gets the full path to the node, including a root treeview node.
		/// </summary>
		public Node[] FullPath => fullpath;

		void SetFullPath(Node[] value) => SetFullPath(this, value);

		void SetFullPath(NodePath that, Node[] value) =>
			that.fullpath = value;

		/// <summary>
		/// Gets the parental path of nodes, excluding the last node.
		/// </summary>
		public Node[] Parents {
			get {
				if (cuthead) {
					return FullPath;
				}
				return GetParents(this, -1);
			}
		}

		/// <summary>
		/// Gets the number of nodes in the path.
		/// </summary>
		public int Length =>
			FullPath.Length;

		/// <summary>
		/// Gets the first node in the path.
		/// </summary>
		public Node FirstNode {
			get {
				// An empty path has no first node, so this returns null instead of throwing.
				if (Length <= 0) {
					return null;
				}
				return FullPath[0];
			}
		}

		/// <summary>
		/// Gets the node at <paramref name="index"/> in the path.
		/// </summary>
		/// <param name="index">The index.</param>
		public Node this[int index] {
			get {
				if (index < 0 || index >= Length) {
					throw new ArgumentOutOfRangeException(nameof(index));
				}
				return FullPath[index];
			}
		}

		/// <summary>
		/// Determines whether this path is empty.
		/// </summary>
		public bool IsEmpty() =>
			Length == 0;

		/// <summary>
		/// Removes the last node in the path.
		/// </summary>
		public void RemoveLast() {
			// Removing from an empty path is a no-op.
			if (Length < 1) {
				return;
			}
			SetFullPath(this, GetParents(this, -1));
			// Marks that the stored array has already been cut back by one node.
			cuthead = true;
		}

		static Node[] GetParents(NodePath thiz, int shrink) {
			// A path of zero or one node has no parents, so an empty array is returned.
			if (thiz.Length <= 1) {
				return Array.Empty<Node>();
			}
			// The result is a copy of the first Length + shrink nodes. Example: a path of 4 with
			// shrink -1 yields its first 3 nodes.
			Node[] parents = new Node[thiz.Length + shrink];
			for (int i = 0; i < thiz.Length + shrink; i++) {
				parents[i] = thiz.FullPath[i];
			}
			return parents;
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString() {

			if (Length == 0) {
				return string.Empty;
			}
			var tv = FullPath[0].Treeview;
			// With no tree view there is no separator, so the text is empty.
			if (tv == null) {
				return string.Empty;
			}
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < Length; i++) {
				if (sb.Length > 0) {
					sb.Append(tv.PathSeparator);
				}
				sb.Append(FullPath[i]);
			}
			return sb.ToString();
		}
	}
}
