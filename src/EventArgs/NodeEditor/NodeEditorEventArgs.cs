using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using EditControls;
    using NodeControls;

    public class NodeEditorEventArgs : NodeControlEventArgs {
        public readonly IEditorControl Editor;

        internal NodeEditorEventArgs(Node node, NodeControl nodeControl, IEditorControl p_Editor) : base(node, nodeControl) {
            Editor = p_Editor;
        }
    }

}
