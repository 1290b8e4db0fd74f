/*
 * Holds the supporting types for drawing and configuring a tree: styled text runs that paint
 * themselves with TextRenderer, a frame-cycling base for animated images, an image holder that
 * keeps an opacity-adjusted copy of its bitmap, and a visibility table keyed by node control and
 * node. ImageHolder and NodeControlFilter report changes through a TreeAction.
 * ImageAnimationContext raises the base context-changed hook when its frame list is replaced.
 * Nothing here assigns a text tag's bounds or measured width, so both are set from outside the
 * class before Draw or Measure gives a useful result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.Utils;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Represents a text tag.
    /// </summary>
    public class HtmlTextTag
    {
        /// <summary>
        /// Read by Measure; a value of zero or less means the tag has no measurement and Measure
        /// reports no size.
        /// </summary>
        internal int mMeasuredWidth;
        /// <summary>
        /// Area the tag paints into: Draw clips the background fill to it and lays the text out
        /// inside it.
        /// </summary>
        internal Rectangle mBounds;

        /// <summary>
        /// The foreground color.
        /// </summary>
        public Color ForeColor;

        /// <summary>
        /// The background color.
        /// </summary>
        public Color BackgroundColor;

        /// <summary>
        /// The tag text.
        /// </summary>
        public string Text;

        /// <summary>
        /// The text style.
        /// </summary>
        public eTextStyle TextStyle;

        /// <summary>
        /// The hiperlink.
        /// </summary>
        public string Link;

        /// <summary>
        /// Copied by the copy constructor together with Link.
        /// </summary>
        internal int LinkOpeningCount;

        /// <summary>
        /// Copies the colours, style, link and link opening count, but not Text, bounds or measured
        /// width, so the new tag has the same look with no text and no measurement.
        /// </summary>
        internal HtmlTextTag(HtmlTextTag pTag)
        {
            this.ForeColor = pTag.ForeColor;
            this.BackgroundColor = pTag.BackgroundColor;
            this.TextStyle = pTag.TextStyle;
            this.Link = pTag.Link;
            this.LinkOpeningCount = pTag.LinkOpeningCount;
        }

        /// <summary>
        /// Static, so all tags share a single counter; ResetTagIndex puts it back at 1.
        /// </summary>
        internal static int TagIndex = 1;

        /// <summary>
        /// A direct cast in each direction, so every eTextStyle flag keeps its numeric value as a
        /// FontStyle flag and back; the Bold, Italic and Underline getters test the same bits.
        /// </summary>
        internal FontStyle GetFontStyle()
        {
            return (FontStyle)this.TextStyle;
        }

        internal void SetFontStyle(FontStyle fs)
        {
            this.TextStyle = (eTextStyle)fs;
        }

        /// <summary>
        /// Gets if this tag text is bold.
        /// </summary>
        public bool Bold { get { return (TextStyle & eTextStyle.Bold) == eTextStyle.Bold; } }

        /// <summary>
        /// Gets if this tag text is italic.
        /// </summary>
        public bool Italic { get { return (TextStyle & eTextStyle.Italic) == eTextStyle.Italic; } }

        /// <summary>
        /// Gets if this tag text is underline.
        /// </summary>
        public bool Underline { get { return (TextStyle & eTextStyle.Underline) == eTextStyle.Underline; } }

        /// <summary>
        /// Draws the tag using the specified context.
        /// </summary>
        public virtual void Draw(DrawContext pContext, Font pFont, TextFormatFlags pTextFormat)
        {
            // An empty colour means no background, and only the text is drawn; otherwise the
            // gradient fill runs between SetClip on mBounds and RestoreClip.
            if (!BackgroundColor.IsEmpty)
            {
                pContext.SetClip(mBounds, true);
                ColorGradient g = new ColorGradient(this.BackgroundColor);
                GraphicsHelper.DrawRectangleGradient(pContext, g);
                pContext.RestoreClip();
            }
            // Text is drawn after the background so it sits on top; the format flags passed in
            // control how it is placed inside mBounds.
            TextRenderer.DrawText(pContext.Graphics, this.Text, pFont, mBounds, this.ForeColor, pTextFormat);
        }

        internal static void ResetTagIndex()
        {
            TagIndex = 1;
        }

        internal virtual Nullable<Size> Measure(DrawContext pContext)
        {
            // Example: a measured width of 40 yields Size(40, 1), while 0 or -5 yields null; the
            // height here is fixed at 1.
            if (this.mMeasuredWidth <= 0) return null;
            return new Size(this.mMeasuredWidth, 1);
        }
    }

    /// <summary>
    /// Represents a node context that uses an animation.
    /// </summary>
    public abstract class ImageAnimationContext : AnimationContext
    {
        /// <summary>
        /// Gets the current frame to draw.
        /// </summary>
        protected abstract Bitmap GetNextFrame();
        /// <summary>
        /// Gets or sets the current frame index.
        /// </summary>
        protected int CurrentFrameIndex;
        /// <summary>
        /// Gets or sets the current frame ID.
        /// </summary>
        protected int FrameId = -1;

        /// <summary>
        /// Used by derived classes.
        /// </summary>
        protected ImageAnimationContext(Bitmap pFrame, bool pEnabled)
        {
            // A single bitmap is wrapped in a one-element list, so both constructors share
            // Initialize and the same frame-cycling logic.
            List<Bitmap> imgs = new List<Bitmap>();
            imgs.Add(pFrame);
            Initialize(imgs, pEnabled);
        }

        /// <summary>
        /// Used by derived classes.
        /// </summary>
        protected ImageAnimationContext(IList<Bitmap> pFrames, bool pEnabled)
        {
            Initialize(pFrames, pEnabled);
        }

        /// <summary>
        /// Gets or sets the frames list.
        /// </summary>
        /// <value>The frames list.</value>
        public IList<Bitmap> Frames
        {
            get { return mFrames; }
            set
            {
                // Assigning the same list reference does nothing; a different list resets FrameId
                // to -1 and CurrentFrameIndex to 0 and raises the context-changed notification.
                if (mFrames != value)
                {
                    mFrames = value;
                    Reset();
                }
            }
        }

        private IList<Bitmap> mFrames;

        /// <summary>
        /// Assigns the field directly rather than through Frames, so construction neither calls
        /// Reset nor raises a change notification.
        /// </summary>
        private void Initialize(IList<Bitmap> pFrames, bool pEnabled)
        {
            mFrames = pFrames;
            this.Enabled = pEnabled;
        }

        /// <summary>
        /// Last frame handed out, tied to FrameId, so repeated requests with the same id return
        /// this bitmap without asking the derived class again.
        /// </summary>
        private Bitmap mFrame;

        /// <summary>
        /// Frame ids act as ticks: a new id computes a frame, id 0 restarts from DoGetFirstFrame
        /// and any other new id calls the derived GetNextFrame. Example: ids 0, 0, 1, 1, 2 call
        /// DoGetFirstFrame once and GetNextFrame twice. A null or empty list returns null, and a
        /// disabled context falls back to the first frame.
        /// </summary>
        internal Bitmap GetNextFrame(int pFrameId)
        {
            if (this.Frames == null || this.Frames.Count == 0) return null;
            if (!this.Enabled)
            {
                return GetCurrentFrame();
            }
            if (this.FrameId != pFrameId)
            {
                if (pFrameId == 0)
                {
                    mFrame = this.DoGetFirstFrame();
                }
                else
                {
                    mFrame = this.GetNextFrame();
                }
                this.FrameId = pFrameId;
            }
            return mFrame;
        }

        internal Bitmap GetCurrentFrame()
        {
            if (this.Frames == null || this.Frames.Count == 0) return null;
            // FrameId 0 means the first frame is already cached; -1 after Reset, or any later id,
            // causes it to be loaded again.
            if (this.FrameId != 0)
            {
                mFrame = this.DoGetFirstFrame();
                this.FrameId = 0;
            }
            return mFrame;
        }

        /// <summary>
        /// Gets the first frame to draw.
        /// </summary>
        protected virtual Bitmap DoGetFirstFrame()
        {
            // Throws on an empty list, so callers check the count first, as GetNextFrame and
            // GetCurrentFrame do.
            return this.Frames[0];
        }

        /// <summary>
        /// Resets the context.
        /// </summary>
        protected void Reset()
        {
            // -1 differs from any id of 0 or above, so the next GetNextFrame or GetCurrentFrame
            // call loads a frame instead of returning the cached one.
            this.FrameId = -1;
            this.CurrentFrameIndex = 0;
            base.OnContextChanged();
        }

        /// <summary>
        /// Increses the current frame and starts a new loop if necessary.
        /// </summary>
        protected void NextFrame()
        {
            this.CurrentFrameIndex++;
            // Wraps to 0 past the last index. Example: with 3 frames, index 2 becomes 3, which
            // exceeds 2, so it goes back to 0.
            if (this.CurrentFrameIndex > this.Frames.Count - 1) this.CurrentFrameIndex = 0;
        }
    }

    /// <summary>
    /// Represents an image baser resource.
    /// </summary>
    public class ImageHolder
    {
        /// <summary>
        /// Invoked after each property change that takes effect; it is used without a null check,
        /// so the constructor argument must be set.
        /// </summary>
        private TreeAction mAction;
        private Bitmap mImage;
        /// <summary>
        /// Opacity-adjusted copy of mImage, or mImage itself at full opacity; rebuilt by
        /// ApplyOpacity.
        /// </summary>
        private Bitmap mActiveImage;
        private ContentAlignment mAlign = ContentAlignment.MiddleCenter;
        private eImageLayout mLayout;
        private int mOpacity = 255;

        internal ImageHolder(TreeAction pAction)
        {
            this.mAction = pAction;
        }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the image.")]
        [System.ComponentModel.DefaultValue((string)null)]
        public Bitmap Image
        {
            get { return this.mImage; }
            set
            {
                if (this.mImage != value)
                {
                    // Opacity is reapplied before the callback, so GetActiveImage already returns
                    // the matching bitmap when the callback runs.
                    this.mImage = value;
                    this.ApplyOpacity();
                    this.mAction.Invoke();
                }
            }
        }

        internal Bitmap GetActiveImage()
        {
            if (this.mImage == null) return null;
            // At full opacity the original bitmap is returned directly and no copy is involved.
            if (this.mOpacity == 255) return this.mImage;
            return this.mActiveImage;
        }

        /// <summary>
        /// Gets or sets the image alignment.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the image alignment.")]
        public ContentAlignment Align
        {
            get { return this.mAlign; }
            set
            {
                if (this.mAlign != value)
                {
                    this.mAlign = value;
                    this.mAction.Invoke();
                }
            }
        }

        /// <summary>
        /// Designer hook by the ShouldSerialize naming pattern: Align is written only when it is
        /// not MiddleCenter, and ShouldSerializeLayout does the same for Normal.
        /// </summary>
        private bool ShouldSerializeAlign()
        {
            return this.Align != ContentAlignment.MiddleCenter;
        }

        /// <summary>
        /// Gets or sets the image layout.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the image layout.")]
        public eImageLayout Layout
        {
            get { return this.mLayout; }
            set
            {
                if (this.mLayout != value)
                {
                    this.mLayout = value;
                    this.mAction.Invoke();
                }
            }
        }

        private bool ShouldSerializeLayout()
        {
            return this.Layout != eImageLayout.Normal;
        }

        /// <summary>
        /// Gets or sets the image opacity.
        /// </summary>
        [System.ComponentModel.DefaultValue(255)]
        [System.ComponentModel.Description("Gets or sets the image opacity.")]
        public int Opacity
        {
            get { return this.mOpacity; }
            set
            {
                if (this.mOpacity != value)
                {
                    this.mOpacity = value;
                    // Clamped to the range 0 to 255 so the byte cast in ApplyOpacity cannot wrap.
                    // Example: 300 is stored as 255 and -10 as 0.
                    if (this.mOpacity < 0) this.mOpacity = 0;
                    else if (this.mOpacity > 255) this.mOpacity = 255;
                    this.mAction.Invoke();
                    this.ApplyOpacity();
                }
            }
        }

        private void ApplyOpacity()
        {
            if (this.mImage != null)
            {
                if (this.mOpacity == 255)
                {
                    this.mActiveImage = this.mImage;
                    return;
                }
                // A new Bitmap copy is made, so the assigned image itself is not passed on; the
                // copy and the opacity byte then go to bt.rb. Each change makes a fresh copy.
                this.mActiveImage = new Bitmap(this.mImage);
                bt.rb(this.mActiveImage, (byte)this.mOpacity);
            }
            else this.mActiveImage = null;
        }
    }

    /// <summary>
    /// Represents a node control filter.
    /// </summary>
    public class NodeControlFilter
    {
        /// <summary>
        /// Outer key is the node control and inner key is the node; a missing entry at either level
        /// reads as Unknown. The outer dictionary is created only when the first non-Unknown value
        /// is stored.
        /// </summary>
        private Dictionary<NodeControls.NodeControl, Dictionary<Nodes.Node, NodeControls.eNodeControlVisibility>> mList;
        /// <summary>
        /// Internal and assigned from outside the class; it may be null, which Clear allows for.
        /// </summary>
        internal TreeAction mAction;

        /// <summary>
        /// Checks if the node control is visible for specified conditions.
        /// </summary>
        public NodeControls.eNodeControlVisibility this[Nodes.Node pNode, NodeControls.NodeControl pControl]
        {
            get
            {
                if (pNode == null) throw new ArgumentNullException("pNode");
                if (pControl == null) throw new ArgumentNullException("pControl");
                if (this.mList != null)
                {
                    Dictionary<Nodes.Node, NodeControls.eNodeControlVisibility> nfs;
                    if (this.mList.TryGetValue(pControl, out nfs))
                    {
                        if (nfs.ContainsKey(pNode)) return nfs[pNode];
                        // If any node is marked VisibleForThisNodeOnly for this control, every
                        // other node without its own entry reads as Hidden. Example: marking node
                        // A that way makes node B read Hidden, while a control with no such mark
                        // reads Unknown for B.
                        if (nfs.ContainsValue(NodeControls.eNodeControlVisibility.VisibleForThisNodeOnly)) return NodeControls.eNodeControlVisibility.Hidden;
                    }
                }
                return NodeControls.eNodeControlVisibility.Unknown;
            }
            // No path in the setter invokes mAction; Clear is the only member of this class that
            // does.
            set
            {
                if (pNode == null) throw new ArgumentNullException("pNode");
                if (pControl == null) throw new ArgumentNullException("pControl");
                if (this.mList == null)
                {
                    // Storing Unknown means removal, so it never creates storage; on a fresh
                    // filter it returns at once.
                    if (value == NodeControls.eNodeControlVisibility.Unknown) return;
                    this.mList = new Dictionary<NodeControls.NodeControl, Dictionary<Nodes.Node, NodeControls.eNodeControlVisibility>>();
                }
                Dictionary<Nodes.Node, NodeControls.eNodeControlVisibility> nfs;
                if (this.mList.TryGetValue(pControl, out nfs))
                {
                    if (nfs.ContainsKey(pNode))
                    {
                        // An inner dictionary emptied this way stays under its control key.
                        if (value == NodeControls.eNodeControlVisibility.Unknown)
                        {
                            nfs.Remove(pNode);
                            return;
                        }
                        nfs[pNode] = value;
                    }
                    else if (value != NodeControls.eNodeControlVisibility.Unknown) nfs.Add(pNode, value);
                }
                else if (value != NodeControls.eNodeControlVisibility.Unknown)
                {
                    nfs = new Dictionary<Nodes.Node, NodeControls.eNodeControlVisibility>();
                    nfs.Add(pNode, value);
                    this.mList.Add(pControl, nfs);
                }
            }
        }

        /// <summary>
        /// Removes the filters for the specified node control.
        /// </summary>
        public void Remove(NodeControls.NodeControl pControl)
        {
            if (pControl == null) throw new ArgumentNullException("pControl");
            if (this.mList != null && mList.ContainsKey(pControl)) mList.Remove(pControl);
        }

        /// <summary>
        /// Removes the filters for the specified node control and node.
        /// </summary>
        public void Remove(Nodes.Node pNode, NodeControls.NodeControl pControl)
        {
            if (pNode == null) throw new ArgumentNullException("pNode");
            if (pControl == null) throw new ArgumentNullException("pControl");
            if (this.mList != null)
            {
                Dictionary<Nodes.Node, NodeControls.eNodeControlVisibility> nfs;
                if (this.mList.TryGetValue(pControl, out nfs))
                {
                    // Dictionary.Remove returns false rather than throwing when the node has no
                    // entry, so removing an absent pair does nothing.
                    nfs.Remove(pNode);
                }
            }
        }

        /// <summary>
        /// Removes all filters.
        /// </summary>
        public void Clear()
        {
            if (this.mList != null)
            {
                // The dictionary is emptied but kept, and the callback fires whenever it exists,
                // even if it held no entries.
                mList.Clear();
                if (mAction != null) mAction.Invoke();
            }
        }
    }
}
