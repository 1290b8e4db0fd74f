namespace QuataVik.FlexibleTreeView
{
	using System.Drawing;

	internal static class BitmapManager
	{
		#region ChangeGrayscaleState
		public static void ChangeGrayscaleState(Bitmap bmp)
		{
			for (int y = 0; y < bmp.Height; y++)
			{
				for (int x = 0; x < bmp.Width; x++)
				{
					Color c = bmp.GetPixel(x, y);
					Color gray = GraphicsHelper.GetGrayscaleColor(c);

					// Keeps each pixel's own alpha so transparent areas stay transparent; only the
					// colour turns grey.
					bmp.SetPixel(x, y, Color.FromArgb(c.A, gray));
				}
			}
		}
		#endregion
	}
}
