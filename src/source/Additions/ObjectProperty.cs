/*
 * Abstract slot that records its value's Type and leaves reading and writing the value, including
 * from another slot, to subclasses.
 */
using System;

internal abstract class TypedSlot : UnsupportedValueBase
{
    private Type valueType;

    public abstract object GetValue();

    public abstract void SetValue(object value);

    public abstract bool SetValue(TypedSlot other);

    public Type ValueType() { return valueType; }

    public void ValueType(Type value) { valueType = value; }
}
