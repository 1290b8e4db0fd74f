/*
 * Marks a class, struct, method, interface or delegate with a one-byte priority, at most once per
 * target, and is not inherited.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
[Marker]
internal sealed class PriorityAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public readonly byte Priority;

    public PriorityAttribute(byte priority)
    {
        this.Priority = priority;
    }
}
