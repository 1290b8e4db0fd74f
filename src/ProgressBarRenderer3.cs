/*
 * Paints a progress bar in layered passes, each drawn over the one before: background fill, faint
 * shadows at both inner sides, the filled bar, shadows at the bar's start and end, a gloss band at
 * top and bottom, then inner and outer borders. Render casts its argument to BarRendererArgs and
 * switches the Graphics to antialiased, bicubic drawing for the passes. It restores the caller's
 * modes afterwards. Both the bar's width and its colour follow GetPercentage, and the fill is a
 * mix of the fill and outline colours weighted by that value.
 */
using QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Themes;

internal sealed class ProgressBarRenderer3 : IControlRenderer {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly Color backgroundColor = Color.FromArgb(223, 229, 234);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly Color highlightColor = Color.White;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly Color innerBorderColor = Color.FromArgb(100, Color.White);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly Color outerBorderColor = Color.FromArgb(178, 178, 178);
    #region " Constructors "
    public ProgressBarRenderer3() {
    }
    #endregion
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    #region " Functions "
    private static readonly Color shadowColor = Color.FromArgb(40, 0, 0, 0);
    public void Render(ControlRendererArgs args) {
        BarRendererArgs barArgs = default(BarRendererArgs);
        // The cast throws InvalidCastException for any other ControlRendererArgs type.
        barArgs = (BarRendererArgs)args;
        Rectangle bounds = args.Context.Bounds;
        // Saved so the caller's smoothing and interpolation modes can be put back after the
        // passes; otherwise later drawing on the same Graphics would keep the antialiased
        // settings.
        SmoothingMode qualitySmoothing = args.Context.Graphics.SmoothingMode;
        InterpolationMode qualityInterpolation = args.Context.Graphics.InterpolationMode;
        args.Context.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        args.Context.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        PaintBackground(barArgs.Context.Graphics, bounds);
        PaintSideShadows(barArgs.Context.Graphics, bounds);
        PaintBar(barArgs, bounds);
        PaintBarShadows(barArgs, bounds);
        this.PaintGloss(barArgs.Context.Graphics, bounds);
        PaintInnerBorder(barArgs.Context.Graphics, bounds);
        PaintOuterBorder(barArgs.Context.Graphics, bounds);
        args.Context.Graphics.SmoothingMode = qualitySmoothing;
        args.Context.Graphics.InterpolationMode = qualityInterpolation;
    }

    private void PaintBackground(Graphics graphics, Rectangle bounds) {
        PaintHelper.DrawSolidRectangle(graphics, bounds, backgroundColor);
    }

    private static void PaintSideShadows(Graphics graphics, Rectangle bounds) {
        Rectangle leftRect = default(Rectangle);
        // A strip 10 pixels wide, 2 pixels in from the left and 5 pixels shorter than the bounds;
        // when the bounds are 5 pixels high or less, the strip is empty and both side shadows are
        // skipped.
        leftRect = new Rectangle(bounds.X + 2, bounds.Y + 2, 10, bounds.Height - 5);
        if (leftRect.Height > 0) {
            LinearGradientBrush shadowBrush = new LinearGradientBrush(leftRect, Color.FromArgb(30, 0, 0, 0), Color.Transparent, LinearGradientMode.Horizontal)
                ;
            // The fill area moves one pixel left after the brush was built for the unshifted
            // strip.
            leftRect.X = leftRect.X - 1;
            graphics.FillRectangle(shadowBrush, leftRect);
            // The same strip, moved to 12 pixels before the right edge, fades toward black at
            // alpha 20.
            leftRect.X = bounds.Right - 12;
            shadowBrush = new LinearGradientBrush(leftRect, Color.Transparent, Color.FromArgb(20, 0, 0, 0), LinearGradientMode.Horizontal)
                ;
            graphics.FillRectangle(shadowBrush, leftRect);
        }
    }

    private void PaintBar(BarRendererArgs args, Rectangle bounds) {
        Color color = default(Color);
        float proc = default(float);
        Color blendColor = default(Color);
        Rectangle barRect = new Rectangle(bounds.X + 1, bounds.Y + 2, bounds.Width - 3, bounds.Height - 4);
        if (barRect.Width > 0 && barRect.Height > 0) {
            // Colours from the args take precedence; the theme's bar start and end colours are
            // used only when the args return null.
            Color color0 = args.GetFillColor() ?? args.Context.GetColor(eColor.ProgressBarBarStart);
            Color color2 = args.GetOutlineColor() ?? args.Context.GetColor(eColor.ProgressBarBarEnd);
            color = color2;
            proc = args.GetPercentage();
            // The percentage becomes both a 0 to 255 mix weight and the bar width. For example,
            // 0.4 gives weight 102 and, for bounds 200 wide, a bar 80 pixels wide starting one
            // pixel in. The width is taken from bounds.Width, not from the narrower barRect.
            blendColor = GraphicsHelper.GetMixedColor(color0, color, (int)(proc * 255));
            barRect.Width = (int)(proc * bounds.Width);
            args.Context.Graphics.FillRectangle(new SolidBrush(blendColor), barRect);
        }
    }

