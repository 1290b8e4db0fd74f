/*
 * Holds one run of styled text: its colours, font style flags and an optional link, painted into
 * Bounds by Draw. Draw first fills a gradient background clipped to Bounds when a background
 * colour is set, then renders the text with TextRenderer into the same rectangle.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.Text.Html
{
    public class HtmlTextTag
    {
        internal HtmlTextTag()
        {
        }

        /// <summary>
        /// Copies formatting, link and Level from the given tag but leaves Text, Width and Bounds
        /// at their defaults, so a new run can inherit the style of an enclosing one.
        /// </summary>
        internal HtmlTextTag(HtmlTextTag tag)
        {
            this.ForeColor = tag.ForeColor;
            this.BackgroundColor = tag.BackgroundColor;
            this.TextStyle = tag.TextStyle;
            this.Link = tag.Link;
            this.Level = tag.Level;
        }

        public Color ForeColor;
        public Color BackgroundColor;
        public string Text;
        public eTextStyle TextStyle;
        public string Link;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Width;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Rectangle Bounds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Level;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int NextId = 1;

        /// <summary>
        /// A plain cast, so it relies on eTextStyle sharing FontStyle's numeric flag values;
        /// SetFontStyle casts back the same way.
        /// </summary>
        internal FontStyle GetFontStyle()
        {
            return (FontStyle)this.TextStyle;
        }
        internal void SetFontStyle(FontStyle style)
        {
            this.TextStyle = (eTextStyle)style;
        }

        public bool Bold
        {
            get { return (this.TextStyle & eTextStyle.Bold) == eTextStyle.Bold; }
        }
        public bool Italic
        {
            get { return (this.TextStyle & eTextStyle.Italic) == eTextStyle.Italic; }
        }
        public bool Underline
        {
            get { return (this.TextStyle & eTextStyle.Underline) == eTextStyle.Underline; }
        }

        public virtual void Draw(DrawContext context, Font font, TextFormatFlags textFormat)
        {
            // Color.Empty means no background, so nothing is filled; the clip keeps the gradient
            // inside this tag's Bounds and is restored before the text is drawn.
            if (this.BackgroundColor != Color.Empty)
            {
                context.SetClip(this.Bounds, true);
                ColorGradient gradient = new ColorGradient(this.BackgroundColor);
                GraphicsHelper.DrawRectangleGradient(context, gradient);
                context.RestoreClip();
            }
            // Windows' TextRenderer keeps the device context's text colour (black) for Color.Empty; Mono's paints it transparent.
            TextRenderer.DrawText(context.Graphics, this.Text, font,
                this.Bounds, this.ForeColor.IsEmpty ? Color.Black : this.ForeColor,
                textFormat);
        }

        internal static void ResetNextId()
        {
            NextId = 1;
        }

        internal virtual Size? GetPreferredSize(DrawContext context)
        {
            // A zero or negative Width yields null; otherwise the height is a fixed 1, so Width 40
            // gives 40x1.
            if (this.Width <= 0) return null;
            return new Size(this.Width, 1);
        }
    }
}
