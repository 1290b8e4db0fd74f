/*
 * Holds five integer rendering settings with fixed defaults and value equality, plus a colour type
 * built either from a System.Drawing.Color or from an alpha with hue, saturation and luminance.
 * RenderOptions exposes each setting through a getter and setter method pair, and Default hands
 * out one shared instance created when the type loads.
 */
using System;
using System.Diagnostics;
using System.Drawing;

internal sealed class RenderOptions : IEquatable<RenderOptions>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int alpha = 0xFF;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int padding = 0xC;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int spacing = 0x60;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int margin = 0xA;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int depth = 0x4;

    /// <summary>
    /// Created once and returned by every Default call, so setter calls on it are seen by all later
    /// callers of Default.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly RenderOptions defaultInstance = new RenderOptions();

    public int Alpha() { return alpha; }

    public void Alpha(int value) { alpha = value; }

    public int Padding() { return padding; }

    public void Padding(int value) { padding = value; }

    public int Spacing() { return spacing; }

    public void Spacing(int value) { spacing = value; }

    public int Margin() { return margin; }

    public void Margin(int value) { margin = value; }

    public int Depth() { return depth; }

    public void Depth(int value) { depth = value; }

    public static RenderOptions Default() { return defaultInstance; }

    public override bool Equals(object obj) { return AreEqual(this, obj as RenderOptions); }

    public bool Equals(RenderOptions other) { return AreEqual(this, other); }

    /// <summary>
    /// Two nulls or the same object are equal and exactly one null is unequal; otherwise all five
    /// settings must match. Equals(object) arrives here with null when its argument is not a
    /// RenderOptions.
    /// </summary>
    public static bool AreEqual(RenderOptions left, RenderOptions right)
    {
        if ((object)left == (object)right)
            return true;
        if (left is null || right is null)
            return false;
        return left.Alpha() == right.Alpha() && left.Padding() == right.Padding() && left.Spacing() == right.Spacing() && left.Margin() == right.Margin() && left.Depth() == right.Depth();
    }

    /// <summary>
    /// Folds the settings in a fixed order: each is added to the running value, which is then
    /// multiplied by the constant, except Depth, which is only added. Options that compare equal
    /// therefore give equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
        var result = -8832819;
        int space;
        space = Alpha();
        result = (result + space.GetHashCode()) * -1521134295;
        space = Padding();
        result = (result + space.GetHashCode()) * -1521134295;
        space = Spacing();
        result = (result + space.GetHashCode()) * -1521134295;
        space = Margin();
        result = (result + space.GetHashCode()) * -1521134295;
        space = Depth();
        result = result + space.GetHashCode();
        return result;
    }
}

internal sealed partial class ArgbColor // Color
{
    private uint alpha;
    private int blue;
    private int green;
    private int red;
    private ColorState state;
    private int hue;
    private int workValue1;
    private int workValue2;
    private int saturation;
    private int luminance;

    /// <summary>
    /// Copies all four channels before calling UpdateFromRgb, so that call sees the new values.
    /// </summary>
    public ArgbColor(Color value)
    {
        red = value.R;
        green = value.G;
        blue = value.B;
        alpha = value.A;
        UpdateFromRgb();
    }

    /// <summary>
    /// Stores the alpha and the three HSL inputs and then calls UpdateFromHsl; this constructor
    /// itself sets no red, green or blue value.
    /// </summary>
    public ArgbColor(uint value, int hue, int saturation, int luminance)
    {
        this.hue = hue;
        this.saturation = saturation;
        this.luminance = luminance;
        alpha = value;
        UpdateFromHsl();
    }
}
