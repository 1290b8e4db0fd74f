/*
 * Holds a boolean value and converts it from other value nodes. CopyFrom first copies shared
 * properties, then switches on the source's DataTypeID to read it through its concrete type and
 * turn it into a bool. Clone builds a new node with the same flag and properties.
 */
using System;

internal sealed class BooleanValueNode : ValueBase {
    private bool flagValue;

    public bool Flag() {
        return this.flagValue;
    }
    public void Flag(bool Value) {
        this.flagValue = Value;
    }
    /// <summary>
    /// Setting goes through Convert.ToBoolean, so numbers map nonzero to true and strings must read
    /// "True" or "False".
    /// </summary>
    public override object ObjectValue {
        get {
            return Flag();
        }
        set {
            Flag(Convert.ToBoolean(value));
        }
    }


	#region Assignment
	public override ValueBase CopyFrom(ValueBase other) {
		// Properties are copied before the type switch, so they change even when an unknown type
		// ID then throws.
		copyPropertiesFrom(other.copyPropertiesTo());

		switch (other.DataTypeID) {
			// Each case casts to the concrete type for that ID; numeric sources become true when
			// nonzero, so an IntValue of 5 gives true and 0 gives false.
			case 15: // Own Kind
				Flag(((BooleanValueNode)other).Flag());
				break;
			case 1:
				Flag(Convert.ToBoolean(((IntValue)other).GetValue()));
				break;
			case 13:
				Flag(Convert.ToBoolean(((LongValue)other).Value));
				break;
			case 3:
				Flag(Convert.ToBoolean(((UIntValue)other).GetUInt()));
				break;
			case 14:
				Flag(Convert.ToBoolean(((BoolVariant)other).GetValue()));
				break;
			case 16:
				Flag(Convert.ToBoolean(((UInt16Value)other).GetValue()));
				break;
			case 0:
				// A handle counts as true when it isn't IntPtr.Zero.
				Flag(((IntPtrValue)other).GetHandle() != IntPtr.Zero);
				break;
			case 20:
				Flag(Convert.ToBoolean((object)((NativeIntHolder)other).Value));
				break;
			case 7:
				// The object-based overload of Convert.ToBoolean returns false for null and throws
				// for values that don't implement IConvertible.
				Flag(Convert.ToBoolean(((ObjectCell)other).GetValue()));
				break;
			case 17:
				Flag(Convert.ToBoolean(((SByteValue)other).GetValue()));
				break;
			case 12:
				Flag(Convert.ToBoolean(((ByteValue)other).Value));
				break;
			case 19:
				Flag(Convert.ToBoolean((object)((EnumHolder)other).GetValue()));
				break;
			case 26:
				Flag(Convert.ToBoolean(((ShortVariant)other).GetShort()));
				break;
			default:
				// Any other DataTypeID is rejected.
				throw new ArgumentOutOfRangeException();
		}

		return this;
	}
	#endregion Assignment

	#region Interface
	public override ValueBase Clone() {
		BooleanValueNode retVal = new BooleanValueNode();
		retVal.Flag(flagValue);
		retVal.copyPropertiesFrom(copyPropertiesTo());
		return retVal;
	}
	#endregion Interface
}
