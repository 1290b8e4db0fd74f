using System;
using System.Drawing;
using System.ComponentModel;

namespace QuataVik.Drawing
{
    /// <summary>
    /// Defines the style of a text
    /// </summary>
    /// <since>5.0</since>
    public class FontStyleEx
    {
        /// <summary>
        /// Called after every real change made through Style, Bold, Italic, Underline or Strikeout,
        /// with this instance as the argument. Null means nothing is notified.
        /// </summary>
        internal Action<FontStyleEx> onChange;
        private FontStyle style;
        /// <summary>
        /// Starts true to match DefaultValue(true) on Weak.
        /// </summary>
        private bool w = true;
        // --------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="FontStyleEx"/> class.
        /// </summary>
        internal FontStyleEx()
        {
            // Regular is the empty flag set, value 0.
            this.style = FontStyle.Regular;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="FontStyleEx"/> class.
        /// </summary>
        internal FontStyleEx(FontStyle style)
        {
            this.style = style;
        }
        /// <summary>
        /// Gets or sets a value indicating whether to use only enabled style`s parts from this style or replace a text final style by this style.
        /// </summary>
        /// <since>5.0</since>
        [Description("Gets or sets a value indicating whether to use only enabled style`s parts from this style or replace a text final style by this style."),
        DefaultValue(true)]
        public bool Weak { get { return this.w; } set { this.w = value; } }
        /// <summary>
        /// Gets or sets the font style.
        /// </summary>
        /// <since>5.0</since>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FontStyle Style
        {
            get { return this.style; }
            set
            {
                // Assigning the current value raises no notification.
                if (this.style != value)
                {
                    this.style = value; this.OnChange();
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the font style is bold. 
        /// </summary>
        /// <since>5.0</since>
        [Description("Gets or sets a value indicating whether the font style is bold."),
        DefaultValue(false)]
        public bool Bold
        {
            get { return (this.style & FontStyle.Bold) == FontStyle.Bold; }
            set
            {
                // Reads the current bit so that a no-op assignment stays silent.
                if (this.Bold == value)
                    return;
                else
                {
                    // Sets or clears only the Bold bit, leaving the other flags as they are.
                    if (value)
                        this.style |= FontStyle.Bold;
                    else
                        this.style &= ~FontStyle.Bold;
                    this.OnChange();
                }
            }
        }
        /// <summary>
        /// Gets or sets whether the font style is italic.
        /// </summary>
        /// <since>5.0</since>
        [Description("Gets or sets whether the font style is italic."),
        DefaultValue(false)]
        public bool Italic
        {
            get { return (this.style & FontStyle.Italic) == FontStyle.Italic; }
            set
            {
                if (this.Italic == value)
                    return;
                else
                {
                    if (value)
                        this.style |= FontStyle.Italic;
                    else
                        this.style &= ~FontStyle.Italic;
                    this.OnChange();
                }
            }
        }
        /// <summary>
        /// Gets or sets whether the font style is underlined.
        /// </summary>
        /// <since>5.0</since>
        [Description("Gets or sets whether the font style is underlined."),
        DefaultValue(false)]
        public bool Underline
        {
            get { return (this.style & FontStyle.Underline) == FontStyle.Underline; }
            set
            {
                if (this.Underline == value)
                    return;
                else
                {
                    if (value)
                        this.style |= FontStyle.Underline;
                    else
                        this.style &= ~FontStyle.Underline;
                    this.OnChange();
                }
            }
        }
        /// <summary>
        /// Gets a value that indicates whether this font specifies a horizontal line through the font.
        /// </summary>
        /// <since>5.0</since>
        [Description("Gets a value that indicates whether this font specifies a horizontal line through the font."),
        DefaultValue(false)]
        public bool Strikeout
        {
            get { return (this.style & FontStyle.Strikeout) == FontStyle.Strikeout; }
            set
            {
                if (Strikeout == value)
                    return;
                else
                {
                    if (value)
                        this.style |= FontStyle.Strikeout;
                    else
                        this.style &= ~FontStyle.Strikeout;
                    this.OnChange();
                }
            }
        }
        // --------------------------------------------------------------------------
        private void OnChange()
        {
            if (this.onChange != null)
                this.onChange(this);
        }
        /// <summary>
        /// When Weak, flags are only added. For example, Bold|Italic with Style Underline gives
        /// Bold|Italic|Underline. Otherwise Style replaces the input entirely, so Underline gives
        /// Underline.
        /// </summary>
        internal FontStyle AdjustStyle(FontStyle style)
        {
            return this.Weak ? style | this.Style : this.Style;
        }
        // --------------------------------------------------------------------------
        internal bool ShouldSerialize()
        {
            return (int)this.Style == 0 && this.Weak;
        }
    }
}
