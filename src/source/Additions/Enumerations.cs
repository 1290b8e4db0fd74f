/*
 * Wraps an Enum value, replacing null with a private zero-valued sentinel member.
 */
using System;

internal sealed partial class EnumHolder : ValueBase // Enumeration
{
    private Enum enumValue;

    public EnumHolder(Enum value) : this() { enumValue = value ?? (Enum)EmptyEnumSentinel.Value; }

    private enum EmptyEnumSentinel : int { Value = 0 }
}
