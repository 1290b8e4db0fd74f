using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base;

using QuataVik.FlexibleTreeView.Helpers;

sealed class ProgressBarRenderer2 : IControlRenderer
{
    // IOS lookalike colors
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Color backgroundColor = Color.FromArgb(223, 229, 234);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Color progressColorStart = Color.FromArgb(0, 0, 132);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Color progressColorEnd = Color.FromArgb(0, 0, 132);

    public void Render(ControlRendererArgs rendererArgs)
    {
        BarRendererArgs controlRendererArgs = (BarRendererArgs)rendererArgs;
        Rectangle bounds = controlRendererArgs.Context.Bounds;

        // calculate status bar width
        int progressBarWidth = (int)(controlRendererArgs.GetPercentage() * bounds.Width);

        if (ProgressBarRenderer.IsSupported)
        {
            ProgressBarRenderer.DrawHorizontalBar(rendererArgs.Context.Graphics, bounds);

            // draw progress bar
            bounds.Width = progressBarWidth;
            // standard progress bar is a green rectangle with a outer border only, so ...
            bounds.Inflate(-1, -1);
            if (bounds.Width > 0)
                ProgressBarRenderer.DrawHorizontalChunks(rendererArgs.Context.Graphics, bounds);
        }
        else
        {
            DrawBackGround(controlRendererArgs.Context.Graphics, bounds);
            DrawProgressBar(controlRendererArgs, bounds);
            DrawProgressTopFilling(controlRendererArgs.Context.Graphics, bounds);
            DrawBorder(controlRendererArgs.Context.Graphics, bounds);
        }
    }

    private void DrawBackGround(Graphics context, Rectangle rect)
    {
        PaintHelper.DrawSolidRectangle(context, rect, backgroundColor);
    }

    private void DrawProgressBar(BarRendererArgs controlRendererArgsEx, Rectangle rect)
    {
        // Prepare area and fill it using gradient color
        Rectangle progressRect = new Rectangle(rect.X + 1, rect.Y + 1, rect.Width - 3, rect.Height - 2);
        if (progressRect.Width > 0 && progressRect.Height > 0)
        {
            float gradValue = controlRendererArgsEx.GetPercentage();
            Color color = GraphicsHelper.GetMixedColor(progressColorStart, progressColorEnd, (int)(gradValue * 255));
            progressRect.Width = (int)(gradValue * rect.Width);
            controlRendererArgsEx.Context.Graphics.FillRectangle(new SolidBrush(color), progressRect);
        }
    }

    private static void DrawProgressTopFilling(Graphics context, Rectangle rect)
    {
        PaintHelper.DrawHorizontalGradientRectangle(context, rect, Color.FromArgb(100, Color.White));
    }

    private static void DrawBorder(Graphics context, Rectangle rect)
    {
        PaintHelper.DrawRectangle(context, rect, Color.FromArgb(178, 178, 178));
    }
}

static class PaintHelper
{
    public static void DrawSolidRectangle(Graphics graphics, Rectangle rect, Color color)
    {
        using (SolidBrush brush = new SolidBrush(color))
            graphics.FillRectangle(brush, rect);
    }

    public static void DrawHorizontalGradientRectangle(Graphics graphics, Rectangle rect, Color color)
    {
        // fills the upper half with the color fading out to the middle
        Rectangle topRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height / 2);
        if (topRect.Width <= 0 || topRect.Height <= 0)
            return;

        using (LinearGradientBrush brush = new LinearGradientBrush(topRect, color, Color.FromArgb(0, color), LinearGradientMode.Vertical))
        {
            brush.WrapMode = WrapMode.TileFlipXY;
            graphics.FillRectangle(brush, topRect);
        }
    }

    public static void DrawRectangle(Graphics graphics, Rectangle rect, Color color)
    {
        using (Pen pen = new Pen(color))
            graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
    }

    public static void DrawInnerBorder(Graphics graphics, Rectangle rect, Color color)
    {
        // the border one pixel inside the outer border
        using (Pen pen = new Pen(color))
            graphics.DrawRectangle(pen, rect.X + 1, rect.Y + 1, rect.Width - 3, rect.Height - 3);
    }
}

#region Brushes

