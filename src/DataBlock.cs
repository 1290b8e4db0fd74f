/*
 * A slice of a byte array, given by offset and length, with a timestamp.
 */
using System;

internal sealed class DataBlock
{
	public byte[] Data;

	public int Offset;

	public int Length;

	public DateTime Timestamp;
}
