/*
 * Draws the expand/collapse glyph for a node through the theme manager and toggles expansion on a
 * left mouse press. Its IsInternal, StaticContent and Wrap getters return fixed values, and its
 * handler for control changes keeps it visible and always shown.
 */
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events.Treeviews;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    public class NodePlusMinus : NodeControl
    {
        public NodePlusMinus()
            : base()
        {
            Padding = new Padding(0);
            SetFlag(EditFlag.Internal, true);
        }

        public sealed override bool IsInternal
        {
            get { return true; }
            // The setter still passes the value to the base, but the getter ignores it and always
            // returns true.
            set { base.IsInternal = value; }
        }

        protected internal sealed override bool StaticContent
        {
            get { return true; }
            set { base.StaticContent = value; }
        }

        public sealed override bool Wrap
        {
            // The getter always returns false, so this control never wraps whatever was assigned.
            get { return false; }
            set { base.Wrap = value; }
        }

        private static eVisualElement GetVisualElement(Node node)
        {
            // The glyph depends only on the node's Expanded state, which MouseDown flips.
            return (node.Expanded) ? eVisualElement.PlusMinusExpanded : eVisualElement.PlusMinusCollapsed;
        }

        protected override Size MeasureSize(Node node, DrawContext context)
        {
            return context.Treeview.ThemeManager.MeasureVisualElement(GetVisualElement(node), context);
        }

        protected internal override void Draw(Node node, DrawContext context)
        {
            var oldEnabledState = context.IsEnabled;

            // The glyph is drawn as enabled even for a disabled context, and the previous enabled
            // state is restored right after drawing.
            context.IsEnabled = true;

            context.Treeview.ThemeManager.DrawVisualElement(node, GetVisualElement(node), context, ref context.ObjectContentFullBounds);

            context.IsEnabled = oldEnabledState;
        }

        protected internal override void MouseDown(MouseActionArgs args, DrawContext context)
        {
            if (args.Button == MouseButtons.Left)
            {
                args.Node.Expanded = !args.Node.Expanded;
                // Only a left button press toggles expansion and marks the event handled; other
                // buttons pass through.
                args.Handled = true;
            }
        }

        protected internal override void MouseDoubleClick(MouseActionArgs args)
        {
            // Marking double clicks handled keeps a fast second click on the glyph from being
            // handled further as a node double click.
            args.Handled = true;
        }

        protected internal override void OnControlChanged(eNodeControlChangeType changeType)
        {
            if (changeType == eNodeControlChangeType.Visible)
            {
                // A visibility change is undone by setting the control visible again, so it can't
                // be hidden this way.
                Visible = true;
            }
            else if (changeType == eNodeControlChangeType.Visibility)
            {
                // Likewise, any visibility mode change is reset to Always; all other change types
                // go to the base handler.
                Visibility = Enums.eObjectVisibility.Always;
            }
            else
            {
                base.OnControlChanged(changeType);
            }
        }
    }
}
