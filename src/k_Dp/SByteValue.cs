/*
 * Holds an sbyte within the ValueBase family. The Value setter accepts any boxed number and
 * narrows it to sbyte, and Clone makes a separate copy with the same tag. CopyFrom converts
 * another ValueBase in place according to the kind code it reports.
 */
using System;

internal sealed class SByteValue : ValueBase
{
    private sbyte value;

    public sbyte GetValue()
    {
        return this.value;
    }

    public void SetValue(sbyte newValue)
    {
        this.value = newValue;
    }

    public override object Value
    {
        get
        {
            return this.GetValue();
        }
        set
        {
            // Numeric types are narrowed with casts, which outside a checked context keep the low
            // 8 bits (int 200 becomes -56) and truncate fractions toward zero. Every other type,
            // including sbyte itself, decimal and strings, goes to Convert.ToSByte, which throws
            // OverflowException when the value is out of range.
            if (value is byte)
            {
                this.SetValue((sbyte)((byte)value));
                return;
            }
            if (value is short)
            {
                this.SetValue((sbyte)((short)value));
                return;
            }
            if (value is int)
            {
                this.SetValue((sbyte)((int)value));
                return;
            }
            if (value is long)
            {
                this.SetValue((sbyte)((long)value));
                return;
            }
            if (value is ushort)
            {
                this.SetValue((sbyte)((ushort)value));
                return;
            }
            if (value is uint)
            {
                this.SetValue((sbyte)((uint)value));
                return;
            }
            if (value is ulong)
            {
                this.SetValue((sbyte)((ulong)value));
                return;
            }
            if (value is float)
            {
                this.SetValue((sbyte)((float)value));
                return;
            }
            if (value is double)
            {
                this.SetValue((sbyte)((double)value));
                return;
            }
            this.SetValue(Convert.ToSByte(value));
        }
    }

    public override ValueBase Clone()
    {
        SByteValue clone = new SByteValue();
        clone.SetValue(this.value);
        // The tag is copied as well, so the clone stays tagged like the original.
        clone.SetTag(this.GetTag());
        return clone;
    }

    /// <summary>
    /// Converts in place and returns this rather than a new object.
    /// </summary>
    public override ValueBase CopyFrom(ValueBase source)
    {
        // The tag is overwritten before the kind is checked, so an unsupported kind still leaves
        // the source's tag here when the exception is thrown.
        this.SetTag(source.GetTag());
        // Each kind code must match the class cast in its case, otherwise InvalidCastException is
        // thrown. The cast cases wrap like the Value setter, while the Convert.ToSByte cases (7,
        // 15 and 19) throw on out-of-range values.
        switch (source.GetKind())
        {
            case 0:
                this.SetValue((sbyte)((int)((System.IntPtr)((IntPtrValue)source).GetHandle())));
                goto IL_177;
            case 1:
                this.SetValue((sbyte)((IntValue)source).GetInt());
                goto IL_177;
            case 3:
                this.SetValue((sbyte)((UIntValue)source).GetUInt());
                goto IL_177;
            case 7:
                this.SetValue(Convert.ToSByte(((ObjectCell)source).GetValue()));
                goto IL_177;
            case 8:
                this.SetValue((sbyte)((DoubleValue)source).GetDouble());
                goto IL_177;
            case 12:
                this.SetValue((sbyte)((ByteValue)source).Value);
                goto IL_177;
            case 13:
                this.SetValue((sbyte)((LongValue)source).Value);
                goto IL_177;
            case 14:
                this.SetValue((sbyte)((BoolVariant)source).GetValue());
                goto IL_177;
            case 15:
                this.SetValue(Convert.ToSByte(((BooleanValueNode)source).Flag));
                goto IL_177;
            case 16:
                this.SetValue((sbyte)((UInt16Value)source).GetValue());
                goto IL_177;
            case 17:
                this.SetValue(((SByteValue)source).GetValue());
                goto IL_177;
            case 19:
                this.SetValue(Convert.ToSByte((object)((EnumHolder)source).GetEnum()));
                goto IL_177;
            case 22:
                this.SetValue((sbyte)((FloatValue)source).GetSingle());
                goto IL_177;
            case 26:
                this.SetValue((sbyte)((ShortVariant)source).GetShort());
                goto IL_177;
        }
        // Reached only for kind codes that have no case above.
        throw new ArgumentOutOfRangeException();
        IL_177:
        return this;
    }
}
