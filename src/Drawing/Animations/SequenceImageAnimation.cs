using System.Drawing;

namespace QuataVik.FlexibleTreeView.Drawing.Animations
{
	/// <summary>
	/// Represents animation that shows images one after another.
	/// </summary>
	public sealed partial class SequenceImageAnimation : ImageAnimationContext
	{
		/// <summary>
		/// Initializes sequence animation.
		/// </summary>
		/// <param name="frames">Bitmaps to be shown one after another.</param>
		public SequenceImageAnimation(Bitmap[] frames)
			: base(frames)
		{
		}

		/// <summary>
		/// Initializes sequence animation.
		/// </summary>
		/// <param name="frames">Bitmaps to be shown one after another.</param>
		/// <param name="enabled">Enables animation.</param>
		public SequenceImageAnimation(Bitmap[] frames, bool enabled)
			: base(frames, enabled)
		{
		}

		/// <summary>
		/// Gets the next image of this animation.
		/// </summary>
		/// <returns>Next image.</returns>
		protected override Bitmap GetNextFrame()
		{
			// The frame is read before NextFrame advances the index, so each call returns the
			// frame that was current, and the following call returns the one after it.
			Bitmap result = base.Frames[CurrentFrameIndex];
			NextFrame();
			return result;
		}
	}
}
