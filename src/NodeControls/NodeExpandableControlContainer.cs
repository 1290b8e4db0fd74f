/*
 * Fills the custom area of an expandable node control with a hosted control, read as a
 * ControlContainer from the node field named by ContainerFieldName. Measuring uses the control's
 * size only when the container keeps its control for that node, and otherwise yields an empty
 * area; drawing hands rendering to the container. A node without such a container gets an empty
 * area and draws nothing there.
 */
namespace QuataVik.FlexibleTreeView.NodeControls
{
    using System.Diagnostics;
    using System.Drawing;
    using QuataVik.FlexibleTreeView.Controls.ControlContainer;
    using QuataVik.FlexibleTreeView.Drawing;
    using QuataVik.FlexibleTreeView.Nodes;

    public class NodeExpandableControlContainer : ExpandableControl
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ContainerFieldName = ResourceStrings.Get(-552951433);
        public NodeExpandableControlContainer()
        {
        }

        public string ContainerFieldName
        {
            get
            {
                return _ContainerFieldName;
            }
            set
            {
                _ContainerFieldName = value;
            }
        }
        /// <summary>
        /// The field name is serialized only when it differs from its initial default.
        /// </summary>
        private bool ShouldSerializeContainerFieldName()
        {
            return ContainerFieldName != ResourceStrings.Get(-552951433);
        }

        protected override Size MeasureCustomArea(Node node, DrawContext context)
        {
            ControlContainer container = GetValue<ControlContainer>(node, ContainerFieldName);
            if (container != null)
            {
                // Unlike NodeControlContainer, no preferred size is proposed; the control's
                // current size is used as is.
                if (container.KeepControl(node, context))
                    return container.Control.Size;
            }
            return Size.Empty;
        }
        protected override void DrawCustomArea(Node node, DrawContext context)
        {
            ControlContainer container = GetValue<ControlContainer>(node, ContainerFieldName);
            if (container != null) container.RenderControl(node, context);
        }
    }
}
