using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using QuataVik.FlexibleTreeView.Events.Treeview;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.Utils;

namespace QuataVik.FlexibleTreeView.Column.Controls {
	
	/// <summary>
	/// The base class for column controls that are buttons
	/// </summary>
	public abstract class ButtonColumnControl : TreeColumnControl {

		private Image mImage;
		private bool mShowDropDownArrow;

		private bool mIsDropDownOpened;

		/// <summary>
		/// Initializes a new instance of the ButtonColumnControl class
		/// </summary>
		protected ButtonColumnControl () {
			mShowDropDownArrow = true;
			// The default width of 15 must match the value checked in ShouldSerializeWidth. Change
			// both together, or the designer will write or drop the wrong width.
			this.Width = 15;
		}

		/// <summary>
		/// Handles a click on the button control
		/// </summary>
		/// <param name="pArgs">Specifies information about the mouse event.</param>
		/// <param name="pContext">Specifies the draw context that used to draw this button</param>
		protected abstract void HandleButtonClick (MouseActionArgs pArgs, DrawContext pContext);

		/// <summary>
		/// Gets or sets the image that is displayed in the button
		/// </summary>
		[DefaultValue(null)]
		public Image Image {
			get { return mImage; }
			set {
				mImage = value;
				OnControlChanged();
			}
		}

		/// <summary>
		/// Gets or sets whether to show the drop down arrow
		/// </summary>
		[DefaultValue(true)]
		public bool ShowDropDownArrow {
			get { return mShowDropDownArrow; }
			set {
				mShowDropDownArrow = value;
				OnControlChanged();
			}
		}

		/// <summary>
		/// Gets if the dropdown is opened
		/// </summary>
		protected bool IsDropDownOpened {
			get { return mIsDropDownOpened; }
			set {
				mIsDropDownOpened = value;
				// This goes through the owning collection to reach the treeview. The control must
				// already be in a collection attached to a column before this flag is set.
				Treeview.Refresh();
			}
		}

		/// <summary>
		/// Private ShouldSerializeWidth follows the component-model naming convention. The designer
		/// persists Width only when it differs from the constructor default of 15.
		/// </summary>
		private bool ShouldSerializeWidth () {
			return Width != 15;
		}

		/// <summary>
		/// Draws the control
		/// </summary>
		/// <param name="pContext">The context in which to draw</param>
		/// <param name="pColumnContext">The context of the column that draws this control in</param>
		public override void Draw (DrawContext pContext, ColumnContext pColumnContext) {
			eVisualElement element;
			if (IsDropDownOpened) {
				element = eVisualElement.ColumnBackgroundPressed;
			} else {
				// An open drop down takes precedence over hover, so the button stays drawn pressed
				// while its popup is shown.
				element = ReferenceEquals(pColumnContext.HoverColumnControl, this) ? eVisualElement.ColumnBackgroundHover : eVisualElement.ColumnBackground;
			}
			TreeColumn.DrawColumnBackground(null, pColumnContext, pContext, element);
			Rectangle bounds = pContext.Bounds;
			// This shrinks 3 px from each side. A 15 px wide button leaves 9 px for the image and
			// arrow.
			bounds.Inflate(-3, 0);
			Image image = this.Image;
			bool hasImage = image != null;
			if (hasImage) {
				int width = image.Width;
				// The image is centred horizontally. When it is wider than the space, the offset
				// is clamped to 0, so it starts at the left edge.
				int x = bounds.X + Math.Max((bounds.Width - width) / 2, 0);
				int y = bounds.Y + (bounds.Height - image.Height) / 2;

				pContext.Bounds = bounds;
				GraphicsHelper.DrawImage(pContext, image, x, y, width, image.Height);

				// The space left for the arrow begins right after the image.
				bounds.X += width;
				bounds.Width -= width;
			}
			if (ShowDropDownArrow) {
				if (hasImage) {
					// This keeps a 3 px gap between the image and the arrow.
					bounds.X += 3;
					bounds.Width -= 3;
				}
				Size arrowSize = pContext.Treeview.ThemeManager.MeasureVisualElement(eVisualElement.ColumnControlDropDownArrow, pContext);
				// The arrow is centred in the remaining space. With 9 px left and a 5 px arrow, it
				// moves right by 2.
				bounds.X += Math.Max ((bounds.Width - arrowSize.Width) / 2, 0);
				bounds.Y = bounds.Y + (bounds.Height - arrowSize.Height) / 2;
				bounds.Size = arrowSize;
				pContext.Bounds = bounds;
				pContext.Treeview.ThemeManager.DrawVisualElement(null, eVisualElement.ColumnControlDropDownArrow, pContext, ref pContext.Bounds);
			}
		}

		/// <summary>
		/// Handles the mouse down
		/// </summary>
		/// <param name="pArgs">Specifies information about the mouse event.</param>
		/// <param name="pContext">Specifies the draw context that used to draw this column</param>
		protected internal sealed override void MouseDown (MouseActionArgs pArgs, DrawContext pContext) {
			HandleButtonClick (pArgs, pContext);
		}

	}

}
