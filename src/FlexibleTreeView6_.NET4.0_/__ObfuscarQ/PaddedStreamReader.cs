/*
 * Wraps a decrypting block transform and strips a padding header from each decoded block,
 * returning only the payload bytes that follow it. The constructor rejects a null or encrypting
 * transform and sizes a scratch buffer to the inner transform's output block. TransformBlock
 * decodes each block into that shared buffer, checks its layout, and copies the bytes after the
 * first zero separator to the caller's output. Dispose releases the inner transform.
 */
using System;
using System.Security.Cryptography;

internal sealed class PaddedStreamReader : ICryptoTransformer, IDisposable
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private RecoveringTransform baseTransform;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private byte[] buffer;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly int inputBlockSize;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly int outputBlockSize;

	public PaddedStreamReader(RecoveringTransform baseTransform)
	{
		if (baseTransform == null)
		{
			throw new ArgumentNullException();
		}
		if (baseTransform.IsEncrypting())
		{
			throw new System.NotSupportedException();
		}
		this.baseTransform = baseTransform;
		// Every DecodeBlock call reuses this buffer, so a single instance must not decode two
		// blocks at the same time.
		this.buffer = new byte[baseTransform.GetOutputBlockSize()];
		this.inputBlockSize = this.ReadInputBlockSize();
		this.outputBlockSize = this.ReadOutputBlockSize();
	}

	private int ReadInputBlockSize()
	{
		return this.baseTransform.GetInputBlockSize();
	}

	private int ReadOutputBlockSize()
	{
		// At least ten bytes of every accepted block come before the payload, so this is the
		// largest payload one block can return. For example, a 128-byte block yields at most 118
		// bytes.
		return this.baseTransform.GetOutputBlockSize() - 10;
	}

	public int GetInputBlockSize()
	{
		return this.inputBlockSize;
	}

	public int GetOutputBlockSize()
	{
		return this.outputBlockSize;
	}

	public int TransformBlock(byte[] input, int offset, int length, byte[] output, int outOffset, RandomNumberGenerator rng)
	{
		return this.DecodeBlock(input, offset, length, output, outOffset, rng);
	}

	private int DecodeBlock(byte[] input, int offset, int length, byte[] output, int outOffset, RandomNumberGenerator rng)
	{
		int blockSize = this.baseTransform.GetOutputBlockSize();
		byte[] block = this.buffer;
		this.baseTransform.TransformBlock(input, offset, length, block, 0, rng);
		byte header = block[0];
		bool invalid = header != 2;
		int dataStart = FindSeparator(header, block, 0, blockSize);
		dataStart++;
		// A block is accepted only if byte 0 is 2 and a zero byte sits at index 9 or later. If no
		// zero is found, FindSeparator returns -1, dataStart becomes 0, and this check throws.
		if (invalid || dataStart < 10)
		{
			throw new System.InvalidOperationException(ResourceStrings.afh(-552959165));
		}
		// Example: a 128-byte block with its first zero at index 20 gives a dataStart of 21, so
		// 107 bytes are copied.
		int count = blockSize - dataStart;
		Buffer.BlockCopy(block, dataStart, output, outOffset, count);
		return count;
	}

	private static int FindSeparator(byte header, byte[] input, int offset, int length)
	{
		// The scan starts at the byte after offset, so the header byte itself is never taken as
		// the separator.
		for (int index = offset + 1; index != offset + length; index++)
		{
			if (input[index] == 0)
			{
				return index;
			}
		}
		return -1;
	}

	public void Dispose()
	{
		if (this.baseTransform != null)
		{
			this.baseTransform.Dispose();
			this.baseTransform = null;
		}
	}
}
