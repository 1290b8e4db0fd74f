using System;
using System.Collections.Generic;
using System.Drawing;

namespace QuataVik.FlexibleTreeView.Drawing.Animations
{
	/// <summary>
	/// Represents fade and fade out animation for images.
	///</summary>
	public sealed class FadeOutImageAnimation : ImageAnimationContext
	{
		private byte opacityLowLevel;

		private bool isFadingIn;

		private byte opacityHighLevel = 255;

		private byte opacityIncrement = 30;

		private int currentOpacity = 255;

		/// <summary>
		/// Initializes fade animation.
		/// </summary>
		/// <param name="frame">Bitmap to be changed.</param>
		public FadeOutImageAnimation(Bitmap frame)
			: base(frame, enabled: true)
		{
		}

		/// <summary>
		/// Initializes fade animation.
		/// </summary>
		/// <param name="frame">Bitmap to be changed.</param>
		/// <param name="enabled">Enables animation.</param>
		public FadeOutImageAnimation(Bitmap frame, bool enabled)
			: base(frame, enabled)
		{
		}

		/// <summary>
		/// Initializes fade animation.
		/// </summary>
		/// <param name="frames">Bitmaps to be changed.</param>
		public FadeOutImageAnimation(Bitmap[] frames)
			: base(frames)
		{
		}

		/// <summary>
		/// Initializes fade animation.
		/// </summary>
		/// <param name="frames">Bitmaps to be changed.</param>
		/// <param name="enabled">Enables animation.</param>
		public FadeOutImageAnimation(Bitmap[] frames, bool enabled)
			: base(frames, enabled)
		{
		}

		/// <summary>
		/// Initializes fade animation.
		/// </summary>
		/// <param name="frames">Bitmaps to be changed.</param>
		public FadeOutImageAnimation(IList<Bitmap> frames)
			: base(frames, enabled: true)
		{
		}

		/// <summary>
		/// Initializes fade animation.
		/// </summary>
		/// <param name="frames">Bitmaps to be changed.</param>
		/// <param name="enabled">Enables animation.</param>
		public FadeOutImageAnimation(IList<Bitmap> frames, bool enabled)
			: base(frames, enabled)
		{
		}

		/// <summary>
		/// Gets or sets low percent to fade.
		/// </summary>
		/// <value>Low percent to fade.</value>
		public byte OpacityLowLevel {
			get {
				return opacityLowLevel;
			}
			set {
				if (value < 1) {
					throw new ArgumentOutOfRangeException(nameof(OpacityLowLevel));
				}
				// The low level is clamped to the high level, so when raising both levels, set
				// OpacityHighLevel first.
				if (value > OpacityHighLevel) {
					value = OpacityHighLevel;
				}
				if (opacityLowLevel != value) {
					opacityLowLevel = value;
					OnContextChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets high percent to fade.
		/// </summary>
		/// <value>High percent to fade.</value>
		public byte OpacityHighLevel {
			get {
				return opacityHighLevel;
			}
			set {
				if (value < 1) {
					throw new ArgumentOutOfRangeException(nameof(OpacityHighLevel));
				}
				// The high level is never set below the low level, so when lowering both levels,
				// set OpacityLowLevel first.
				if (value < OpacityLowLevel) {
					value = OpacityLowLevel;
				}
				if (opacityHighLevel != value) {
					opacityHighLevel = value;
					OnContextChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets offset to be modified per frame.
		/// </summary>
		/// <value>Offset to be modified per frame.</value>
		public byte OpacityIncrement {
			get {
				return opacityIncrement;
			}
			set {
				if (value < 1) {
					throw new ArgumentOutOfRangeException(nameof(OpacityIncrement));
				}
				// Unlike the levels, a new increment raises no ContextChanged.
				opacityIncrement = value;
			}
		}

		/// <summary>
		/// Gets the next image of this animation.
		/// </summary>
		/// <returns>Next image.</returns>
		protected override Bitmap GetNextFrame()
		{
			byte result = 0;
			Bitmap frame = GetCurrentFrame();
			// Cycle: from the first frame at OpacityHighLevel, each call steps opacity down by
			// OpacityIncrement to OpacityLowLevel and then back up. For example, high 255, low 100
			// and step 30 give 255, 225, 195, 165, 135, 105, 100.
			result = (isFadingIn ? OpacityHighLevel : OpacityLowLevel);
			if (currentOpacity != result)
			{
				if (isFadingIn)
				{
					// currentOpacity is an int, so the sum can exceed 255 without byte wraparound
					// before it is clamped.
					currentOpacity += OpacityIncrement;
					if (currentOpacity > OpacityHighLevel)
					{
						currentOpacity = OpacityHighLevel;
						return frame;
					}
				}
				else
				{
					currentOpacity -= OpacityIncrement;
					if (currentOpacity < OpacityLowLevel)
					{
						currentOpacity = OpacityLowLevel;
					}
				}
				return frame;
			}
			// The target has been reached. This call repeats that opacity and flips direction, and
			// at the low level it moves to the next bitmap, wrapping after the last.
			if (!isFadingIn)
			{
				NextFrame();
			}
			isFadingIn = !isFadingIn;
			return frame;
		}

		/// <summary>
		/// Gets the first image of this animation.
		/// </summary>
		/// <returns>First image.</returns>
		protected override Bitmap DoGetFirstFrame()
		{
			// A restart always begins from the high level.
			currentOpacity = OpacityHighLevel;
			return GetCurrentFrame();
		}

		private Bitmap GetCurrentFrame()
		{
			Bitmap bitmap = base.Frames[CurrentFrameIndex];
			// At full opacity the bitmap from Frames is returned as is. Otherwise alpha scaling is
			// applied to a clone, so Frames stays unchanged.
			if (currentOpacity != byte.MaxValue)
			{
				bitmap = (Bitmap)bitmap.Clone();
				BitmapExtensions.ScaleAlpha(bitmap, (byte)currentOpacity);
			}
			return bitmap;
		}
	}
}
