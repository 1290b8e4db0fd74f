/*
 * Draws a vertical colored line at the left edge of a node cell while taking no layout space,
 * since MeasureSize always reports 0 by 0. The color comes from StaticColor when set and otherwise
 * from the node's bound member, and the width comes from MarkerWidth. GetMarkerWidth and
 * GetMarkerColor are virtual, so subclasses can choose both per draw context.
 */
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    public class NodeMarker : BindableControl, IDrawPrioritizedControl
    {
        public NodeMarker()
            : base()
        {
            Padding = new Padding(0);
            SetFlag(EditFlag.DrawPriority, true);
        }

        [Category("Data"), Description("Gets or sets the marker line default color."), DefaultValue(null)]
        public Color? StaticColor
        {
            get { return _staticColor; }
            set
            {
                if (_staticColor != value)
                {
                    _staticColor = value;
                    // Clearing StaticColor to null makes the marker read its color from the node's
                    // bound member again.
                    OnContentChanged();
                }
            }
        }

        [Category("Data"), Description("Gets or sets the marker line default width in pixels."), DefaultValue(2)]
        public int MarkerWidth
        {
            get { return _markerWidth; }
            set
            {
                if (_markerWidth != value)
                {
                    _markerWidth = value;

                    // Negative widths are stored as 0, which makes Draw skip the marker.
                    if (_markerWidth < 0)
                    {
                        _markerWidth = 0;
                    }

                    OnContentChanged();
                }
            }
        }

        protected virtual int GetMarkerWidth(DrawContext context)
        {
            return MarkerWidth;
        }

        protected virtual Color? GetMarkerColor(DrawContext context)
        {
            // The bound value is used only if it is a boxed Color; any other type, or no value,
            // gives null and no line.
            return StaticColor ?? (GetValueCore(context.Node, this.DataFieldName) as Color?);
        }

        protected override Size MeasureSize(Node node, DrawContext context)
        {
            return new Size(0, 0);
        }

        protected internal override void Draw(Node node, DrawContext context)
        {
            int markerWidth = GetMarkerWidth(context);

            if (markerWidth == 0)
            {
                return;
            }

            var color = GetMarkerColor(context);

            // A missing color or a fully transparent one (alpha 0) draws nothing.
            if (!color.HasValue || !(color.Value.A > 0))
            {
                return;
            }

            Rectangle rect = context.Bounds;

            // Padding is removed from the cell bounds first, so the line starts at the inner left
            // edge.
            ApplyPaddingToRect(ref rect, add: false);

            rect.Width = markerWidth;

            // The pen width equals the marker width. GDI+ centers the pen on the line, so a width
            // of 2 covers about one pixel on each side of rect.Left.
            using (var pen = new Pen(color.Value, rect.Width))
            {
                context.Graphics.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _staticColor = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _markerWidth = 2;
    }
}
