using System;

/// <summary>
///   The obfuscator's marker attribute (as on SummaryEntry.cs's PackedValue and CompositeKey members): it only
///   tags the member for the obfuscator and carries no data.
/// </summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
internal sealed class SuppressAttribute : Attribute
{
}
