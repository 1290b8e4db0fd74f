/*
 * Sealed holder of one byte, an int counter and a ByteSource.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

internal sealed class CryptoState
{
	private byte buffer;

	private int bitsLeft;

	private ByteSource source;
}
