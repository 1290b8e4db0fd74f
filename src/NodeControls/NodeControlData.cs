/*
 * Holds the layout measured for one node control within a node: the control, its measured size,
 * and the body and content rectangles. When no separate content rectangle is given, it equals the
 * body rectangle.
 */
namespace QuataVik.FlexibleTreeView.NodeControls
{
    using System.Diagnostics;
    using System.Drawing;

    public class NodeControlData
    {
        public readonly NodeControl Control;
        public readonly Size ControlSize;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int measuredHeight;
        public readonly Rectangle BodyBounds;
        public readonly Rectangle ContentBounds;

        internal NodeControlData(NodeControl control, Size controlSize, Rectangle bodyBounds)
        {
            Control = control;
            ControlSize = controlSize;
            BodyBounds = bodyBounds;
            ContentBounds = bodyBounds;
        }
        internal NodeControlData(NodeControl control, Size controlSize, Rectangle bodyBounds, Rectangle contentBounds)
        {
            Control = control;
            ControlSize = controlSize;
            BodyBounds = bodyBounds;
            ContentBounds = contentBounds;
        }

        public static readonly NodeControlData Empty = new NodeControlData(null, Size.Empty, Rectangle.Empty);

        /// <summary>
        /// Adds the control's vertical padding to the measured height: a height of 20 with padding
        /// 2 above and 3 below gives 25.
        /// </summary>
        internal int GetOuterHeight()
        {
            return ControlSize.Height + Control.Padding.Vertical;
        }
    }
}
