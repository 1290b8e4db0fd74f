/*
 * Adds a link string and its column to the node and node control held by the NodeControlEventArgs
 * base; all of them are set at construction and are read-only afterwards.
 */
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using Columns;
    using NodeControls;
    using Events.NodeControls;

    public class LinkEventArgs : NodeControlEventArgs {
        private string p_Link;
        private TreeColumn p_Column;

        internal LinkEventArgs(Node node, NodeControl nodeControl, TreeColumn column, string link) : base(node, nodeControl) {
            p_Link = link;
            p_Column = column;
        }

        public string Link {
            get { return p_Link; }
        }

        public TreeColumn Column {
            get { return p_Column; }
        }
    }

}
