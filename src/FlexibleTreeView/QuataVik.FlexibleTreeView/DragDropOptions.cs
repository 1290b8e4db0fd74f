using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Specifies how to handle Drag &amp; Drop operations on the FlexibleTreeView control.
    /// </summary>
    public sealed class DragDropOptions
    {
        private FlexibleTreeView mTreeview;
        /// <summary>
        /// Flag bits: 0x0001 AllowDrag, 0x0002 AllowDrop, 0x0004 AutoCollapse, 0x0008
        /// ShowDragContent, 0x0040 AllowReorder. A new flag needs a distinct bit. DefaultValue
        /// attributes affect only designer serialization, not the initial bit state.
        /// </summary>
        private Utils.Bits mBits;
        internal int mInternalState;

        /// <summary>
        /// Gets or sets a value indicating whether the user can drag nodes within or outside of the treeview.
        /// </summary>
        [Description("Gets or sets a value indicating whether the user can drag nodes within or outside of the treeview.")]
        [DefaultValue(false)]
        public bool AllowDrag { get { return this.mBits.GetBit(0x0001); } set { this.mBits.SetBit(0x0001, value); } }

        /// <summary>
        /// Gets or sets a value indicating whether the treeview can accept nodes on drag &amp; drop.
        /// </summary>
        [Description("Gets or sets a value indicating whether the treeview can accept nodes on drag & drop.")]
        [DefaultValue(false)]
        public bool AllowDrop { get { return this.mBits.GetBit(0x0002); } set { this.mBits.SetBit(0x0002, value); } }

        /// <summary>
        /// Gets or sets a value indicating whether to show an image of nodes being dragged near the mouse cursor.
        /// </summary>
        [Description("Gets or sets a value indicating whether to show an image of nodes being dragged near the mouse cursor.")]
        [DefaultValue(true)]
        public bool ShowDragContent { get { return this.mBits.GetBit(0x0008); } set { this.mBits.SetBit(0x0008, value); } }

        /// <summary>
        /// Not validated; any int is accepted.
        /// </summary>
        private int mDragStartSensitivity = 4;

        /// <summary>
        /// Gets or sets the size of a rectangle in pixels, centered on the point the mouse button was pressed, within which a drag operation will not begin.
        /// </summary>
        [Description("Gets or sets the size of a rectangle in pixels, centered on the point the mouse button was pressed, within which a drag operation will not begin.")]
        [DefaultValue(4)]
        public int DragStartSensitivity { get { return this.mDragStartSensitivity; } set { this.mDragStartSensitivity = value; } }

        #region AutoExpand

        /// <summary>
        /// Gets or sets the auto-expand mode for nodes under the mouse cursor.
        /// </summary>
        [Description("Gets or sets the auto-expand mode for nodes under the mouse cursor.")]
        public eDragAutoExpandMode AutoExpandMode { get; set; }
        /// <summary>
        /// The designer writes AutoExpandMode only when it differs from PlusMinusAndNodeBody, which
        /// takes the place of a DefaultValue attribute.
        /// </summary>
        private bool ShouldSerializeAutoExpandMode()
        {
            return this.AutoExpandMode != eDragAutoExpandMode.PlusMinusAndNodeBody;
        }

        private int mAutoExpandDelay = 500;

        /// <summary>
        /// Gets or sets delay in milliseconds before the node under cursor will be auto-expanded.
        /// </summary>
        [Description("Gets or sets delay in milliseconds before the node under cursor will be auto-expanded.")]
        [DefaultValue(500)]
        public int AutoExpandDelay
        {
            get { return this.mAutoExpandDelay; }
            set
            {
                if (this.mAutoExpandDelay != value)
                {
                    // Non-positive values are clamped to 1 ms. The change check compares the raw
                    // value, so setting 0 while 1 is stored pushes the timers again.
                    this.mAutoExpandDelay = value > 0 ? value : 1;
                    // Pushes both delays to the tree's node timers together, so either change
                    // updates both.
                    OnTimerValueChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the node, which has been auto-expanded, will be auto-collapsed when the mouse exceeds the node bounds.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets a value indicating whether the node, which has been auto-expanded, will be auto-collapsed when the mouse exceeds the node bounds.")]
        public bool AutoCollapse
        {
            get { return this.mBits.GetBit(0x0004); }
            set { this.mBits.SetBit(0x0004, value); }
        }

        private int mAutoCollapseDelay = 1000;

        /// <summary>
        /// Gets or sets the node auto-collapse delay in milliseconds.
        /// </summary>
        [DefaultValue(1000)]
        [Description("Gets or sets the node auto-collapse delay in milliseconds.")]
        public int AutoCollapseDelay
        {
            get
            {
                return this.mAutoCollapseDelay;
            }
            set
            {
                if (this.mAutoCollapseDelay != value)
                {
                    // Same clamping and change rule as AutoExpandDelay.
                    this.mAutoCollapseDelay = value > 0 ? value : 1;
                    OnTimerValueChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the color of the drop position mark.
        /// </summary>
        [Description("Gets or sets the color of the drop position mark.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public System.Drawing.Color DropMarkColor { get { return this.mTreeview.Colors.GetColor(106); } set { this.mTreeview.Colors.SetColor(106, value); } }
        /// <summary>
        /// The color lives in the tree's color table; it is serialized only when not empty.
        /// </summary>
        private bool ShouldSerializeDropMarkColor()
        {
            return !this.DropMarkColor.IsEmpty;
        }

        /// <summary>
        /// Gets or sets the opacity level of the drag content image near the mouse cursor.
        /// </summary>
        [Description("Gets or sets the opacity level of the drag content image near the mouse cursor.")]
        [DefaultValue(0.5)]
        [TypeConverter(typeof(System.Windows.Forms.OpacityConverter))]
        public double DragContentOpacity { get { return this.mTreeview.DragDropState.GetContentOwner().Opacity; } set { this.mTreeview.DragDropState.GetContentOwner().Opacity = value; } }

        /// <summary>
        /// Gets or sets the action to execute when nodes has been dropped.
        /// </summary>
        [Description("Gets or sets the action to execute when nodes has been dropped.")]
        public eDropAction DropAction { get; set; }

        /// <summary>
        /// DropAction is serialized only when it differs from AutoMove.
        /// </summary>
        private bool ShouldSerializeDropAction()
        {
            return this.DropAction != eDropAction.AutoMove;
        }

        /// <summary>
        /// Gets or sets the value indicating whether to allow reorder nodes being dragged within the current parent node.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets the value indicating whether to allow reorder nodes being dragged within the current parent node.")]
        public bool AllowReorder { get { return this.mBits.GetBit(0x0040); } set { this.mBits.SetBit(0x0040, value); } }

        private void OnTimerValueChanged()
        {
            mTreeview.UpdateNodeTimers(this.AutoExpandDelay, this.AutoCollapseDelay);
        }
    }

}
