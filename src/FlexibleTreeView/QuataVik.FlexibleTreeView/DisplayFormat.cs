using System;
using System.ComponentModel;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Specifies a display format for the node control.
    /// </summary>
    public class DisplayFormat
    {
        private TreeAction mFormatChanged;
        private bool mEnabled;
        private string mFormatText;

        /// <summary>
        /// Initializes a new instance of the DisplayFormat class.
        /// </summary>
        public DisplayFormat(TreeAction pFormatChanged)
        {
            // The callback may be null; OnFormatChanged checks for it.
            this.mFormatChanged = pFormatChanged;
            this.mEnabled = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether formatting is enabled or not.
        /// </summary>
        [Description("Gets or sets a value indicating whether formatting is enabled or not.")]
        [DefaultValue(false)]
        public bool Enabled
        {
            get { return this.mEnabled; }
            set
            {
                // The callback fires only on an actual change.
                if (mEnabled != value)
                {
                    mEnabled = value;
                    OnFormatChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the format pattern string that`s equal to the string.Format(System.IFormatProvider,string,object[] formatting.
        /// </summary>
        [Description("Gets or sets the format pattern string that`s equal to the string.Format(System.IFormatProvider,string,object[] formatting.")]
        [DefaultValue(null)]
        public string FormatText
        {
            get { return this.mFormatText; }
            set
            {
                if (this.mFormatText != value)
                {
                    this.mFormatText = value;
                    OnFormatChanged();
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsEmpty
        {
            // A non-null FormatText makes the format non-empty even while it is disabled.
            get { return !this.Enabled && this.mFormatText == null; }
        }


        private void OnFormatChanged()
        {
            if (mFormatChanged != null)
                mFormatChanged();
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            // When disabled, this returns "None" whatever the text is. When enabled with no text,
            // it returns null.
            if (!this.Enabled)
                return "None";

            return this.FormatText;
        }

        /// <summary>
        /// Gets the copy of the object.
        /// </summary>
        public DisplayFormat Clone()
        {
            // The copy shares the same callback, and because it goes through the setters, cloning
            // an enabled or texted format fires that callback.
            DisplayFormat result = new DisplayFormat(mFormatChanged);

            result.mFormatChanged = this.mFormatChanged;
            result.Enabled = this.Enabled;
            result.FormatText = this.FormatText;

            return result;
        }
    }

}