    private static void PaintBarShadows(BarRendererArgs args, Rectangle bounds) {
        // A 15-pixel strip at the bar's left end.
        Rectangle barRect = new Rectangle(bounds.X + 1, bounds.Y + 2, 15, bounds.Height - 3);
        if (barRect.Height > 0) {
            LinearGradientBrush shadowBrush = new LinearGradientBrush(barRect, Color.White, Color.White, LinearGradientMode.Horizontal)
                ;
            ColorBlend blend = new ColorBlend(3);
            blend.Colors = new Color[] { Color.Transparent, shadowColor, Color.Transparent };
            // Darkest at 20% across, so the shadow sits close to the left edge.
            blend.Positions = new float[] { 0, 0.2F, 1 };
            shadowBrush.InterpolationColors = blend;
            int localX = barRect.X;
            barRect.X = localX - 1;
            args.Context.Graphics.FillRectangle(shadowBrush, barRect);
            // Places the strip's right end at the bar's right edge. With bounds.X 0, width 200 and
            // 0.5, X is 86 and the strip covers 86 to 101, which is where the bar ends (1 + 100).
            barRect.X = bounds.X + (int)(args.GetPercentage() * bounds.Width) - 14;
            shadowBrush = new LinearGradientBrush(barRect, Color.Black, Color.Black, LinearGradientMode.Horizontal)
                ;
            blend = new ColorBlend(3);
            blend.Colors = new Color[] { Color.Transparent, shadowColor, Color.Transparent };
            // Darkest at 80% across, just inside the bar's end.
            blend.Positions = new float[] { 0, 0.8F, 1 };
            shadowBrush.InterpolationColors = blend;
            args.Context.Graphics.FillRectangle(shadowBrush, barRect);
        }
    }

    private void PaintGloss(Graphics graphics, Rectangle bounds) {
        // Each gloss band takes a third of the height by integer division, for example 10 pixels
        // for a 30-pixel bar.
        int height = bounds.Height / 3;
        Rectangle topRect = new Rectangle(bounds.X + 1, bounds.Y + 1, bounds.Width - 1, height);
        if (topRect.Width <= 0 || topRect.Height <= 0) {
            return;
        }
        // The top band is shaped by CreateRoundRectPath and also used as the clip, so the gradient
        // fill stays inside that shape; the band is skipped when the helper returns null.
        GraphicsPath path = GraphicsHelper.CreateRoundRectPath(topRect, 2f, 2f, 0, 0);
        if (path != null) {
            graphics.SetClip(path);
            LinearGradientBrush shadowBrush = new LinearGradientBrush(topRect, Color.White, Color.FromArgb(128, Color.White), LinearGradientMode.Vertical)
                ;
            graphics.FillPath(shadowBrush, path);
            graphics.ResetClip();
        }
        // The bottom band ends 2 pixels above the bottom, with the 2f rounding arguments moved to
        // the path's last two corner parameters.
        topRect.Y = bounds.Bottom - height - 2;
        path = GraphicsHelper.CreateRoundRectPath(topRect, 0, 0, 2f, 2f);
        if (path != null) {
            graphics.SetClip(path);
            // The brush rectangle grows by 2 after the path was built, so the gradient runs
            // slightly past the clipped band.
            topRect.Height += 2;
            LinearGradientBrush shadowBrush = new LinearGradientBrush(topRect, Color.Transparent, Color.FromArgb(100, highlightColor), LinearGradientMode.Vertical)
                ;
            graphics.FillPath(shadowBrush, path);
            graphics.ResetClip();
        }
    }

    private void PaintInnerBorder(Graphics graphics, Rectangle bounds) {
        // Delegates to PaintHelper using the semi-transparent white inner colour.
        PaintHelper.DrawInnerBorder(graphics, bounds, innerBorderColor);
    }

    private void PaintOuterBorder(Graphics graphics, Rectangle bounds) {
        // Drawn last, so the grey outline lies over every earlier layer.
        PaintHelper.DrawRectangle(graphics, bounds, outerBorderColor);
    }
    #endregion
}
