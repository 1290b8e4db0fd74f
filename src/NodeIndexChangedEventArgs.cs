namespace QuataVik.FlexibleTreeView
{
    using QuataVik.FlexibleTreeView.Events.Nodes;
    using QuataVik.FlexibleTreeView.Nodes;

    /// <summary>
    /// Represents the arguments of the NodeIndexChanged event
    /// </summary>
    public class NodeIndexChangedEventArgs : NodeEventArgs
    {
        /// <summary>
        /// Both indexes are fixed at construction. There are no public setters, so handlers cannot
        /// alter them.
        /// </summary>
        private int oldIndex;
        private int newIndex;

        internal NodeIndexChangedEventArgs(Node node, int oldIndex, int newIndex) : base(node)
        {
            this.SetOldIndex(oldIndex);
            this.SetNewIndex(newIndex);
        }

        /// <summary>
        /// The old index of the node
        /// </summary>
        public int OldIndex
        {
            get { return this.oldIndex; }
        }

        private void SetOldIndex(int value)
        {
            this.oldIndex = value;
        }

        /// <summary>
        /// The new index of the node
        /// </summary>
        public int NewIndex
        {
            get { return this.newIndex; }
        }

        private void SetNewIndex(int value)
        {
            this.newIndex = value;
        }
    }
}
