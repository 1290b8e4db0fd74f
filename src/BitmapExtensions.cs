using System;
using System.Drawing;
using System.Drawing.Imaging;

#pragma warning disable 1591

/// <summary>
/// Pixel helpers for 32-bit ARGB bitmaps.
/// </summary>
internal static class BitmapExtensions
{
    /// <summary>
    /// Only 32bpp ARGB is accepted, so the pointer loops can treat every pixel as 4 bytes. The
    /// whole bitmap is locked, so each caller must call UnlockBits in a finally block.
    /// </summary>
    private static BitmapData LockBitmap(Bitmap bitmap, ImageLockMode mode)
    {
        if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
            throw new ArgumentException(ResourceStrings.GetString(-552952549));

        return bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), mode, PixelFormat.Format32bppArgb);
    }

    /// <summary>
    /// Clears the first <paramref name="width"/> pixels of the bitmap.
    /// </summary>
    internal static unsafe void ClearPixelRow(this Bitmap bitmap, int width)
    {
        ArgumentChecks.RequireNotNull(bitmap, ResourceStrings.GetString(-552952495));
        BitmapData data = LockBitmap(bitmap, ImageLockMode.WriteOnly);
        try
        {
            byte* pixels = (byte*)data.Scan0.ToPointer();
            // Zeroes width 4-byte pixels, starting at Scan0 and working backwards. A width of zero
            // or less writes nothing.
            for (int offset = width * 4 - 4; offset >= 0; offset -= 4)
                *(int*)(pixels + offset) = 0;
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
    }

    /// <summary>
    /// Measures the length of the first run of non-transparent pixels in the first row.
    /// </summary>
    /// <returns>Length of the run, or 0 if the run doesn't end before the bitmap's width.</returns>
    internal static unsafe int MeasureTransparentGap(this Bitmap bitmap)
    {
        ArgumentChecks.RequireNotNull(bitmap, ResourceStrings.GetString(-552952495));
        BitmapData data = LockBitmap(bitmap, ImageLockMode.WriteOnly);
        // A value of -1 means no non-transparent pixel has been seen yet.
        int start = -1;
        int width = bitmap.Width;
        try
        {
            int* pixel = (int*)data.Scan0.ToPointer();
            for (int x = 0; x < width; pixel++, x++)
            {
                // Alpha is the top byte of the 32-bit value. The signed shift is nonzero for any
                // nonzero alpha, so only alpha 0 counts as transparent.
                if (*pixel >> 24 == 0)
                {
                    // Leading transparent pixels are skipped, and the first transparent pixel
                    // after the run ends it. Alphas 0,0,255,255,0 give start 2 and a result of 4 -
                    // 2 = 2.
                    if (start == -1)
                        continue;
                    return x - start;
                }
                if (start == -1)
                    start = x;
            }
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
        // Reached when the row is fully transparent or the run lasts to the last column.
        return 0;
    }

    /// <summary>
    /// Checks whether a row or a column of the bitmap is fully transparent.
    /// </summary>
    /// <param name="index">Index of the row or column.</param>
    /// <param name="row"><c>true</c> to check a row; <c>false</c> to check a column.</param>
    internal static bool IsRowOrColumnTransparent(this Bitmap bitmap, int index, bool row)
    {
        ArgumentChecks.RequireNotNull(bitmap, ResourceStrings.GetString(-552952495));
        // GetPixel needs no lock and works for any pixel format. The index must be below Height
        // for a row and below Width for a column.
        if (row)
        {
            for (int x = 0; x < bitmap.Width; x++)
            {
                if (bitmap.GetPixel(x, index).A != 0)
                    return false;
            }
        }
        else
        {
            for (int y = 0; y < bitmap.Height; y++)
            {
                if (bitmap.GetPixel(index, y).A != 0)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Scales the alpha channel of every pixel by <paramref name="alpha"/> / 255.
    /// </summary>
    public static unsafe void ScaleAlpha(this Bitmap bitmap, byte alpha)
    {
        ArgumentChecks.RequireNotNull(bitmap, ResourceStrings.GetString(-552952495));
        BitmapData data = LockBitmap(bitmap, ImageLockMode.ReadWrite);
        try
        {
            byte* pixels = (byte*)data.Scan0.ToPointer();
            float factor = alpha / 255f;
            // Starts at the last byte, which is the alpha of the last pixel in B,G,R,A order, and
            // steps by 4, so only alpha bytes change. With alpha 128 the factor is about 0.502,
            // and an alpha of 200 becomes 100.
            for (int offset = bitmap.Height * bitmap.Width * 4 - 1; offset >= 0; offset -= 4)
            {
                byte* value = pixels + offset;
                *value = (byte)(*value * factor);
            }
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
    }

    /// <summary>
    /// Converts the bitmap to gray scale, keeping its alpha channel.
    /// </summary>
    public static unsafe void ToGrayscale(this Bitmap bitmap)
    {
        ArgumentChecks.RequireNotNull(bitmap, ResourceStrings.GetString(-552952495));
        BitmapData data = LockBitmap(bitmap, ImageLockMode.ReadWrite);
        try
        {
            byte* pixels = (byte*)data.Scan0.ToPointer();
            // Bytes are B, G, R, A, and the alpha byte at offset + 3 is left alone. The weights
            // sum to 1, so the result fits in a byte. Pure red 255 gives 76.
            for (int offset = bitmap.Height * bitmap.Width * 4 - 4; offset >= 0; offset -= 4)
            {
                byte* blue = pixels + offset;
                byte* green = pixels + offset + 1;
                byte* red = pixels + offset + 2;
                byte gray = (byte)(0.299 * *red + 0.587 * *green + 0.114 * *blue);
                *red = gray;
                *green = gray;
                *blue = gray;
            }
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
    }
}
