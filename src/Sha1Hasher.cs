/*
 * Computes a SHA-1 digest incrementally. AddByte and AddBytes gather bytes into 4-byte words,
 * ProcessBlock stores each word big-endian in the schedule, and every 16 words (64 bytes)
 * ProcessChunk runs the 80 compression rounds into the five chaining values. WriteHashTo calls
 * Finish, which appends the 0x80 marker, zero fill and the 64-bit bit length, then writes the
 * 20-byte digest and calls Reset, so one instance can hash one message after another. Clone and
 * CopyFrom duplicate the full state in the middle of a message, so a copy can be finished without
 * disturbing the original.
 */
using System;

/// <summary>
/// Managed SHA1 hash computation.
/// </summary>
internal sealed class Sha1Hasher
{
    /// <summary>
    /// Round constants, one for each group of 20 rounds in ProcessChunk.
    /// </summary>
    private const uint Constant1 = 0x5A827999;
    private const uint Constant2 = 0x6ED9EBA1;
    private const uint Constant3 = 0x8F1BBCDC;
    private const uint Constant4 = 0xCA62C1D6;

    /// <summary>
    /// Holds the bytes of a word not yet complete; headOffset counts them.
    /// </summary>
    private byte[] headBuffer;
    private int headOffset;
    /// <summary>
    /// Total bytes added since Reset; Finish turns this into the bit length.
    /// </summary>
    private long bufferLengthLow;
    /// <summary>
    /// The five chaining values, updated after each 64-byte block and written out as the digest.
    /// </summary>
    private uint headerA;
    private uint headerB;
    private uint headerC;
    private uint headerD;
    private uint headerE;
    /// <summary>
    /// Number of message words already in chunkBuffer for the current block.
    /// </summary>
    private int chunkIndex;
    /// <summary>
    /// Entries 0 to 15 take the block's words; ProcessChunk derives entries 16 to 79 from them.
    /// </summary>
    private uint[] chunkBuffer = new uint[80];

    // PUBLIC INSTANCE CONSTRUCTORS ---------------------------------------

    public Sha1Hasher()
    {
        // Allocated before Reset, which clears it.
        headBuffer = new byte[4];
        Reset();
    }

    public Sha1Hasher(Sha1Hasher hashData)
    {
        // chunkBuffer is already allocated by its field initializer, so CopyStateFrom copies into
        // it.
        CopyStateFrom(hashData);
    }

    /// <summary>
    /// Adds 1 byte to be incorporated into the SHA1 report.
    /// </summary>
    /// <param name="data">Byte to add.</param>
    public void AddByte(byte data)
    {
        headBuffer[headOffset++] = data;
        // A complete word goes into the schedule at once and headOffset returns to 0.
        if (headOffset == headBuffer.Length)
        {
            ProcessBlock(headBuffer, 0);
            headOffset = 0;
        }

        bufferLengthLow++;
    }

    /// <summary>
    /// Adds a part of an array of bytes to be incorporated into the SHA1 report.
    /// </summary>
    /// <param name="data">Array of bytes containing the data to add.</param>
    /// <param name="offset">Position in data where the byte actually begins.</param>
    /// <param name="count">Number of bytes to be added.</param>
    public void AddBytes(byte[] data, int offset, int count)
    {
        // A negative count is treated as zero and adds nothing.
        count = Math.Max(0, count);

        int chunkCount = 0;

        // The pending partial word is completed first; if count runs out before it fills, the loop
        // ends without processing a word.
        if (headOffset != 0)
        {
            while (chunkCount < count)
            {
                headBuffer[headOffset++] = data[offset + chunkCount++];
                if (headOffset == 4)
                {
                    ProcessBlock(headBuffer, 0);
                    headOffset = 0;
                    break;
                }
            }
        }

        // Whole words are then read straight from data: with 1 byte pending and count 10, the
        // first loop takes 3 bytes, leaving 7, of which 7 & ~3 = 4 form one word and the last 3
        // wait in headBuffer.
        int dataRemaining = (count - chunkCount) & ~3;

        int fourByteLimit = chunkCount + dataRemaining;

        while (chunkCount < fourByteLimit)
        {
            ProcessBlock(data, offset + chunkCount);
            chunkCount += 4;
        }

        while (chunkCount < count)
        {
            headBuffer[headOffset++] = data[offset + chunkCount++];
        }

        // Counts every byte given, including those still waiting in headBuffer.
        bufferLengthLow += count;
    }

    public void Finish()
    {
        // Taken before padding, because the AddByte calls below also raise bufferLengthLow.
        long bitCount = bufferLengthLow << 3;

        AddByte((byte)0x80);

        // Zero bytes are added until the marker's word is complete and has gone to ProcessBlock.
        while (headOffset != 0)
        {
            AddByte((byte)0x0);
        }

        // Words between chunkIndex and 14 are already zero because Reset and ProcessChunk clear
        // them; for an empty message the marker fills word 0, the length 0 goes into words 14 and
        // 15, and one block is compressed.
        AppendLength(bitCount);

        // The block holding the length is compressed directly, since ProcessBlock would need
        // chunkIndex to reach 16.
        ProcessChunk();
    }

