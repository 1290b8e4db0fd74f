/*
 * Base for values that allow neither reading nor writing; both Value overloads throw
 * InvalidOperationException.
 */
using System;

internal abstract class UnsupportedValueBase : ValueBase
{
    public override object Value()
    {
        throw new InvalidOperationException();
    }

    public override void Value(object a)
    {
        throw new InvalidOperationException();
    }
}
