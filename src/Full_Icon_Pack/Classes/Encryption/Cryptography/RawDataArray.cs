/*
 * Stores a single byte as one concrete ValueBase and converts into it from boxed objects and from
 * other ValueBase kinds. Clone and Assign carry over the behaviour from GetBehaviour through
 * TransferProperties along with the value. BoxedValue narrows integer and floating-point inputs
 * with explicit casts and sends everything else through Convert.ToByte. Assign picks the
 * conversion by the source's GetKind code and rejects codes that have no case.
 */
using System;

/// <summary>
/// This class holds a byte value.
/// </summary>
internal sealed class ByteValue : ValueBase
{
    private byte byteValue;

    // METHODS ------------------------------------------------------------

    public byte Value()
    {
        return byteValue;
    }

    public void Value(byte value)
    {
        byteValue = value;
    }

    public override ValueBase Clone()
    {
        ByteValue result = new ByteValue();
        result.Value(byteValue);
        result.TransferProperties(this.GetBehaviour());
        return result;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object BoxedValue()
    {
        return Value();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void BoxedValue(object obj)
    {
        // Explicit casts keep the low 8 bits in an unchecked context, so int 300 becomes 44;
        // floating values lose their fraction, so 3.9 becomes 3.
        if (obj is short)
        {
            Value((byte)(short)obj);
            return;
        }

        if (obj is int)
        {
            Value((byte)(int)obj);
            return;
        }

        if (obj is long)
        {
            Value((byte)(long)obj);
            return;
        }

        if (obj is ushort)
        {
            Value((byte)(ushort)obj);
            return;
        }

        if (obj is uint)
        {
            Value((byte)(uint)obj);
            return;
        }

        if (obj is ulong)
        {
            Value((byte)(ulong)obj);
            return;
        }

        if (obj is float)
        {
            Value((byte)(float)obj);
            return;
        }

        if (obj is double)
        {
            Value((byte)(double)obj);
            return;
        }

        // byte, sbyte, bool, decimal, string and any other type go through Convert.ToByte, which
        // throws OverflowException for numbers outside 0 to 255 and gives 0 for null.
        Value(Convert.ToByte(obj));
    }

    public override ValueBase Assign(ValueBase source)
    {
        // Behaviour is taken from the source before its kind is checked, so it has already been
        // copied when an unsupported kind throws below.
        this.TransferProperties(source.GetBehaviour());

        // Each kind code is paired with the class the source is cast to; a source whose class does
        // not match its code throws InvalidCastException.
        switch (source.GetKind())
        {
            case 15:

                BooleanValueNode source15 = (BooleanValueNode)source;

                // true gives 1 and false gives 0.
                Value(Convert.ToByte(source15.Flag()));

                break;

            case 12:

                ByteValue source12 = (ByteValue)source;

                Value(source12.Value());

                break;

            case 26:

                ShortVariant source26 = (ShortVariant)source;

                Value((byte)source26.GetShort());

                break;

            case 1:

                IntValue source1 = (IntValue)source;

                Value((byte)source1.GetInt());

                break;

            case 13:

                LongValue source13 = (LongValue)source;

                Value((byte)source13.Value());

                break;

            case 17:

                SByteValue source17 = (SByteValue)source;

                Value((byte)source17.GetValue());

                break;

            case 19:

                EnumHolder source19 = (EnumHolder)source;

                // The enum is boxed and converted by Convert.ToByte, which throws
                // OverflowException for values outside 0 to 255.
                Value(Convert.ToByte((object)source19.GetValue()));

                break;

            case 8:

                DoubleValue source8 = (DoubleValue)source;

                Value((byte)source8.GetDouble());

                break;

            case 22:

                FloatValue source22 = (FloatValue)source;

                Value((byte)source22.GetSingle());

                break;

            case 0:

                IntPtrValue source0 = (IntPtrValue)source;

                Value((byte)(int)source0.GetHandle());

                break;

            case 20:

                NativeIntHolder source20 = (NativeIntHolder)source;

                Value((byte)(uint)source20.Value());

                break;

            case 16:

                UInt16Value source16 = (UInt16Value)source;

                Value((byte)source16.GetValue());

                break;

            case 3:

                UIntValue source3 = (UIntValue)source;

                Value((byte)source3.GetUInt());

                break;

            case 14:

                BoolVariant source14 = (BoolVariant)source;

                Value((byte)source14.GetValue());

                break;

            case 7:

                ObjectCell source7 = (ObjectCell)source;

                // A null value gives 0 through Convert.ToByte(object).
                Value(Convert.ToByte(source7.GetValue()));

                break;

            case 2:
            case 4:
            case 5:
            case 6:
            case 9:
            case 10:
            case 11:
            case 18:
            case 21:
            case 23:
            case 24:
            case 25:
            default:

                throw new ArgumentOutOfRangeException();
        }

        // Returns this instance, not a copy.
        return this;
    }
}
