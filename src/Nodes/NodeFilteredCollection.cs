/*
 * Maps each node to a stored virtual row index and enumerates the nodes in the dictionary's key
 * order. Nodes enter through Add2 with an explicit row, and IndexOf reads that row back. Remove
 * deletes a node and lowers the row of later entries by one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace QuataVik.FlexibleTreeView.Nodes {
	public partial class NodeFilteredCollection : IEnumerable<Node> {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly IDictionary<Node, int> rows = new Dictionary<Node, int>();

		public NodeFilteredCollection() {
		}

		public int Count => rows.Count;

		IEnumerator IEnumerable.GetEnumerator() =>
			GetEnumerator();
		
		public IEnumerator<Node> GetEnumerator() =>
			GetNodes().GetEnumerator();

		internal IEnumerable<Node> GetNodes() =>
			rows.Keys;

		internal Node[] ToArray() {
			var nodes = new Node[rows.Count];
			rows.Keys.CopyTo(nodes, 0);
			return nodes;
		}

		internal void Clear() =>
			rows.Clear();

		/// <summary>
		/// Uses the dictionary indexer, so a node that is not present throws KeyNotFoundException;
		/// call Contains first when unsure.
		/// </summary>
		internal int IndexOf(Node node) =>
			rows[node];

		[SuppressMessage("Style", "IDE0019:Ispeziona stile code", Justification = "<In sospeso>")]
		internal bool Contains(Node node) {
			bool included = rows.ContainsKey(node);
			return included;
		}

		internal void Add2(Node node, int virtual_row_index) =>
			rows.Add(node, virtual_row_index);

		internal int Remove(Node node) {
			var row = rows[node];
			ShiftDecRows(node, row);
			rows.Remove(node);
			return row;
		}

		void ShiftDecRows(Node start, int row) {

			bool found = false;
			IDictionary<Node, int> shifts = null;
			// Entries are enumerated up to and including start and skipped; after that, each entry
			// whose row is at least the removed row is collected, and all are decremented after
			// the loop, because a dictionary cannot be changed while it is enumerated.
			foreach (var kvp in rows) {
				if (!found) {
					found = kvp.Key == start;
					continue;
				}
				if ( kvp.Value >= row) {
					if (shifts == null) {
						shifts = new Dictionary<Node, int>(Count/2);
					}
					shifts.Add(kvp);
				}
			}
			if (shifts != null) {
				foreach (var kvp in shifts) {
					rows[kvp.Key] = kvp.Value - 1;
				}
			}
		}
	}
}