sealed class BrushCache : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Dictionary<Color, SolidBrush> cachedSolidBrushes = new Dictionary<Color, SolidBrush>();

    public BrushCache()
    {
    }

    public void Dispose()
    {
        DisposeCachedSolidBrushes();
        GC.SuppressFinalize(this);
    }

    private void DisposeCachedSolidBrushes()
    {
        foreach (KeyValuePair<Color, SolidBrush> pair in cachedSolidBrushes)
            pair.Value.Dispose();

        cachedSolidBrushes.Clear();
    }

    public void ClearBrushes()
    {
        DisposeCachedSolidBrushes();
    }

    public SolidBrush GetSolidBrush(Color color)
    {
        if (cachedSolidBrushes.ContainsKey(color) == false)
        {
            SolidBrush b = new SolidBrush(color);
            cachedSolidBrushes.Add(color, b);
            return b;
        }
        else
            return cachedSolidBrushes[color];
    }

    public LinearGradientBrush GetGradientBrush(Rectangle rect, ColorGradient gradientInfo)
    {
        ArgumentChecks.RequireNotNull(gradientInfo, ResourceStrings.GetString(-552946935));
        return CreateGradientBrush(rect, gradientInfo.Top, gradientInfo.Bottom, gradientInfo.Angle);
    }

    public LinearGradientBrush CreateGradientBrush(Rectangle rect, Color colorStart, Color colorEnd, int angle)
    {
        if (rect.Width == 0)
            rect.Width += 1;

        if (rect.Height == 0)
            rect.Height += 1;

        LinearGradientBrush gradBrush = new LinearGradientBrush(rect, colorStart, colorEnd, angle);
        gradBrush.WrapMode = WrapMode.TileFlipXY; // needed to avoid a black line on the bottom node border 
        return gradBrush;
    }
}

#endregion

#if OBFUSCATOR_RUNTIME // the obfuscator's runtime: nothing of the control calls it (see README)
static class ProviderFactory
{
    public static IByteBuffer GetDefaultProvider()
    {
        IByteBuffer provider = TryGetRealSysInfoProvider();
        if (provider == null)
            provider = new FallbackByteStore();

        return provider;
    }

    private static IByteBuffer TryGetRealSysInfoProvider()
    {
        try
        {
            SecureStringBuffer implProvider = new SecureStringBuffer();
            if (TryUseProvider(implProvider))
                return implProvider;
            else
                implProvider.Dispose();

            return null;
        }
        catch (Exception ex)
        {
            if (IsFatal(ex))
                throw;

            return null;
        }
    }

    private static bool IsFatal(Exception ex)
    {
        return ex is ThreadAbortException || ex is ThreadInterruptedException;
    }

    /// <summary>
    /// Verifies that the provider stores, reads and clears data correctly.
    /// If there's a problem with the provider, this method should return false so we fall back to the FallbackByteStore
    /// </summary>
    private static bool TryUseProvider(IByteBuffer provider)
    {
        // Set it up with some dummy data and make sure we can get and set it.
        byte[] originalData = new byte[] { 0x00, 0x82, 0xFF };
        for (int i = 0; i < originalData.Length; ++i)
        {
            byte originalDatum = originalData[i];
            provider.WriteByte(i, ref originalDatum);
        }
        if (provider.Length() != originalData.Length)
            return false;

        for (int i = 0; i < originalData.Length; ++i)
        {
            byte newDatum;
            provider.ReadByte(i, out newDatum);
            if (newDatum != originalData[i])
                return false;
        }

        // Then clear it and make sure it's empty
        provider.Flush();
        if (provider.Length() != 0)
            return false;

        return true;
    }
}

sealed class ShortVariant : ValueBase
{
    private Int16 value;

    public Int16 GetShort()
    {
        return value;
    }

    public void SetShort(Int16 value)
    {
        this.value = value;
    }

    public override object ReadValue()
    {
        return GetShort();
    }

    public override void WriteValue(object value)
    {
        if (value is int)
        {
            SetShort((Int16)(int)value);
            return;
        }
        if (value is long)
        {
            SetShort((Int16)(long)value);
            return;
        }
        if (value is ushort)
        {
            SetShort((Int16)(ushort)value);
            return;
        }
        if (value is uint)
        {
            SetShort((Int16)(uint)value);
            return;
        }
        if (value is ulong)
        {
            SetShort((Int16)(ulong)value);
            return;
        }
        if (value is float)
        {
            SetShort((Int16)(float)value);
            return;
        }
        if (value is double)
        {
            SetShort((Int16)(double)value);
            return;
        }
        SetShort(System.Convert.ToInt16(value));
    }

