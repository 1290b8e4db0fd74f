using System;
using System.Collections.Generic;
using System.Drawing;

namespace QuataVik.FlexibleTreeView.Drawing.Animations
{
	/// <summary>
	/// Represent image animation context.
	/// </summary>
	public abstract class ImageAnimationContext : AnimationContext
	{
		private IList<Bitmap> frames;

		private Bitmap currentFrame;

		/// <summary>
		/// Index of current frame.
		/// </summary>
		protected int CurrentFrameIndex;

		/// <summary>
		/// Id of current frame.
		/// </summary>
		protected int FrameId = -1;

		/// <summary>
		/// Gets next image.
		/// </summary>
		protected abstract Bitmap GetNextFrame();

		/// <summary>
		/// Initializes animation with one frame.
		/// </summary>
		protected ImageAnimationContext(Bitmap frame, bool enabled = true)
		{
			Initialize(new List<Bitmap> { frame }, enabled);
		}

		/// <summary>
		/// Initializes animation.
		/// </summary>
		/// <param name="frames">Bitmaps to be drawn.</param>
		/// <param name="enabled">Enables animation.</param>
		protected ImageAnimationContext(IList<Bitmap> frames, bool enabled = true)
		{
			Initialize(frames, enabled);
		}

		/// <summary>
		/// Gets or sets bitmaps that would be drawn during animation.
		/// </summary>
		/// <value>Bitmaps.</value>
		public IList<Bitmap> Frames {
			get {
				return frames;
			}
			set {
				// Compared by reference, so assigning the same list instance, even after editing
				// it, does not reset the animation.
				if ((object)frames != value) {
					frames = value;
					Reset();
				}
			}
		}

		private void Initialize(IList<Bitmap> frames, bool enabled)
		{
			this.frames = frames;
			// No handler can be attached yet, so this raises nothing.
			Enabled = enabled;
		}

		internal Bitmap GetFrame(int id)
		{
			if (Frames == null || Frames.Count == 0)
			{
				return null;
			}
			// While disabled, the first frame is shown whatever id is asked for.
			if (!Enabled)
			{
				return GetFirstFrame();
			}
			// Frames are cached per id. Repeated calls with the same id return the same bitmap
			// without advancing, and id 0 yields the first frame.
			if (FrameId != id)
			{
				currentFrame = ((id == 0) ? DoGetFirstFrame() : GetNextFrame());
				FrameId = id;
			}
			return currentFrame;
		}

		internal Bitmap GetFirstFrame()
		{
			if (Frames == null || Frames.Count == 0)
			{
				return null;
			}
			if (FrameId != 0)
			{
				currentFrame = DoGetFirstFrame();
				FrameId = 0;
			}
			return currentFrame;
		}

		/// <summary>
		/// Gets the first image of this animation.
		/// </summary>
		/// <returns>First image.</returns>
		protected virtual Bitmap DoGetFirstFrame()
		{
			return Frames[0];
		}

		/// <summary>
		/// Prepeares animation to display first image.
		/// </summary>
		protected void Reset()
		{
			// -1 matches no id, so the next GetFrame recomputes its frame.
			FrameId = -1;
			CurrentFrameIndex = 0;
			OnContextChanged();
		}

		/// <summary>
		/// Prepares animation to display next image.
		/// </summary>
		protected void NextFrame()
		{
			CurrentFrameIndex++;
			if (CurrentFrameIndex >= Frames.Count)
			{
				CurrentFrameIndex = 0;
			}
		}
	}
}
