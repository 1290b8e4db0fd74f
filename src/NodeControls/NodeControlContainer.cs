/*
 * Displays a hosted control inside a node, taking a ControlContainer from the node's bound data
 * field. Measuring asks the container whether to keep its control for this node and, if so, sizes
 * the node area from that control; drawing hands rendering to the container. A node whose field
 * holds no ControlContainer gets an empty size and draws nothing.
 */
namespace QuataVik.FlexibleTreeView.NodeControls
{
    using System.Drawing;
    using QuataVik.FlexibleTreeView.Nodes;
    using QuataVik.FlexibleTreeView.Drawing;
    using QuataVik.FlexibleTreeView.Controls.ControlContainer;

    public class NodeControlContainer : BindableControl
    {
        public NodeControlContainer()
        {
            DataFieldName = ResourceStrings.Get(-552951433);
            // The measured size follows a hosted control rather than fixed content, so it is
            // marked volatile.
            VolatileSize = true;
        }

        protected override bool ShouldSerializeDataFieldName()
        {
            // The field name is written out only when it differs from the default set in the
            // constructor.
            return DataFieldName != ResourceStrings.Get(-552951433);
        }

        protected override Size MeasureSize(Node node, DrawContext context)
        {
            ControlContainer container = GetValue(node) as ControlContainer;
            if (container != null)
            {
                if (container.KeepControl(node, context))
                {
                    // The container is offered the available bounds first, so the control's size
                    // read next may reflect that proposal.
                    container.ProposePreferredSize(this, context.Bounds.Size);
                    if (FillFreeSpace)
                    {
                        // With FillFreeSpace the width is taken from the bounds and the height
                        // from the control: bounds 300 wide and a 120×40 control give 300×40.
                        Size size = container.Control.Size;
                        return new Size(context.Bounds.Width, size.Height);
                    }
                    return container.Control.Size;
                }
            }
            return Size.Empty;
        }

        protected internal override void Draw(Node node, DrawContext context)
        {
            ControlContainer container = GetValue(node) as ControlContainer;
            if (container != null)
                container.RenderControl(node, context);
        }
    }
}
