/*
 * Shows tree view tooltips through a single WinForms ToolTip that is owned by the provider and
 * kept as a plain rectangular tip, not a balloon. AttachTo must be called first, because Show and
 * Hide both act on the control stored there. Show takes its text from the BodyText of a
 * TooltipInfo passed as data, and falls back to the plain text argument when that body is missing
 * or empty. TooltipInfo also carries header and footer text and images, but this provider reads
 * only BodyText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Components;

namespace QuataVik.FlexibleTreeView.Components.Tooltips
{
    public class TooltipInfo
    {
        public string HeaderText;
        /// <summary>
        /// Read-only after construction, unlike the other parts, which callers may change later.
        /// </summary>
        public readonly string BodyText;
        public string FooterText;
        public Image HeaderImage;
        public Image BodyImage;
        public Image FooterImage;

        public TooltipInfo(string headerText, string bodyText, string footerText)
        {
            this.HeaderText = headerText;
            this.FooterText = footerText;
            this.BodyText = bodyText;
        }

        public TooltipInfo(string headerText, string bodyText, string footerText, Image headerImage, Image bodyImage, Image footerImage)
        {
            this.HeaderText = headerText;
            this.FooterText = footerText;
            this.BodyText = bodyText;
            this.HeaderImage = headerImage;
            this.BodyImage = bodyImage;
            this.FooterImage = footerImage;
        }
    }

    public class TooltipProvider : ITooltipProvider
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Control _Owner;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly ToolTip _Tooltip;

        /// <summary>
        /// The ToolTip is created once here and reused for every Show and Hide call.
        /// </summary>
        public TooltipProvider()
        {
            _Tooltip = new ToolTip { IsBalloon = false };
        }

        public ToolTip Tooltip { get { return _Tooltip; } }

        /// <summary>
        /// Milliseconds before the tip appears, passed straight to ToolTip.InitialDelay.
        /// </summary>
        public int ShowDelay
        {
            get { return Tooltip.InitialDelay; }
            set { Tooltip.InitialDelay = value; }
        }

        /// <summary>
        /// Milliseconds the tip stays visible, passed straight to ToolTip.AutoPopDelay.
        /// </summary>
        public int HideDelay
        {
            get { return Tooltip.AutoPopDelay; }
            set { Tooltip.AutoPopDelay = value; }
        }

        public void AttachTo(Control owner)
        {
            ArgumentChecks.RequireNotNull((object)owner, "owner");
            // Rejects any control that is not a FlexibleTreeView, so the stored owner is always a
            // tree view once attached.
            if (!(owner is FlexibleTreeView)) throw new ArgumentException("Owner should be a FlexibleTreeView", "owner");
            _Owner = owner;
        }

        public virtual void Show(FlexibleTreeView treeview, Point pt, string tooltipText, object data)
        {
            TooltipInfo info = default(TooltipInfo);
            string text = null;
            
            // A null or non-TooltipInfo data leaves text null, so the fallback below applies. For
            // example, a body of "" with tooltipText "Size" shows "Size".
            info = data as TooltipInfo;
            if (info != null)
                text = info.BodyText;

            if (string.IsNullOrEmpty(text))
                text = tooltipText;

            // When both sources are null or empty, nothing is shown and any tip already open stays
            // as it is.
            if (!string.IsNullOrEmpty(text))
                Tooltip.Show(text, _Owner, pt.X, pt.Y);
        }

        public virtual void Hide()
        {
            // Skips the call when the provider was never attached or the tree view has been
            // disposed.
            if (_Owner != null && !_Owner.IsDisposed)
                Tooltip.Hide(_Owner);
        }
    }
}