    public int BlockSize()
    {
        return 64;
    }

    private void CopyStateFrom(Sha1Hasher source)
    {
        headBuffer = new byte[source.headBuffer.Length];

        Buffer.BlockCopy(source.headBuffer, 0, headBuffer, 0, source.headBuffer.Length);

        headOffset = source.headOffset;
        bufferLengthLow = source.bufferLengthLow;

        headerA = source.headerA;
        headerB = source.headerB;
        headerC = source.headerC;
        headerD = source.headerD;
        headerE = source.headerE;

        Array.Copy(source.chunkBuffer, 0, chunkBuffer, 0, source.chunkBuffer.Length);

        chunkIndex = source.chunkIndex;
    }

    public int HashSize()
    {
        return 20;
    }

    public void ProcessBlock(byte[] data, int offset)
    {
        // Reads 4 bytes big-endian; offset must leave 4 readable bytes.
        chunkBuffer[chunkIndex] = SwapDword(data, offset);

        int index = chunkIndex + 1;

        chunkIndex = index;
        // 16 words make one 64-byte block.
        if (index == 16)
        {
            ProcessChunk();
        }
    }

    public void AppendLength(long data)
    {
        // Words 14 and 15 hold the length, so if the marker's word landed in word 14 (chunkIndex
        // 15), this block is compressed first and the length goes into a fresh, zeroed block.
        if (chunkIndex > 14)
        {
            ProcessChunk();
        }

        // High 32 bits first, then the low ones, storing the length big-endian.
        chunkBuffer[14] = (uint)(data >> 32);
        chunkBuffer[15] = (uint)data;
    }

    public int WriteHashTo(byte[] buffer, int offset)
    {
        // Finish and the Reset below change the state, so the same message cannot be continued
        // afterwards; clone first to keep it. buffer needs 20 bytes from offset.
        Finish();

        Write(headerA, buffer, offset);
        Write(headerB, buffer, offset + 4);
        Write(headerC, buffer, offset + 8);
        Write(headerD, buffer, offset + 12);
        Write(headerE, buffer, offset + 16);

        Reset();

        return 20;
    }

    public void Reset()
    {
        bufferLengthLow = 0;
        headOffset = 0;

        Array.Clear(headBuffer, 0, headBuffer.Length);

        // Standard SHA-1 initial chaining values.
        headerA = 0x67452301;
        headerB = 0xefcdab89;
        headerC = 0x98badcfe;
        headerD = 0x10325476;
        headerE = 0xc3d2e1f0;

        chunkIndex = 0;

        Array.Clear(chunkBuffer, 0, chunkBuffer.Length);
    }

    // FUNCTIONS ----------------------------------------------------------

    private static uint DoFunctionF(uint x, uint y, uint z)
    {
        // Choose: takes bits of y where x is 1 and bits of z where x is 0; used in rounds 0 to 19.
        return (x & y) | ((~x) & z);
    }

    private static uint DoFunctionG(uint x, uint y, uint z)
    {
        // Parity; used in rounds 20 to 39 and 60 to 79.
        return x ^ y ^ z;
    }

    private static uint DoFunctionH(uint x, uint y, uint z)
    {
        // Majority: a bit is 1 when at least two inputs have it; used in rounds 40 to 59.
        return (x & y) | (x & z) | (y & z);
    }

