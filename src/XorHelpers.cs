/// <summary>
/// XORs the bytes of an integer into a buffer at an offset, lowest byte first.
/// </summary>
internal static class XorHelpers
{
	/// <summary>
	/// Needs four bytes from the offset onward; otherwise indexing past the end throws.
	/// </summary>
	public static void XorInt32(byte[] buffer, int offset, int value)
	{
		for (int i = 0; i < 4; i++)
		{
			buffer[offset++] ^= (byte)((uint)value >> i * 8);
		}
	}

	public static void XorInt32Bounded(byte[] buffer, int offset, int value)
	{
		for (int i = 0; i < 4; i++)
		{
			// Stops at the buffer's end instead of throwing. For example, value 0x11223344 at the
			// last index changes only that byte, with 0x44.
			if (offset >= buffer.Length)
			{
				break;
			}
			buffer[offset++] ^= (byte)((uint)value >> i * 8);
		}
	}

	public static void XorInt64(byte[] buffer, int offset, long value)
	{
		for (int i = 0; i < 8; i++)
		{
			buffer[offset++] ^= (byte)((ulong)value >> i * 8);
		}
	}
}