    public override ValueBase Clone()
    {
        ShortVariant o = new ShortVariant();
        o.SetShort(this.value);
        o.SetDescription(Description);
        return o;
    }

    public override ValueBase CopyFrom(ValueBase sourceValue)
    {
        SetDescription(sourceValue.Description);

        switch (sourceValue.ValueModel)
        {
            case NodeValueModel.Boolean:
                SetShort((Int16)System.Convert.ToByte(((BooleanValueNode)sourceValue).Flag));
                break;
            case NodeValueModel.Byte:
                SetShort((Int16)((ByteValue)sourceValue).Value);
                break;
            case NodeValueModel.SByte:
                SetShort((Int16)((SByteValue)sourceValue).GetValue());
                break;
            case NodeValueModel.Int16:
                SetShort(((ShortVariant)sourceValue).GetShort());
                break;
            case NodeValueModel.Int32:
                SetShort((Int16)((IntValue)sourceValue).Value);
                break;
            case NodeValueModel.Int64:
                SetShort((Int16)((LongValue)sourceValue).Value);
                break;
            case NodeValueModel.Enum:
                SetShort(System.Convert.ToInt16((object)((EnumHolder)sourceValue).Value));
                break;
            case NodeValueModel.UInt16:
                SetShort((Int16)((UInt16Value)sourceValue).GetValue());
                break;
            case NodeValueModel.UInt32:
                SetShort((Int16)((UIntValue)sourceValue).GetUInt());
                break;
            case NodeValueModel.Char:
                SetShort((Int16)((BoolVariant)sourceValue).Value);
                break;
            case NodeValueModel.Double:
                SetShort((Int16)((DoubleValue)sourceValue).Value);
                break;
            case NodeValueModel.Single:
                SetShort((Int16)((FloatValue)sourceValue).GetSingle());
                break;
            case NodeValueModel.Pointer:
                SetShort((Int16)(int)((IntPtrValue)sourceValue).GetHandle());
                break;
            case NodeValueModel.Object:
                SetShort(System.Convert.ToInt16(((ObjectCell)sourceValue).GetValue()));
                break;

            // These cases are NOT implemented
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}

sealed class ObjectVariant : ValueBase
{
    private object value;

    public ObjectVariant(object value)
        : base(NodeValueModel.Struct)
    {
        if (value != null && !(value is ValueType))
            throw new ArgumentException();

        this.value = value;
    }

    public object GetObject()
    {
        return value;
    }

    public void SetObject(object value)
    {
        if (value != null && !(value is ValueType))
            throw new ArgumentException();

        this.value = value;
    }

    public override object ReadValue()
    {
        return GetObject();
    }

    public override void WriteValue(object value)
    {
        SetObject(value);
    }

    private static bool CanCopyFields(Type type)
    {
        if (type.IsGenericType && type.Namespace == ResourceStrings.GetString(-552959087))
        {
            string name = type.Name;
            if (name == ResourceStrings.GetString(-552959002) || name == ResourceStrings.GetString(-552958997))
                return false;
        }

        return true;
    }

    public override ValueBase CopyFrom(ValueBase sourceValue)
    {
        SetDescription(sourceValue.Description);

        switch (sourceValue.ValueModel)
        {
            case NodeValueModel.Object:
                SetObject(((ObjectCell)sourceValue).GetValue());
                break;
            case NodeValueModel.Struct:
                object sourceObject = ((ObjectVariant)sourceValue).GetObject();
                object targetObject = GetObject();
                if (targetObject != null && sourceObject != null)
                {
                    Type type = targetObject.GetType();
                    if (!type.IsPrimitive && !type.IsEnum && type == sourceObject.GetType() && CanCopyFields(type))
                    {
                        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                            field.SetValue(targetObject, field.GetValue(sourceObject));

                        break;
                    }
                }
                SetObject(sourceObject);
                break;
            default:
                SetObject(sourceValue.ReadValue());
                break;
        }

        return this;
    }

    public override ValueBase Clone()
    {
        ObjectVariant o = new ObjectVariant(this.value);
        o.SetDescription(Description);
        return o;
    }
}
#endif