    private void ProcessChunk()
    {
        // This is just the crazy math described in sha 1 spec
        for (int e = 16; e < 80; e++)
        {
            // Each new schedule word is the XOR of four earlier words, rotated left by 1.
            uint tmp = chunkBuffer[e - 3] ^ chunkBuffer[e - 8] ^ chunkBuffer[e - 14] ^ chunkBuffer[e - 16];
            chunkBuffer[e] = (tmp << 1) | (tmp >> 31);
        }

        uint A = headerA;
        uint B = headerB;
        uint C = headerC;
        uint D = headerD;
        uint E = headerE;

        // index walks chunkBuffer from 0 to 79; each loop runs 4 times 5 steps, or 20 rounds.
        // Instead of shifting A to E at every step, the variables trade roles, and the 30-bit
        // rotation goes to the one that becomes the next C.
        int index = 0;

        for (int i = 0; i < 4; i++)
        {
            E += ((A << 5) | (A >> 27)) +
                DoFunctionF(B, C, D) + chunkBuffer[index++] + Constant1;
            B = (B << 30) | (B >> 2);

            D += ((E << 5) | (E >> 27)) +
                DoFunctionF(A, B, C) + chunkBuffer[index++] + Constant1;
            A = (A << 30) | (A >> 2);

            C += ((D << 5) | (D >> 27)) +
                DoFunctionF(E, A, B) + chunkBuffer[index++] + Constant1;
            E = (E << 30) | (E >> 2);

            B += ((C << 5) | (C >> 27)) +
                DoFunctionF(D, E, A) + chunkBuffer[index++] + Constant1;
            D = (D << 30) | (D >> 2);

            A += ((B << 5) | (B >> 27)) +
                DoFunctionF(C, D, E) + chunkBuffer[index++] + Constant1;
            C = (C << 30) | (C >> 2);
        }

        // This is just the crazy math described in sha 1 spec
        for (int i = 0; i < 4; i++)
        {
            E += ((A << 5) | (A >> 27)) +
                DoFunctionG(B, C, D) + chunkBuffer[index++] + Constant2;
            B = (B << 30) | (B >> 2);

            D += ((E << 5) | (E >> 27)) +
                DoFunctionG(A, B, C) + chunkBuffer[index++] + Constant2;
            A = (A << 30) | (A >> 2);

            C += ((D << 5) | (D >> 27)) +
                DoFunctionG(E, A, B) + chunkBuffer[index++] + Constant2;
            E = (E << 30) | (E >> 2);

            B += ((C << 5) | (C >> 27)) +
                DoFunctionG(D, E, A) + chunkBuffer[index++] + Constant2;
            D = (D << 30) | (D >> 2);

            A += ((B << 5) | (B >> 27)) +
                DoFunctionG(C, D, E) + chunkBuffer[index++] + Constant2;
            C = (C << 30) | (C >> 2);
        }

        // This is just the crazy math described in sha 1 spec
        for (int i = 0; i < 4; i++)
        {
            E += ((A << 5) | (A >> 27)) +
                DoFunctionH(B, C, D) + chunkBuffer[index++] + Constant3;
            B = (B << 30) | (B >> 2);

            D += ((E << 5) | (E >> 27)) +
                DoFunctionH(A, B, C) + chunkBuffer[index++] + Constant3;
            A = (A << 30) | (A >> 2);

            C += ((D << 5) | (D >> 27)) +
                DoFunctionH(E, A, B) + chunkBuffer[index++] + Constant3;
            E = (E << 30) | (E >> 2);

            B += ((C << 5) | (C >> 27)) +
                DoFunctionH(D, E, A) + chunkBuffer[index++] + Constant3;
            D = (D << 30) | (D >> 2);

            A += ((B << 5) | (B >> 27)) +
                DoFunctionH(C, D, E) + chunkBuffer[index++] + Constant3;
            C = (C << 30) | (C >> 2);
        }

        // This is just the crazy math described in sha 1 spec
        for (int i = 0; i < 4; i++)
        {
            E += ((A << 5) | (A >> 27)) +
                DoFunctionG(B, C, D) + chunkBuffer[index++] + Constant4;
            B = (B << 30) | (B >> 2);

            D += ((E << 5) | (E >> 27)) +
                DoFunctionG(A, B, C) + chunkBuffer[index++] + Constant4;
            A = (A << 30) | (A >> 2);

            C += ((D << 5) | (D >> 27)) +
                DoFunctionG(E, A, B) + chunkBuffer[index++] + Constant4;
            E = (E << 30) | (E >> 2);

            B += ((C << 5) | (C >> 27)) +
                DoFunctionG(D, E, A) + chunkBuffer[index++] + Constant4;
            D = (D << 30) | (D >> 2);

            A += ((B << 5) | (B >> 27)) +
                DoFunctionG(C, D, E) + chunkBuffer[index++] + Constant4;
            C = (C << 30) | (C >> 2);
        }

        // Store the 5 numbers
        headerA += A;
        headerB += B;
        headerC += C;
        headerD += D;
        headerE += E;

        // Words 0 to 15 are cleared so that a final block built by Finish has zeros in unused
        // words; words 16 to 79 are recomputed on every call.
        chunkIndex = 0;

        Array.Clear(chunkBuffer, 0, 16);
    }

    // PRIVATE INSTANCE METHODS -------------------------------------------

    private static void Write(uint value, byte[] buffer, int index)
    {
        byte[] targetBuffer = buffer;

        int targetIndex = index;

        // Writes big-endian from the last byte backwards: 0x67452301 becomes 67 45 23 01.
        for (int i = 4; --i >= 0; value >>= 8)
        {
            targetBuffer[targetIndex + i] = (byte)value;
        }
    }

    private static uint SwapDword(byte[] data, int index)
    {
        // Bytes 01 02 03 04 are read as 0x01020304.
        return
            ((uint)data[index] << 24) |
            ((uint)data[index + 1] << 16) |
            ((uint)data[index + 2] << 8) |
            data[index + 3];
    }

    public Sha1Hasher Clone()
    {
        // The copy has its own buffers, so finishing it leaves this hasher able to take more data.
        return new Sha1Hasher(this);
    }

    public void CopyFrom(Sha1Hasher source)
    {
        // Replaces all of this instance's state; headBuffer is reallocated and chunkBuffer is
        // overwritten in place.
        CopyStateFrom(source);
    }
}
