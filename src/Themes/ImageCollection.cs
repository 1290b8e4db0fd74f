using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

namespace QuataVik.FlexibleTreeView.Themes
{
    /// <summary>
    /// Represents a collection of images for the theme manager.
    /// </summary>
    public sealed class ImageCollection : IDisposable
    {
        #region Declaration

        /// <summary>
        /// The images.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Bitmap[] mtfImages = new Bitmap[24];

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageCollection"/> class.
        /// </summary>
        public ImageCollection()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the image or pattern associated to the visual element.
        /// </summary>
        /// <value>
        /// Specifies the image or pattern associated to the visual element.
        /// </value>
        public Bitmap this[eVisualElement pElement]
        {
            // The element's numeric value is the array index, so any eVisualElement whose value is
            // below 0 or at least 24 throws IndexOutOfRangeException. The array size has to cover
            // every element stored here.
            get => mtfImages[(int)pElement];
            // Only the reference is stored. Assigning null empties the slot, and the bitmap that
            // was replaced is not disposed here.
            set => mtfImages[(int)pElement] = value;
        }

        /// <summary>
        /// Gets or sets the expanded plus-minus sign image.
        /// </summary>
        /// <value>
        /// The expanded plus-minus sign image.
        /// </value>
        [Description("Gets or sets the expanded plus-minus sign image.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap PlusMinusOpened
        {
            // PlusMinusOpened shares its slot with this[eVisualElement.PlusMinusExpanded], so
            // writing through either one changes both.
            get => this[eVisualElement.PlusMinusExpanded];
            set => this[eVisualElement.PlusMinusExpanded] = value;
        }

        /// <summary>
        /// Gets or sets the collapsed plus-minus sign image.
        /// </summary>
        /// <value>
        /// The collapsed plus-minus sign image.
        /// </value>
        [Description("Gets or sets the collapsed plus-minus sign image.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap PlusMinusClosed
        {
            // PlusMinusClosed shares its slot with this[eVisualElement.PlusMinusCollapsed].
            get => this[eVisualElement.PlusMinusCollapsed];
            set => this[eVisualElement.PlusMinusCollapsed] = value;
        }

        /// <summary>
        /// Gets or sets the column header's sort order mark image for the ascending sort direction.
        /// </summary>
        /// <value>
        /// The column header's sort order mark image for the ascending sort direction.
        /// </value>
        [Description("Gets or sets the column header's sort order mark image for the ascending sort direction.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap ColumnSortDown
        {
            // This property is backed by the slot of the element with the same name. The designer
            // attributes only affect how it is shown and serialized.
            get => this[eVisualElement.ColumnSortDown];
            set => this[eVisualElement.ColumnSortDown] = value;
        }

        /// <summary>
        /// Gets or sets the column header's sort order mark image for the descending sort direction.
        /// </summary>
        /// <value>
        /// The column header's sort order mark image for the descending sort direction.
        /// </value>
        [Description("Gets or sets the column header's sort order mark image for the descending sort direction.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap ColumnSortUp
        {
            get => this[eVisualElement.ColumnSortUp];
            set => this[eVisualElement.ColumnSortUp] = value;
        }

        /// <summary>
        /// Gets or sets the column drop position image when a column can be dropped there.
        /// </summary>
        /// <value>
        /// The column drop position image.
        /// </value>
        [Description("Gets or sets the column drop position image when a column can be dropped there.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap ColumnDragPositionMark
        {
            get => this[eVisualElement.ColumnDragPositionMark];
            set => this[eVisualElement.ColumnDragPositionMark] = value;
        }

        /// <summary>
        /// Gets or sets the column drop position image when a column can not be dropped there.
        /// </summary>
        /// <value>
        /// The column drop position image.
        /// </value>
        [Description("Gets or sets the column drop position image when a column can not be dropped there.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap ColumnDragPositionMarkDenied
        {
            get => this[eVisualElement.ColumnDragPositionMarkDenied];
            set => this[eVisualElement.ColumnDragPositionMarkDenied] = value;
        }

        /// <summary>
        /// Gets or sets the DropDownColumnControl column control button's dropdown arrow icon.
        /// </summary>
        /// <value>
        /// The <see cref="DropDownColumnControl"/> column control button's image.
        /// </value>
        [Description("Gets or sets the DropDownColumnControl column control button's dropdown arrow icon.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap ColumnControlDropDownArrow
        {
            get => this[eVisualElement.ColumnControlDropDownArrow];
            set => this[eVisualElement.ColumnControlDropDownArrow] = value;
        }

        /// <summary>
        /// Gets or sets the image that identifies a checked check box node control.
        /// </summary>
        /// <value>
        /// The image that identifies a checked check box node control.
        /// </value>
        [Description("Gets or sets the image that identifies a checked check box node control.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap CheckboxChecked
        {
            get => this[eVisualElement.CheckboxChecked];
            set => this[eVisualElement.CheckboxChecked] = value;
        }

        /// <summary>
        /// Gets or sets the image that identifies a checked check box node control under the mouse cursor.
        /// </summary>
        /// <value>
        /// The image that identifies a checked check box node control under the mouse cursor.
        /// </value>
        [Description("Gets or sets the image that identifies a checked check box node control under the mouse cursor.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap CheckboxCheckedHot
        {
            get => this[eVisualElement.CheckboxCheckedHot];
            set => this[eVisualElement.CheckboxCheckedHot] = value;
        }

        /// <summary>
        /// Gets or sets the image that identifies a unchecked check box node control.
        /// </summary>
        /// <value>
        /// The image that identifies a unchecked check box node control.
        /// </value>
        [Description("Gets or sets the image that identifies a unchecked check box node control.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap CheckboxUnchecked
        {
            get => this[eVisualElement.CheckboxUnchecked];
            set => this[eVisualElement.CheckboxUnchecked] = value;
        }

        /// <summary>
        /// Gets or sets the image that identifies a unchecked check box node control under the mouse cursor.
        /// </summary>
        /// <value>
        /// The image that identifies a unchecked check box node control under the mouse cursor.
        /// </value>
        [Description("Gets or sets the image that identifies a unchecked check box node control under the mouse cursor.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap CheckboxUncheckedHot
        {
            get => this[eVisualElement.CheckboxUncheckedHot];
            set => this[eVisualElement.CheckboxUncheckedHot] = value;
        }

        /// <summary>
        /// Gets or sets the image that identifies a check box node control in the unknown check state.
        /// </summary>
        /// <value>
        /// The image that identifies a check box node control in the unknown check state.
        /// </value>
        [Description("Gets or sets the image that identifies a check box node control in the unknown check state.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap CheckboxUnknown
        {
            get => this[eVisualElement.CheckboxUnknown];
            set => this[eVisualElement.CheckboxUnknown] = value;
        }

        /// <summary>
        /// Gets or sets the image that identifies a check box node control in the unknown check state under the mouse cursor.
        /// </summary>
        /// <value>
        /// The image that identifies a check box node control in the unknown check state under the mouse cursor.
        /// </value>
        [Description("Gets or sets the image that identifies a check box node control in the unknown check state under the mouse cursor.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap CheckboxUnknownHot
        {
            get => this[eVisualElement.CheckboxUnknownHot];
            set => this[eVisualElement.CheckboxUnknownHot] = value;
        }

        /// <summary>
        /// Gets or sets the image that identifies a checked radio button node control.
        /// </summary>
        /// <value>
        /// The image that identifies a checked radio button node control.
        /// </value>
        [Description("Gets or sets the image that identifies a checked radio button node control.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap RadioButtonChecked
        {
            get => this[eVisualElement.RadioButtonChecked];
            set => this[eVisualElement.RadioButtonChecked] = value;
        }

        /// <summary>
        /// Gets or sets the image that identifies a checked radio button node control under the mouse cursor.
        /// </summary>
        /// <value>
        /// The image that identifies a checked radio button node control under the mouse cursor.
        /// </value>
        [Description("Gets or sets the image that identifies a checked radio button node control under the mouse cursor.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap RadioButtonCheckedHot
        {
            get => this[eVisualElement.RadioButtonCheckedHot];
            set => this[eVisualElement.RadioButtonCheckedHot] = value;
        }

        /// <summary>
        /// Gets or sets the image that identifies a unchecked radio button node control.
        /// </summary>
        /// <value>
        /// The image that identifies a unchecked radio button node control.
        /// </value>
        [Description("Gets or sets the image that identifies a unchecked radio button node control.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap RadioButtonUnchecked
        {
            get => this[eVisualElement.RadioButtonUnchecked];
            set => this[eVisualElement.RadioButtonUnchecked] = value;
        }

        /// <summary>
        /// Gets or sets the image that identifies a unchecked radio button node control under the mouse cursor.
        /// </summary>
        /// <value>
        /// The image that identifies a unchecked radio button node control under the mouse cursor.
        /// </value>
        [Description("Gets or sets the image that identifies a unchecked radio button node control under the mouse cursor.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Bitmap RadioButtonUncheckedHot
        {
            get => this[eVisualElement.RadioButtonUncheckedHot];
            set => this[eVisualElement.RadioButtonUncheckedHot] = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disposes the resources.
        /// </summary>
        public void Dispose()
        {
            // Disposing only drops the references through Clear. The bitmaps stay alive and stay
            // with whoever created them, and calling Dispose more than once is harmless.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes all the resources.
        /// </summary>
        /// <param name="disposing">
        /// Specifies whether to perform cleanup for mananged or unmanaged resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            // The disposing flag is always true here, because the only caller is Dispose().
            if (disposing)
            {
                //Clean managed resources.
                Clear();
            }
        }

        /// <summary>
        /// Copies the resources to the specified destination <see cref="ImageCollection"/>.
        /// </summary>
        /// <param name="destination">
        /// Specifies the destination where to copy the resources.
        /// </param>
        public void CopyTo(ImageCollection destination)
        {
            // References are copied, not pixel data. Afterwards both collections share the same
            // Bitmap instances, so disposing an image through one affects the other. A null
            // destination throws NullReferenceException.
            for (var i = 0; i < mtfImages.Length; i++)
            {
                // Empty slots are copied as well, so any image the destination had in a slot that
                // is empty here is overwritten with null. Both arrays always hold 24 slots, so the
                // indexes always match.
                destination.mtfImages[i] = mtfImages[i];
            }
        }

        /// <summary>
        /// Clears all the images.
        /// </summary>
        public void Clear()
        {
            // The loop runs backwards, but the order has no effect: every slot ends up null.
            // Calling Clear on an already empty collection changes nothing.
            for (var i = mtfImages.Length - 1; i >= 0; i--)
            {
                mtfImages[i] = null;
            }
        }

        #endregion
    }
}
