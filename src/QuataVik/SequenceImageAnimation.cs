using System.Drawing;

namespace QuataVik.FlexibleTreeView.Drawing.Animations
{
	/// <summary>
	/// Represents animation that shows images one after another.
	/// </summary>
	public sealed partial class SequenceImageAnimation : ImageAnimationContext
	{
		/// <summary>
		/// Gets the next image of this animation.
		/// </summary>
		/// <returns>Next image.</returns>
		protected override Bitmap GetNextFrame()
		{
			Bitmap result = base.Frames[CurrentFrameIndex];
			NextFrame();
			return result;
		}
	}
}
