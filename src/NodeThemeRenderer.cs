/*
 * Paints a rounded, gradient-filled background with a gloss band and inner and outer outlines,
 * with colors chosen by a button state. The setters keep a palette of fill and border colors, some
 * derived from others by adjusting luminance. Render first calls ApplyState, which copies the
 * state's fill into the shared red, green and blue fields and swaps the border pen. It then builds
 * the fill, gloss and outline paths from those fields. Pens and the gloss brush are created lazily
 * and reused across calls.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base;

// Zeichnet einen Hintergrund mit abgerundeten Ecken, Farbverlauf und Glanzeffekt abhängig vom Zustand.
internal sealed class NodeThemeRenderer : IControlRenderer
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    Color currentBorderColor = Color.White;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    Color pressedFillColor = Color.White;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    Color hoverColor = Color.White;

    /// <summary>
    /// Channels of the fill color for the current state; OffsetColor and the gradient read these,
    /// and ApplyState overwrites the RGB part before each render.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    int alpha, blue, green, red;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    Color normalFillColor, normalBorderColor, pressedColor, selectedColor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    SolidBrush glossBrush;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    Pen highlightPen, shadowPen, borderPen;

    /// <summary>
    /// Order matters: each fill setter derives and stores a partner color, and the next call
    /// replaces it with an explicit value. The normal border must be set before the pressed and
    /// hover fills, because their derived alpha reads it.
    /// </summary>
    public NodeThemeRenderer()
    {
        SetNormalFillColor(Color.FromArgb(0xba, 0xd1, 0xf0));
        SetNormalBorderColor(Color.FromArgb(0x98, 0xbb, 0xd5));
        SetPressedFillColor(Color.FromArgb(0xff, 0xd6, 0x4e));
        SetPressedColor(Color.FromArgb(0xc4, 0xb1, 0x76));
        SetHoverColor(Color.FromArgb(0xff, 0x80, 0x00));
        SetSelectedColor(Color.FromArgb(0x80, 0x40, 0x00));
    }

    // Die Füllfarbe im normalen Zustand
    // Beim Wechseln der Farbe wird die zugehörige Rahmenfarbe neu berechnet.
    Color GetNormalFillColor()
    => normalFillColor;

    void SetNormalFillColor(Color a)
    {
        if (a != normalFillColor)
        {
            normalFillColor = a;
            red = normalFillColor.R;
            blue = normalFillColor.B;
            green = normalFillColor.G;
            alpha = normalFillColor.A;

            ArgbColor color = new ArgbColor(normalFillColor);
            // Dark fills (luminance under 50) get a lighter border at 60, lighter ones a darker
            // border at 30; the border is semi-transparent at alpha 100, or fully transparent if
            // the fill is.
            color.SetLuminance(color.GetLuminance() < 50 ? 60 : 30);
            SetNormalBorderColor(Color.FromArgb(normalFillColor.A > 0 ? 100 : 0, color.ToRgbColor()));
        }
    }

    // Die aktuell verwendete Rahmenfarbe
    Color GetCurrentBorderColor()
    => currentBorderColor;

    void SetCurrentBorderColor(Color a)
    {
        if (currentBorderColor != a)
        {
            currentBorderColor = a;
            // Disposing the old pen here makes GetBorderPen rebuild it in the new color on its
            // next use.
            SetBorderPen(null);
        }
    }

    // Die Füllfarbe im gedrückten Zustand
    Color GetPressedFillColor()
    => pressedFillColor;

    void SetPressedFillColor(Color a)
    {
        if (pressedFillColor != a)
        {
            pressedFillColor = a;

            ArgbColor color = new ArgbColor(pressedFillColor);
            color.SetLuminance(color.GetLuminance() < 50 ? 60 : 30);

            // The derived pressed border takes its alpha from the normal border color, not from
            // the pressed fill.
            SetPressedColor(Color.FromArgb(GetNormalBorderColor().A > 0 ? 100 : 0, color.ToRgbColor()));
        }
    }

    public Color GetHoverColor()
    => hoverColor;

    public void SetHoverColor(Color a)
    {
        if (hoverColor != a)
        {
            hoverColor = a;

            ArgbColor color = new ArgbColor(hoverColor);
            color.SetLuminance(color.GetLuminance() < 50 ? 60 : 30);

            SetSelectedColor(Color.FromArgb(GetNormalBorderColor().A > 0 ? 100 : 0, color.ToRgbColor()));
        }
    }

    // Die Rahmenfarbe im normalen Zustand
    Color GetNormalBorderColor()
    => normalBorderColor;

    void SetNormalBorderColor(Color a)
    =>
        normalBorderColor = a;

    public Color GetPressedColor()
    => pressedColor;

    public void SetPressedColor(Color a)
    => pressedColor = a;

    public Color GetSelectedColor()
    => selectedColor;

    public void SetSelectedColor(Color a)
    => selectedColor = a;

    // Die Pinsel für den Glanzeffekt
    SolidBrush GetGlossBrush()
    => glossBrush ?? (glossBrush = new SolidBrush(Color.FromArgb(60, Color.White)));

    Pen GetHighlightPen()
    => highlightPen ?? (highlightPen = new Pen(Color.FromArgb(100, 250, 250, 250), 3f));

    Pen GetShadowPen()
    => shadowPen ?? (shadowPen = new Pen(Color.FromArgb(50, 20, 20, 20), 2f));

    // Der Stift für den äußeren Rahmen in der aktuellen Rahmenfarbe
    Pen GetBorderPen()
    => borderPen ?? (borderPen = new Pen(GetCurrentBorderColor(), 0.9f));

    void SetBorderPen(Pen a)
    {
        borderPen?.Dispose();
        borderPen = a;
    }

    public void Render(ControlRendererArgs a)
    {
        // The cast throws if the renderer is given any other kind of arguments.
        OwnerRendererArgs args = (OwnerRendererArgs)a;
        DrawContext context = args.Context;
        Graphics graphics = context.Graphics;
        Rectangle bounds = context.Bounds;
        Rectangle rect;

        // Farben für den aktuellen Zustand übernehmen.
        ApplyState(args.GetOwner());

        // Zeichnen des Gradienten, welcher die Fläche ausfüllt.
        using (GraphicsPath fillPath = new GraphicsPath())
        using (LinearGradientBrush brush = new LinearGradientBrush(bounds, Color.Transparent, Color.Transparent, LinearGradientMode.Vertical))
        {
            AddRoundedRectangle(6, bounds, fillPath);

            Color[] colors = new Color[4];

            // The Normal state fades from a lighter top, through the base color at 35%, to a
            // lighter bottom; with the default fill 186,209,240 the top stop is 221,233,249 and
            // the bottom 214,238,254. Other states raise green by 50 and blue by 100 (capped at
            // 255) at both ends.
            if (context.IsEnabled)
            {
                if (args.GetOwner() == ButtonState.Normal)
                {
                    colors[0] = OffsetColor(0, 35, 24, 9);
                    colors[1] = OffsetColor(0, 13, 8, 3);
                    colors[2] = Color.FromArgb(alpha, red, green, blue);
                    colors[3] = OffsetColor(0, 28, 29, 14);
                }
                else
                {
                    colors[0] = colors[3] = OffsetColor(0, 0, 50, 100);
                    colors[1] = OffsetColor(0, 0, 0, 30);
                    colors[2] = Color.FromArgb(alpha, red, green, blue);
                }
            }
            else
            {
                // Disabled drawing uses the same offsets as the enabled non-normal case, passed
                // through ArgbColor and back.
                ArgbColor color;

                color = new ArgbColor(OffsetColor(0, 0, 50, 100));
                colors[0] = colors[3] = color.ToColor();
                color = new ArgbColor(OffsetColor(0, 0, 0, 30));
                colors[1] = color.ToColor();
                color = new ArgbColor(Color.FromArgb(alpha, red, green, blue));
                colors[2] = color.ToColor();
            }

            // The stops at 0, 30%, 35% and 100% pair one to one with the four colors.
            float[] positions = new float[] { 0f, .3f, .35f, 1f };

            brush.InterpolationColors = new ColorBlend { Colors = colors, Positions = positions };

            graphics.FillPath(brush, fillPath);
        }

        // Zeichnen des Glanzeffektes auf das obere Drittel
        rect = new Rectangle(bounds.Location, new Size(bounds.Width, bounds.Height / 3));

        using (GraphicsPath glossPath = new GraphicsPath())
        {
            AddRoundedRectangle(5, rect, glossPath);

            // The gloss and the highlight are skipped for fills with alpha 80 or less.
            if (alpha > 80)
                graphics.FillPath(GetGlossBrush(), glossPath);
        }

        // innerer Rahmen
        if (args.GetOwner() == ButtonState.Hot)
        {
            // In the Hot state a dark shadow outline replaces the light highlight; this rect keeps
            // the full height, while the highlight rect is one pixel shorter.
            rect = new Rectangle(bounds.X + 1, bounds.Y + 1, bounds.Width - 2, bounds.Height);

            using (GraphicsPath shadowPath = new GraphicsPath())
            {
                AddBorderPath(6, rect, shadowPath);

                graphics.DrawPath(GetShadowPen(), shadowPath);
            }
        }
        else
        {
            rect = new Rectangle(bounds.X + 1, bounds.Y + 1, bounds.Width - 2, bounds.Height - 1);

            using (GraphicsPath highlightPath = new GraphicsPath())
            {
                AddBorderPath(6, rect, highlightPath);

                if (alpha > 80)
                    graphics.DrawPath(GetHighlightPen(), highlightPath);
            }
        }

        // äußerer Rahmen immer
        rect = new Rectangle(bounds.Location, new Size(bounds.Width - 1, bounds.Height - 1));

        using (GraphicsPath borderPath = new GraphicsPath())
        {
            // The outer outline uses a rect one pixel narrower and shorter than the bounds, so its
            // right and bottom edges fall inside the painted area.
            AddRoundedRectangle(6, rect, borderPath);

            graphics.DrawPath(GetBorderPen(), borderPath);
        }
    }

    // Übernehmen der Farben für den jeweiligen Zustand.
    void ApplyState(ButtonState state)
    {
        // Only the Pressed case sets alpha (to 200); Normal and Hot keep whatever alpha was last
        // set, and any other state leaves all colors and the border pen as the previous render
        // left them.
        switch (state)
        {
            case ButtonState.Pressed:
            {
                SetCurrentBorderColor(GetPressedColor());
                alpha = 200;
                red = GetPressedFillColor().R;
                green = GetPressedFillColor().G;
                blue = GetPressedFillColor().B;

                break;
            }

            case ButtonState.Normal:
            {
                SetCurrentBorderColor(GetNormalBorderColor());
                red = GetNormalFillColor().R;
                green = GetNormalFillColor().G;
                blue = GetNormalFillColor().B;

                break;
            }

            case ButtonState.Hot:
            {
                SetCurrentBorderColor(GetSelectedColor());
                red = GetHoverColor().R;
                green = GetHoverColor().G;
                blue = GetHoverColor().B;

                break;
            }
        }
    }

    #region  Render Pfad Hilfsfunktionen

    // Pfad mit abgerundeten Ecken
    static void AddRoundedRectangle(int a, Rectangle e, GraphicsPath m)
    {
        // The value is each arc's width and height, so it is the corner diameter. The four arcs
        // run clockwise from the top-left, consecutive arcs are joined by straight edges, and
        // CloseFigure adds the last edge.
        int topLeft = a;
        int topRight = a;
        int bottomLeft = a;
        int bottomRight = a;

        m.AddArc(e.X, e.Y, topLeft, topLeft, 180, 90);
        m.AddArc(e.Right - topRight, e.Y, topRight, topRight, 270, 90);
        m.AddArc(e.Right - bottomRight, e.Bottom - bottomRight, bottomRight, bottomRight, 0, 90);
        m.AddArc(e.X, e.Bottom - bottomLeft, bottomLeft, bottomLeft, 90, 90);

        m.CloseFigure();
    }

    // Rahmenpfad
    static void AddBorderPath(int a, Rectangle e, GraphicsPath m)
    {
        // Builds the same shape as AddRoundedRectangle; it is used for the inner outline.
        int topLeft = a;
        int topRight = a;
        int bottomLeft = a;
        int bottomRight = a;

        m.AddArc(e.X, e.Y, topLeft, topLeft, 180, 90);
        m.AddArc(e.Right - topRight, e.Y, topRight, topRight, 270, 90);
        m.AddArc(e.Right - bottomRight, e.Bottom - bottomRight, bottomRight, bottomRight, 0, 90);
        m.AddArc(e.X, e.Bottom - bottomLeft, bottomLeft, bottomLeft, 90, 90);

        m.CloseFigure();
    }

    // Farbanpassung für Gradient
    Color OffsetColor(int a, int e, int m, int x)
    {
        // Offsets are added to the current state's channels and capped at 255, so
        // OffsetColor(0,0,50,100) on blue 240 yields 255.
        a = Math.Min(a + alpha, 255);
        e = Math.Min(e + red, 255);
        m = Math.Min(m + green, 255);
        x = Math.Min(x + blue, 255);

        return Color.FromArgb(a, e, m, x);
    }
    #endregion
}
