using System;

#pragma warning disable 1591

/// <summary>
/// Holds a 64-bit signed integer value.
/// </summary>
internal sealed partial class LongValue : ValueBase
{
    #region Private members

    /// <summary>
    /// Actual long value.
    /// </summary>
    private long value;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <c>LongValue</c> class with the given long value.
    /// </summary>
    /// <param name="value">A 64-bit long integer.</param>
    public LongValue(long value) : this() => this.value = value;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the long value.
    /// </summary>
    public long Value
    {
        get
        {
            return value;
        }
        set
        {
            this.value = value;
        }
    }

    /// <summary>
    /// Gets or sets the value as an <c>Object</c>.
    /// </summary>
    public override object ObjectValue
    {
        get
        {
            return Value;
        }
        set
        {
            // A ulong is cast, so it wraps instead of throwing; ulong.MaxValue becomes -1.
            // Convert.ToInt64 would throw OverflowException above long.MaxValue.
            if (value is ulong @ulong)
                Value = (long)@ulong;
            else if (value is float)
                Value = (long)(float)value;
            else if (value is double)
                Value = (long)(double)value;
            else
                Value = Convert.ToInt64(value);
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Makes a deep copy of this value.
    /// </summary>
    /// <returns>Copy of this value.</returns>
    public override ValueBase Clone()
    {
        LongValue copy = new LongValue();
        copy.Value = this.Value;
        // DataType is copied with the value so the clone keeps the same type tag.
        copy.DataType = this.DataType;
        return copy;
    }

    /// <summary>
    /// Sets the value of this instance with the value of the specified one.
    /// </summary>
    /// <param name="data">Value used for setting the value of this instance.</param>
    /// <returns>This instance with the new value applied.</returns>
    /// <exception cref="ArgumentOutOfRangeException">The kind of <paramref name="data"/> can't be converted.</exception>
    public override ValueBase AssignFrom(ValueBase data)
    {
        // DataType is set before the switch, so it is already overwritten when an unsupported kind
        // throws.
        DataType = data.DataType;
        switch (data.Kind)
        {
            case ValueKind.Boolean:
                // true gives 1 and false gives 0.
                Value = Convert.ToByte(((BooleanValueNode)data).Flag);
                break;
            case ValueKind.Byte:
                Value = ((ByteValue)data).Value;
                break;
            case ValueKind.Int16:
                Value = ((ShortVariant)data).GetShort();
                break;
            case ValueKind.Int32:
                Value = ((IntValue)data).Value;
                break;
            case ValueKind.SByte:
                Value = ((SByteValue)data).GetValue();
                break;
            case ValueKind.UInt16:
                Value = ((UInt16Value)data).GetValue();
                break;
            case ValueKind.UInt32:
                Value = ((UIntValue)data).GetUInt();
                break;
            case ValueKind.Int64:
                Value = ((LongValue)data).Value;
                break;
            case ValueKind.UInt64:
                Value = (long)((BoolVariant)data).Value;
                break;
            case ValueKind.Enum:
                Value = Convert.ToInt64((object)((EnumHolder)data).Value);
                break;
            case ValueKind.Object:
                Value = Convert.ToInt64(((ObjectCell)data).GetValue());
                break;
            case ValueKind.IntPtr:
                Value = (long)((IntPtrValue)data).GetHandle();
                break;
            case ValueKind.UIntPtr:
                Value = (long)(ulong)((NativeIntHolder)data).Value;
                break;
            case ValueKind.Single:
                // Float and double values truncate toward zero, so -1.9 becomes -1.
                Value = (long)((FloatValue)data).GetSingle();
                break;
            case ValueKind.Double:
                Value = (long)((DoubleValue)data).Value;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    #endregion
}
