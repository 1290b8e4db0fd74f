/*
 * Attribute that can be applied at most once to a module and holds one integer Tag set by its
 * constructor.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleFlag]
internal sealed class ModuleTagAttribute : Attribute
{
    public readonly int Tag;

    public ModuleTagAttribute(int a)
    {
        Tag = a;
    }
}
