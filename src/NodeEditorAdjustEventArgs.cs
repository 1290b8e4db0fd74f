/*
 * Extends editor event data with a writable EditorLocation, taken from the constructor, and a
 * Handled flag that starts false; a handler may change either.
 */
using System.Drawing;

namespace QuataVik.FlexibleTreeView {
    using Components.Editors;
    using Nodes;
    using NodeControls;

    public class NodeEditorAdjustEventArgs : NodeEditorEventArgs {
        public bool Handled;
        public Point EditorLocation;

        internal NodeEditorAdjustEventArgs(Node node, NodeControl nodeControl, IEditorControl p_Editor, Point editorLocation) : base(node, nodeControl, p_Editor) {
            EditorLocation = editorLocation;
        }
    }

}
