/*
 * Feeds data through a block cipher one whole block at a time and pads the last block, for either
 * encryption or decryption. InitializeMode must run first: it sets the direction, clears state and
 * prepares the padding and the cipher. WriteBlocks then passes full blocks through the cipher
 * while keeping a tail in the block buffer. TransformFinal pads that tail when encrypting or
 * strips the padding when decrypting, and then resets.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class BlockPaddingStream : BlockStreamBase
{
	private readonly IStreamWriter padding;

	public BlockPaddingStream(IBlockCipher cipher, IStreamWriter padding)
	{
		bev = cipher;
		this.padding = padding;
		bes = new byte[cipher.GetBlockSize()];
		bet = 0;
	}

	public override void InitializeMode(bool forEncryption, CipherParameters parameters)
	{
		beu = forEncryption;
		Reset();
		padding.Flush();
		bev.SetMode(forEncryption, parameters);
	}

	/// <summary>
	/// Rounds the buffered bytes plus the new bytes up to whole blocks, and when encrypting an
	/// exact multiple gains one extra padding block. With 16-byte blocks, 5 buffered bytes and 27
	/// new bytes total 32, which gives 48 when encrypting and 32 when decrypting.
	/// </summary>
	public override int GetOutputLength(int length)
	{
		int total = length + bet;
		int remainder = total % bes.Length;
		if (remainder == 0)
		{
			if (!beu)
			{
				return total;
			}
			return total + bes.Length;
		}
		return total - remainder + bes.Length;
	}

	public override int GetInputLength(int length)
	{
		int total = length + bet;
		int remainder = total % bes.Length;
		if (remainder != 0)
		{
			return total - remainder;
		}
		return total - bes.Length;
	}

	public override int WriteBlocks(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
	{
		if (length < 0)
		{
			throw new ArgumentException(ResourceStrings.afh(-552959917));
		}
		int blockSize = GetDigestSize();
		int outputLength = GetInputLength(length);
		if (outputLength > 0 && outputOffset + outputLength > output.Length)
		{
			throw new CryptoException(ResourceStrings.afh(-552959867));
		}
		int written = 0;
		int gap = bes.Length - bet;
		// The buffer is filled and processed only when the input overflows its free space. The
		// loop's strict comparison leaves the last full block buffered for TransformFinal, and
		// decryption requires exactly one full block there.
		if (length > gap)
		{
			Array.Copy(input, inputOffset, bes, bet, gap);
			written += bev.Update(bes, 0, output, outputOffset);
			bet = 0;
			length -= gap;
			inputOffset += gap;
			while (length > bes.Length)
			{
				written += bev.Update(input, inputOffset, output, outputOffset + written);
				length -= blockSize;
				inputOffset += blockSize;
			}
		}
		Array.Copy(input, inputOffset, bes, bet, length);
		bet += length;
		return written;
	}

	public override int TransformFinal(byte[] output, int outputOffset)
	{
		int blockSize = bev.GetBlockSize();
		int written = 0;
		if (beu)
		{
			if (bet == blockSize)
			{
				if (outputOffset + 2 * blockSize > output.Length)
				{
					Reset();
					throw new CryptoException(ResourceStrings.afh(-552959867));
				}
				written = bev.Update(bes, 0, output, outputOffset);
				bet = 0;
			}
			padding.Write(bes, bet);
			written += bev.Update(bes, 0, output, outputOffset + written);
			Reset();
		}
		else
		{
			if (bet == blockSize)
			{
				written = bev.Update(bes, 0, bes, 0);
				bet = 0;
			}
			else
			{
				Reset();
				throw new CryptoException(ResourceStrings.afh(-552957970));
			}
			try
			{
				written -= padding.Write(bes);
				Array.Copy(bes, 0, output, outputOffset, written);
			}
			finally
			{
				Reset();
			}
		}
		return written;
	}
}
