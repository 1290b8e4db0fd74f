using System;
using System.ComponentModel;
using System.Drawing;
using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.Columns.Controls
{
	/// <summary>
	/// Provides functionality to display a button control on tree columns
	/// </summary>
	public abstract class ButtonColumnControl : TreeColumnControl
	{
		/// <summary>
		/// Initializes a new instance of the ButtonColumnControl class
		/// </summary>
		protected ButtonColumnControl()
		{
			// These defaults must match the DefaultValue(true) on ShowDropDownArrow and the 15
			// checked in ShouldSerializeWidth, or the designer writes out values that were never
			// changed.
			mShowDropDownArrow = true;
			Width = 15;
		}

		/// <summary>
		/// Gets or sets the image to display
		/// </summary>
		[DefaultValue(null)]
		public Image Image
		{
			get { return mImage; }
			set
			{
				mImage = value;
				OnControlChanged();
			}
		}

		/// <summary>
		/// Gets or sets whether to show the drop down arrow or now
		/// </summary>
		[DefaultValue(true)]
		public bool ShowDropDownArrow
		{
			get { return mShowDropDownArrow; }
			set
			{
				mShowDropDownArrow = value;
				OnControlChanged();
			}
		}

		/// <summary>
		/// Gets or sets whether the drop down is opened or not.
		/// Use this value to create an nice looking button whn the drop down is opend.
		/// </summary>
		protected bool IsDropDownOpened
		{
			get { return mIsDropDownOpened; }
			set
			{
				mIsDropDownOpened = value;
				// Draw picks the pressed background from this flag, so the tree is refreshed at
				// once to show the change.
				Treeview.Refresh();
			}
		}


		/// <summary>
		/// ShouldSerialize method for the Width property
		/// </summary>
		/// <returns>True, if the width should be serialized, false otherwise</returns>
		private bool ShouldSerializeWidth()
		{
			// Keep this in step with the width set in the constructor; only a width other than 15
			// is written out by the designer.
			return Width != 15;
		}

		/// <summary>
		/// Draws the column control
		/// </summary>
		/// <param name="context">Draw context</param>
		/// <param name="columnContext">The context of the column we draw control for</param>
		public override void Draw(DrawContext context, ColumnContext columnContext)
		{
			//Draw background
			TreeColumn.DrawBackground
			(
				null,
				context,
				IsDropDownOpened ? eVisualElement.ColumnBackgroundPressed : 
					(columnContext.HoverColumnControl == this ? eVisualElement.ColumnBackgroundHot : 
						eVisualElement.ColumnBackgroundNormal )
			);

			Rectangle lBounds = context.Bounds;
			// Leaves a 3 pixel margin on each side: the default width of 15 leaves 9 pixels for
			// content.
			lBounds.Inflate(-3, 0);

			//Draw image
			Image lImage = this.Image;
			if (lImage != null)
			{
				int lWidth = lImage.Width;
				// Centering is clamped at 0, so an image wider than the space starts at the left
				// edge. With a width of 9 and a 16 pixel image, (9 - 16) / 2 = -3 becomes 0. The
				// vertical offset is not clamped.
				int lX = lBounds.X + Math.Max((lBounds.Width - lWidth) / 2, 0);
				int lY = lBounds.Y + (lBounds.Height - lImage.Height) / 2;

				context.Bounds = lBounds;

				GraphicsHelper.DrawImage
				(
					context,
					lImage,
					lX, lY,
					lWidth, lImage.Height
				);

				// The arrow area begins one image width past the left edge of the inset bounds,
				// not past the centered image.
				lBounds.X += lWidth;
				lBounds.Width -= lWidth;
			}

			//Draw arrow
			if (this.ShowDropDownArrow)
			{
				//We have drown the image too
				if (lImage != null)
				{
					// Puts a 3 pixel gap between the image and the arrow.
					lBounds.X += 3;
					lBounds.Width -= 3;
				}

				Size lArrowSize = context.Treeview.ThemeManager.MeasureVisualElement(eVisualElement.ColumnControlDropDownArrow, context);

				// Centers the arrow in the remaining space and shrinks the bounds to the measured
				// arrow size.
				lBounds.X += Math.Max((lBounds.Width - lArrowSize.Width) / 2, 0);
				lBounds.Y += (lBounds.Height - lArrowSize.Height) / 2; 
				lBounds.Size = lArrowSize;

				// The theme manager takes the bounds by ref from the context, so they must be
				// stored there first.
				context.Bounds = lBounds;
				context.Treeview.ThemeManager.DrawVisualElement
				(
					null,
					eVisualElement.ColumnControlDropDownArrow,
					context,
					ref context.Bounds
				);
			}
		}


		/// <summary>
		/// Handles mouse down actions
		/// </summary>
		/// <param name="e">Event args</param>
		/// <param name="context">Current draw context</param>
		protected internal sealed override void MouseDown(MouseActionArgs e, DrawContext context)
		{
			// Sealed so derived classes respond to clicks only through HandleButtonClick.
			HandleButtonClick(e, context);
		}


		/// <summary>
		/// Action in inherited classes for handling button clicks
		/// </summary>
		/// <param name="context">Current draw context</param>
		/// <param name="e">Mouse action args</param>
		protected abstract void HandleButtonClick(MouseActionArgs e, DrawContext context);


		private Image mImage;
		private bool mShowDropDownArrow;
		private bool mIsDropDownOpened;
	}
}
