/*
 * Holds one entry's header: a name, an offset, a length, arrays of sections and entries, and a
 * flags byte that three predicates read bit by bit.
 */
using System.Runtime.CompilerServices;

internal sealed class EntryHeader
{
	private AlphaState[] sections;

	private string name;

	private IntegerHolder[] entries;

	private int offset;

	private int length;

	private byte flags;

	public IntegerHolder[] GetEntries()
	{
		return entries;
	}

	public void SetEntries(IntegerHolder[] value)
	{
		entries = value;
	}

	public AlphaState[] GetSections()
	{
		return sections;
	}

	public void SetSections(AlphaState[] value)
	{
		sections = value;
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
	}

	public int GetOffset()
	{
		return offset;
	}

	public void SetOffset(int value)
	{
		offset = value;
	}

	public int GetLength()
	{
		return length;
	}

	public void SetLength(int value)
	{
		length = value;
	}

	public byte GetFlags()
	{
		return flags;
	}

	public void SetFlags(byte value)
	{
		flags = value;
	}

	/// <summary>
	/// Each predicate tests a single bit on its own: bit 1 means encrypted, bit 0 hidden and bit 2
	/// locked. For example, flags 6 (binary 110) read as encrypted and locked but not hidden.
	/// Higher bits are ignored.
	/// </summary>
	public bool IsEncrypted()
	{
		return (GetFlags() & 2) != 0;
	}

	public bool IsHidden()
	{
		return (GetFlags() & 1) != 0;
	}

	public bool IsLocked()
	{
		return (GetFlags() & 4) != 0;
	}
}
