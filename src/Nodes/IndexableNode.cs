/*
 * Provides a node identified by a numeric Id, with equality and hashing based only on Id, so
 * distinct IndexableNode instances sharing an Id compare equal.
 */
using System.Diagnostics;

namespace QuataVik.FlexibleTreeView.Nodes
{
	public class IndexableNode : Node, IIndexable<long>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long _id;

		public virtual long Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public override bool Equals(object obj)
		{
			var node = obj as IndexableNode;
			if (node != null)
				return (this.Id == node.Id);
			return false;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}
}
