using System;
using System.Drawing;

/// <summary>
///   The other part of <see cref="ArgbColor" /> (Drawing.cs): a colour held both as RGB and as
///   HSL (hue 0-359, saturation and luminance 0-100), so that its luminance can be changed.
/// </summary>
internal sealed partial class ArgbColor
{
    /// <summary>Which representation the colour was last set from.</summary>
    private enum ColorState
    {
        Rgb,
        Hsl
    }

    public int GetLuminance()
    {
        return luminance;
    }

    public void SetLuminance(int value)
    {
        // Clamped to 0..100, then the RGB channels are rebuilt from hue, saturation and this
        // value.
        luminance = Math.Max(0, Math.Min(100, value));
        UpdateFromHsl();
    }

    /// <summary>The colour without its alpha (opaque).</summary>
    public Color ToRgbColor()
    {
        return Color.FromArgb(red, green, blue);
    }

    /// <summary>The colour with its alpha.</summary>
    public Color ToColor()
    {
        // alpha is unsigned and is capped at 255, because Color.FromArgb rejects larger values.
        return Color.FromArgb((int)Math.Min(alpha, 255u), red, green, blue);
    }

    private void UpdateFromRgb()
    {
        state = ColorState.Rgb;
        int max = Math.Max(red, Math.Max(green, blue));
        int min = Math.Min(red, Math.Min(green, blue));
        // Lightness 0..1 is the mean of the extremes over 255. Max 255 and min 0 give 0.5, stored
        // as 50.
        double l = (max + min) / 510.0;
        luminance = (int)Math.Round(l * 100);
        // Grey has no hue or saturation. Returning here also keeps d, which is zero, out of the
        // divisions below.
        if (max == min)
        {
            hue = 0;
            saturation = 0;
            return;
        }
        double d = (max - min) / 255.0;
        double s = l > 0.5 ? d / (2.0 - (max + min) / 255.0) : d / ((max + min) / 255.0);
        double h;
        if (max == red)
        {
            // The +6 keeps the hue positive when blue exceeds green: (255, 0, 128) gives about
            // 5.5, which becomes hue 330.
            h = (green - blue) / 255.0 / d + (green < blue ? 6 : 0);
        }
        else if (max == green)
        {
            h = (blue - red) / 255.0 / d + 2;
        }
        else
        {
            h = (red - green) / 255.0 / d + 4;
        }
        // % 360 folds a hue that rounds up to 360 back to 0.
        hue = (int)Math.Round(h * 60) % 360;
        saturation = (int)Math.Round(s * 100);
    }

    private void UpdateFromHsl()
    {
        state = ColorState.Hsl;
        double l = luminance / 100.0;
        double s = saturation / 100.0;
        double m2 = l <= 0.5 ? l * (1 + s) : l + s - l * s;
        double m1 = 2 * l - m2;
        workValue1 = (int)Math.Round(m1 * 255);
        workValue2 = (int)Math.Round(m2 * 255);
        if (saturation == 0)
        {
            red = green = blue = (int)Math.Round(l * 255);
            return;
        }
        red = HueToChannel(hue + 120);
        green = HueToChannel(hue);
        blue = HueToChannel(hue - 120);
    }

    private int HueToChannel(int h)
    {
        // Wraps any value into 0..359, negatives too: hue 30 minus 120 gives 270.
        h = ((h % 360) + 360) % 360;
        double v;
        if (h < 60)
        {
            v = workValue1 + (workValue2 - workValue1) * h / 60.0;
        }
        else if (h < 180)
        {
            v = workValue2;
        }
        else if (h < 240)
        {
            v = workValue1 + (workValue2 - workValue1) * (240 - h) / 60.0;
        }
        else
        {
            v = workValue1;
        }
        return Math.Max(0, Math.Min(255, (int)Math.Round(v)));
    }
}
