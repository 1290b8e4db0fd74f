/*
 * Pairs a node and a node control with an IEditorControl, which is kept in a readonly field set at
 * construction.
 */
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using Components.Editors;
    using NodeControls;
    using Events.NodeControls;

    public class NodeEditorEventArgs : NodeControlEventArgs {
        public readonly IEditorControl Editor;

        internal NodeEditorEventArgs(Node node, NodeControl nodeControl, IEditorControl p_Editor) : base(node, nodeControl) {
            Editor = p_Editor;
        }
    }

}
