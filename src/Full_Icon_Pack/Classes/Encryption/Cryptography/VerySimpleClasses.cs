/*
 * Refers to one element of an array by holding the array and a long index. It reads and writes
 * that element through Array.GetValue and Array.SetValue, which accept only one-dimensional
 * arrays. Assign accepts only a source of kind 24 and copies its array, index and ValueType; Clone
 * does the same from this instance. Both share the same array object rather than copying it, so
 * writes through a clone change the original array.
 */
using System;

/// <summary>
/// This class represents a reference to one element of an array.
/// </summary>
internal sealed class ArrayElementRef : TypedSlot
{
    // PRIVATE INSTANCE FIELDS --------------------------------------------

    private Array m_data;

    private long m_index;

    public Array Target()
    {
        return m_data;
    }

    public void Target(Array value)
    {
        m_data = value;
    }

    public long Index()
    {
        return m_index;
    }

    public void Index(long value)
    {
        m_index = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetValue()
    {
        // Throws when the index is outside the array's bounds.
        return m_data.GetValue(m_index);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetValue(object value)
    {
        m_data.SetValue(value, m_index);
    }

    public override ValueBase Assign(ValueBase target)
    {
        this.TransferProperties(target.GetBehaviour());

        if (target.GetKind() == 24)
        {
            ArrayElementRef source = (ArrayElementRef)target;

            this.Target(source.Target());
            this.Index(source.Index());
            this.ValueType(source.ValueType());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }

        return this;
    }

    public override ValueBase Clone()
    {
        ArrayElementRef target = new ArrayElementRef();
        target.Target(m_data);
        target.Index(m_index);
        target.ValueType(ValueType());
        target.TransferProperties(this.GetBehaviour());
        return target;
    }

    public override bool SetValue(TypedSlot target)
    {
        ArrayElementRef source = (ArrayElementRef)target;
        // Equal when both point at the same index of the same array instance; the casts to object
        // force a reference comparison.
        return this.Index() == source.Index() &&
            (object)this.Target() == (object)source.Target();
    }
}
