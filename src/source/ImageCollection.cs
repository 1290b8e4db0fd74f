/*
 * Holds the images a tree view draws for its visual elements, such as plus-minus signs, column
 * sort and drag marks, check boxes and radio buttons, in one fixed array keyed by eVisualElement.
 * Every named property forwards to the indexer, which casts the enum to an int and uses it as the
 * array index, so a property and the indexer always reach the same slot. CopyTo, Clear and Dispose
 * work only on references: they move or drop them and never dispose the Image objects themselves.
 */
using System.Drawing;
using System.ComponentModel;
using System;
namespace QuataVik.FlexibleTreeView
{
    public sealed class ImageCollection : IDisposable
    {
        /// <summary>
        /// Every instance gets exactly fourteen slots and the array is never reassigned, so slot i
        /// belongs to the enum value whose integer is i. A null slot means no image is set, and an
        /// enum value outside 0..13 makes the indexer throw IndexOutOfRangeException.
        /// </summary>
        private Image[] images = new Image[14];
        /// <summary>
        /// These ComponentModel attributes, repeated on each image property, let the Windows Forms
        /// designer show the description, store the value per culture in resources, and skip
        /// serializing it while it is null.
        /// </summary>
        [Description("Gets or sets the expanded plus-minus sign image.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image PlusMinusOpened
        {
            get
            {
                // Reads the slot for PlusMinusExpanded, so an image set through the indexer with
                // that element is returned here.
                return this[eVisualElement.PlusMinusExpanded];
            }
            set
            {
                this[eVisualElement.PlusMinusExpanded] = value;
            }
        }
        [Description("Gets or sets the collapsed plus-minus sign image.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image PlusMinusClosed
        {
            get
            {
                return this[eVisualElement.PlusMinusCollapsed];
            }
            set
            {
                this[eVisualElement.PlusMinusCollapsed] = value;
            }
        }
        [Description("Gets or sets the column header`s sort order mark image for the ascending sort direction.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image ColumnSortDown
        {
            get
            {
                return this[eVisualElement.ColumnSortDown];
            }
            set
            {
                this[eVisualElement.ColumnSortDown] = value;
            }
        }
        [Description("Gets or sets the column header`s sort order mark image for the descending sort direction.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image ColumnSortUp
        {
            get
            {
                return this[eVisualElement.ColumnSortUp];
            }
            set
            {
                this[eVisualElement.ColumnSortUp] = value;
            }
        }
        [Description("Gets or sets the column drop position image when a column can be dropped there.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image ColumnDragPositionMark
        {
            get
            {
                return this[eVisualElement.ColumnDragPositionMark];
            }
            set
            {
                this[eVisualElement.ColumnDragPositionMark] = value;
            }
        }
        [Description("Gets or sets the column drop position image when a column can not be dropped there.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image ColumnDragPositionMarkDenied
        {
            get
            {
                return this[eVisualElement.ColumnDragPositionMarkDenied];
            }
            set
            {
                this[eVisualElement.ColumnDragPositionMarkDenied] = value;
            }
        }
        [Description("Gets or sets the image that`s identifies a checked check box node control.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image CheckboxChecked
        {
            get
            {
                return this[eVisualElement.CheckboxChecked];
            }
            set
            {
                this[eVisualElement.CheckboxChecked] = value;
            }
        }
        [Description("Gets or sets the image that`s identifies a unchecked check box node control.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image CheckboxUnchecked
        {
            get
            {
                return this[eVisualElement.CheckboxUnchecked];
            }
            set
            {
                this[eVisualElement.CheckboxUnchecked] = value;
            }
        }
        [Description("Gets or sets the image that`s identifies a check box node control in the unknown check state.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image CheckboxUnknown
        {
            get
            {
                return this[eVisualElement.CheckboxUnknown];
            }
            set
            {
                this[eVisualElement.CheckboxUnknown] = value;
            }
        }
        [Description("Gets or sets the image that`s identifies a checked radio button node control.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image RadioButtonChecked
        {
            get
            {
                return this[eVisualElement.RadioButtonChecked];
            }
            set
            {
                this[eVisualElement.RadioButtonChecked] = value;
            }
        }
        [Description("Gets or sets the image that`s identifies a unchecked radio button node control.")]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image RadioButtonUnchecked
        {
            get
            {
                return this[eVisualElement.RadioButtonUnchecked];
            }
            set
            {
                this[eVisualElement.RadioButtonUnchecked] = value;
            }
        }

        public ImageCollection()
        {
        }
        ~ImageCollection()
        {
            // The finalizer passes false, so Dispose(bool) returns at once and the slots are left
            // untouched.
            this.Dispose(false);
        }
        public void Dispose()
        {
            this.Dispose(true);
            // After explicit disposal the finalizer would have nothing left to do, so it is
            // suppressed.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only when disposing is true does it empty the slots through Clear. The images are not
        /// disposed, so any still referenced elsewhere stay usable.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            this.Clear();
        }
        /// <summary>
        /// Copies references, not image data, so both collections then share the same Image
        /// objects. Every destination slot is overwritten, including with null where this
        /// collection has no image. Both arrays have fourteen slots, so the loop never runs past
        /// the destination. A null destination throws NullReferenceException.
        /// </summary>
        public void CopyTo(ImageCollection pDestination)
        {
            for (int i = 0; i < this.images.Length; i++)
            {
                pDestination.images[i] = this.images[i];
            }
        }
        /// <summary>
        /// Nulls each slot, so every property then returns null. Walking backward gives the same
        /// result as walking forward.
        /// </summary>
        public void Clear()
        {
            for (int i = this.images.Length - 1; i >= 0; i--)
            {
                this.images[i] = null;
            }
        }
        /// <summary>
        /// For example, PlusMinusClosed reads and writes
        /// images[(int)eVisualElement.PlusMinusCollapsed]. Assigning null empties that slot. The
        /// enum value is not checked before indexing.
        /// </summary>
        public Image this[eVisualElement pElement]
        {
            get
            {
                return this.images[(int)pElement];
            }
            set
            {
                this.images[(int)pElement] = value;
            }
        }
    }
}
