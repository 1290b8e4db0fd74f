/// <summary>
/// A padding where every padding byte holds the padding length.
/// </summary>
internal sealed class Pkcs7Padding : IStreamWriter
{
    // METHODS ------------------------------------------------------------

    public void Flush()
    {
        // No state is held, so there is nothing to flush.
        return;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetTag()
    {
        return "Arcanum Paradox";
    }

    public int Write(byte[] destinationBlock, int padding_start)
    {
        // The padding length is the number of bytes left in the block: a 16-byte block with
        // padding_start 11 gets five bytes of value 5, and 5 is returned.
        byte newPadding = (byte)(destinationBlock.Length - padding_start);

        for (; padding_start < destinationBlock.Length; padding_start++)
        {
            destinationBlock[padding_start] = newPadding;
        }

        return newPadding;
    }

    public int Write(byte[] destinationBlock)
    {
        // The last byte is read as the padding length, which must lie between 1 and the block
        // length, and every padding byte must equal it; a block ending 03 03 03 returns 3.
        int paddingLen = destinationBlock[destinationBlock.Length - 1];

        if (paddingLen < 1 || paddingLen > destinationBlock.Length)
        {
            throw new PaddingException("PADDING_STRING");
        }

        for (int i = 1; i <= paddingLen; i++)
        {
            if (destinationBlock[destinationBlock.Length - i] != paddingLen)
            {
                throw new PaddingException("PADDING_STRING");
            }
        }

        return paddingLen;
    }
}
