/*
 * Wraps an IntPtr as a ValueBase node value, boxing it for GetValue and unboxing it in SetValue.
 * CopyFrom switches on the source's type code to turn many other value kinds into a pointer-sized
 * handle. Clone and CopyFrom both carry the IsInitial flag over with the handle.
 */
using System;

/// <summary>
/// Represents a native pointer value.
/// </summary>
internal sealed class IntPtrValue : ValueBase
{
	private IntPtr _handle;

	public IntPtr GetHandle()
	{
		IntPtr result = _handle;
		return result;
	}
	public void SetHandle(IntPtr value)
	{
		_handle = value;
	}

	public override ValueBase Clone()
	{
		IntPtrValue clone = new IntPtrValue();
		clone.SetHandle(_handle);
		clone.SetIsInitial(GetIsInitial());
		return clone;
	}

	/// <summary>
	/// Returns the content value associated to this node value.
	/// </summary>
	/// <returns>The content value associated to this column.</returns>
	[System.Runtime.CompilerServices.SpecialName]
	public override object GetValue()
	{
		object result = GetHandle();
		return result;
	}
	/// <summary>
	/// Sets the associated content value.
	/// </summary>
	/// <param name="value">The pointer value to set the value to.</param>
	[System.Runtime.CompilerServices.SpecialName]
	public override void SetValue(object value)
	{
		// Unboxing needs a boxed IntPtr; any other type throws InvalidCastException and null
		// throws NullReferenceException.
		SetHandle((IntPtr)value);
	}

	public override ValueBase CopyFrom(ValueBase value)
	{
		// IsInitial is copied before the switch, so it changes even when the type code is rejected
		// below.
		SetIsInitial(value.GetIsInitial());
		int valueType = value.GetValueType();
		// Each case casts the source to its wrapper type and converts it to IntPtr; floating
		// values go through long, which truncates toward zero, so 3.9 becomes 3 and -3.9 becomes
		// -3.
		switch (valueType) {
		case 0:
			SetHandle(((IntPtrValue)value).GetHandle());
			break;
		case 12:
			SetHandle((IntPtr)(int)((ByteValue)value).Value());
			break;
		case 26:
			SetHandle((IntPtr)(int)((ShortVariant)value).GetShort());
			break;
		case 1:
			SetHandle((IntPtr)((IntValue)value).GetInt());
			break;
		case 17:
			SetHandle((IntPtr)(int)((SByteValue)value).GetValue());
			break;
		case 16:
			SetHandle((IntPtr)(int)((UInt16Value)value).GetValue());
			break;
		case 3:
			// Widening through long keeps values above int.MaxValue from turning negative.
			SetHandle((IntPtr)(long)((UIntValue)value).GetUInt());
			break;
		case 13:
			SetHandle((IntPtr)((LongValue)value).Value());
			break;
		case 14:
			SetHandle((IntPtr)(long)((BoolVariant)value).GetData());
			break;
		case 7:
			SetHandle((IntPtr)((ObjectCell)value).GetValue());
			break;
		case 22:
			SetHandle((IntPtr)(long)((FloatValue)value).GetSingle());
			break;
		case 19:
			SetHandle(new IntPtr(Convert.ToInt64((object)((EnumHolder)value).GetEnum())));
			break;
		case 8:
			SetHandle((IntPtr)(long)((DoubleValue)value).GetDouble());
			break;
		case 21:
			MethodToken token = (MethodToken)value;
			SetHandle(token.GetHandle());
			break;
		default:
			// Type codes with no case throw ArgumentOutOfRangeException.
			throw new ArgumentOutOfRangeException();
		}
		// Returns this so calls can be chained.
		return this;
	}
}
