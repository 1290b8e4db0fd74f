/*
 * Stores a native-sized unsigned integer as a ValueBase, with cloning, boxing and conversion from
 * other value kinds chosen by a numeric kind code.
 */
using System;

internal sealed class NativeIntHolder : ValueBase
{
    private nuint nativeValue;

    public nuint Value() { return nativeValue; }

    public void Value(nuint value) { nativeValue = value; }

    /// <summary>
    /// The copy carries the tag as well as the value.
    /// </summary>
    public override ValueBase Clone() { var result = new NativeIntHolder(); result.Value(nativeValue); result.SetTag(GetTag()); return result; }

    public override object BoxedValue
    {
        get { return Value(); }
        // Unboxing cast, so the object must be a boxed nuint rather than another integer type.
        set { Value((nuint)value); }
    }

    /// <summary>
    /// Takes the source's tag first, then converts by kind code; signed and floating sources pass
    /// through a ulong cast, and enums go through Convert.ToUInt64.
    /// </summary>
    public override ValueBase CopyFrom(ValueBase value)
    {
        SetTag(value.GetTag());
        switch (value.GetKind())
        {
            case 1: Value((UIntPtr)(ulong)((IntValue)value).GetValue()); break;
            case 3: Value((UIntPtr)((UIntValue)value).GetUInt()); break;
            case 7: Value((nuint)((ObjectCell)value).GetValue()); break;
            case 8: Value((UIntPtr)(ulong)((DoubleValue)value).GetValue()); break;
            // These codes and any unlisted one throw ArgumentOutOfRangeException after the tag has
            // already been copied.
            case 9: case 10: case 11: case 15: case 17: case 18: case 21: default: throw new ArgumentOutOfRangeException();
            case 12: Value((UIntPtr)(uint)((ByteValue)value).Value()); break;
            case 13: Value((UIntPtr)(ulong)((LongValue)value).Value()); break;
            case 14: Value((UIntPtr)((BoolVariant)value).GetValue()); break;
            case 16: Value((UIntPtr)(uint)((UInt16Value)value).GetValue()); break;
            case 19: Value(new UIntPtr(Convert.ToUInt64((object)((EnumHolder)value).GetEnum()))); break;
            case 20: Value(((NativeIntHolder)value).Value()); break;
            case 22: Value((UIntPtr)(ulong)((FloatValue)value).GetSingle()); break;
        }
        return this;
    }
}
