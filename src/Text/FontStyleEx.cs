using System;
using System.ComponentModel;
using System.Drawing;

namespace QuataVik.FlexibleTreeView.Text
{
    /// <summary>
    /// Represents FontStyle of <see cref="TextElement"/>.
    /// </summary>
    public class FontStyleEx
    {
        /// <summary>
        /// Raised only when the style flags actually change. Changing Weak does not raise it,
        /// though it alters CombineStyle's result.
        /// </summary>
        internal Action<FontStyleEx> StyleChanged;
        private FontStyle _style = FontStyle.Regular; bool _weak = true;

        internal FontStyleEx() { }
        /// <summary>
        /// Setting the style here raises no StyleChanged, since no handler can be attached yet.
        /// </summary>
        internal FontStyleEx(FontStyle style) { _style = style; }

        /// <summary>
        /// Gets or sets a value indicating whether to apply only the enabled parts of this style or replace the final text style entirely.
        /// </summary>
        [Description("Gets or sets a value indicating whether to apply only the enabled parts of this style or replace the final text style entirely.")]
        [DefaultValue(true)]
        public bool Weak { get { return _weak; } set { _weak = value; } }

        /// <summary>
        /// Gets or sets an <see cref="FontStyle"/> enumeration that contains information about the text style.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FontStyle Style
        {
            get { return _style; }
            set
            {
                // Assigning the current value raises no event.
                if (_style != value)
                {
                    _style = value;
                    FireFontStyleChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the font style is bold.
        /// </summary>
        [Description("Gets or sets a value indicating whether the font style is bold.")]
        [DefaultValue(false)]
        public bool Bold
        {
            get { return (_style & FontStyle.Bold) == FontStyle.Bold; }
            set
            {
                // The bit is set or cleared only when it differs, so repeated assignments raise no
                // event.
                if (Bold != value)
                {
                    if (value) _style |= FontStyle.Bold; else _style &= ~FontStyle.Bold;
                    FireFontStyleChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the font style is italic.
        /// </summary>
        [Description("Gets or sets a value indicating whether the font style is italic.")]
        [DefaultValue(false)]
        public bool Italic
        {
            get { return (_style & FontStyle.Italic) == FontStyle.Italic; }
            set
            {
                if (Italic != value)
                {
                    if (value) _style |= FontStyle.Italic; else _style &= ~FontStyle.Italic;
                    FireFontStyleChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the font style is underlined.
        /// </summary>
        [Description("Gets or sets a value indicating whether the font style is underlined.")]
        [DefaultValue(false)]
        public bool Underline
        {
            get { return (_style & FontStyle.Underline) == FontStyle.Underline; }
            set
            {
                if (Underline != value)
                {
                    if (value) _style |= FontStyle.Underline;
                    else _style &= ~FontStyle.Underline;
                    FireFontStyleChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the font style has a strikeout.
        /// </summary>
        [Description("Gets or sets a value indicating whether the font style has a strikeout.")]
        [DefaultValue(false)]
        public bool Strikeout
        {
            get { return (_style & FontStyle.Strikeout) == FontStyle.Strikeout; }
            set
            {
                if (Strikeout != value)
                {
                    if (value) _style |= FontStyle.Strikeout;
                    else _style &= ~FontStyle.Strikeout;
                    FireFontStyleChanged();
                }
            }
        }

        private void FireFontStyleChanged()
        {
            // With no handler attached, a change is stored silently.
            if (StyleChanged != null) StyleChanged(this);
        }

        internal FontStyle CombineStyle(FontStyle baseStyle)
        {
            // A weak style is ORed onto the base, so it can add flags but never clear one. A
            // strong style replaces the base. Example: base Bold with Italic gives Bold|Italic
            // when weak and Italic alone when not.
            return Weak ? baseStyle | Style : Style;
        }

        internal bool IsNeutral()
        {
            // Regular is the zero flag, so a weak Regular style returns the base unchanged from
            // CombineStyle and has no effect.
            return Style == FontStyle.Regular && Weak;
        }
    }
}
