using QuataVik.FlexibleTreeView.Enums;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.DragDrop
{
    /// <summary>
    /// Represents the drag and drop options used in the treeview instance. 
    /// </summary>
    public sealed class DragDropOptions
    {
        readonly FlexibleTreeView ownerTreeview;

        /// <summary>
        /// One bit per bool property: 1 AllowDrag, 2 AllowDrop, 4 AutoCollapse, 8 ShowDragContent,
        /// 64 AllowReorder. A new flag needs an unused bit.
        /// </summary>
        readonly BitFlags _Properties;

        internal DragDropOptions(FlexibleTreeView treeview)
        {
            // Must not be null: DropMarkColor and DragContentOpacity dereference it on every
            // access.
            ownerTreeview = treeview;
            // AutoCollapse, ShowDragContent and AllowReorder are on by default
            _Properties = new BitFlags(4 | 8 | 64);
            // Matches DefaultValue(4); the designer compares against it to decide whether to
            // serialize.
            DragStartSensitivity = 4;
            // Has no DefaultValue attribute; ShouldSerializeAutoExpandMode compares against this
            // value, so change both together.
            AutoExpandMode = eDragAutoExpandMode.PlusMinusAndNodeBody;
        }
        #region Public properties
        /// <summary>
        /// Gets or sets a value indicating whether the user can drag nodes within or outside of the treeview. 
        /// </summary>
        [Description("Gets or sets a value indicating whether the user can drag nodes within or outside of the treeview.")]
        [DefaultValue(false)]
        public bool AllowDrag
        {
            get
            {
                return _Properties[1];
            }
            set
            {
                _Properties[1] = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the treeview can accept nodes on drag and drop. 
        /// </summary>
        [Description("Gets or sets a value indicating whether the treeview can accept nodes on drag and drop.")]
        [DefaultValue(false)]
        public bool AllowDrop
        {
            get
            {
                return _Properties[2];
            }
            set
            {
                _Properties[2] = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether to show an image of nodes being dragged near the mouse cursor.
        /// </summary>
        [Description("Gets or sets a value indicating whether to show an image of nodes being dragged near the mouse cursor.")]
        [DefaultValue(true)]
        public bool ShowDragContent
        {
            get
            {
                return _Properties[8];
            }
            set
            {
                _Properties[8] = value;
            }
        }
        /// <summary>
        /// Gets or sets the size of a rectangle in pixels, centered on the point the mouse button was pressed, within which a drag operation will not begin.
        /// </summary>
        [Description("Gets or sets the size of a rectangle in pixels, centered on the point the mouse button was pressed, within which a drag operation will not begin.")]
        [DefaultValue(4)]
        public int DragStartSensitivity { get; set; }
        /// <summary>
        /// Gets or sets the auto-expand mode for nodes under the mouse cursor.
        /// </summary>
        [Description("Gets or sets the auto-expand mode for nodes under the mouse cursor.")]
        public eDragAutoExpandMode AutoExpandMode { get; set; }
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
        /// <summary>
        /// Found by name by the designer serializer, which is why the unused-member warning is
        /// suppressed; it must keep the property's name.
        /// </summary>
        bool ShouldSerializeAutoExpandMode()
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        {
            return AutoExpandMode != eDragAutoExpandMode.PlusMinusAndNodeBody;
        }
        /// <summary>
        /// The initial value is not passed through setTimersInterval by this class; only later
        /// changes reach the owner.
        /// </summary>
        int _AutoExpandDelay = 500;
        /// <summary>
        /// Gets or sets the delay in milliseconds before the node under the cursor will be auto-expanded.
        /// </summary>
        [Description("Gets or sets the delay in milliseconds before the node under the cursor will be auto-expanded.")]
        [DefaultValue(500)]
        public int AutoExpandDelay
        {
            get { return _AutoExpandDelay; }
            set
            {
                if (_AutoExpandDelay != value)
                {
                    // Zero or negative becomes 1, e.g. -5 stores 1. The change test uses the raw
                    // value, so setting 0 again still refreshes the timers.
                    _AutoExpandDelay = value > 0 ? value : 1;
                    // Both delays are pushed together, so changing one refreshes both timers.
                    setTimersInterval();
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the node, which has been auto-expanded, will be auto-collapsed when the mouse exceeds the node bounds.
        /// </summary>
        [Description("Gets or sets a value indicating whether the node, which has been auto-expanded, will be auto-collapsed when the mouse exceeds the node bounds.")]
        [DefaultValue(true)]
        public bool AutoCollapse
        {
            get
            {
                return _Properties[4];
            }
            set
            {
                _Properties[4] = value;
            }
        }

        int _AutoCollapseDelay = 1000;
        /// <summary>
        /// Gets or sets the node auto-collapse delay in milliseconds.
        /// </summary>
        [Description("Gets or sets the node auto-collapse delay in milliseconds.")]
        [DefaultValue(1000)]
        public int AutoCollapseDelay
        {
            get { return _AutoCollapseDelay; }
            set
            {
                if (_AutoCollapseDelay != value)
                {
                    // Same clamping as AutoExpandDelay: a value of 0 or below stores 1.
                    _AutoCollapseDelay = value > 0 ? value : 1;
                    setTimersInterval();
                }
            }
        }
        /// <summary>
        /// Gets or sets the color of the drop position mark.
        /// </summary>
        [Description("Gets or sets the color of the drop position mark.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public System.Drawing.Color DropMarkColor
        {
            get
            {
                // Kept in the owner's color table under DropMark; this class holds no copy.
                return ownerTreeview.Colors.GetColor((int)Themes.eColor.DropMark);
            }
            set
            {
                ownerTreeview.Colors.SetColor((int)Themes.eColor.DropMark, value);
            }
        }
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
        bool ShouldSerializeDropMarkColor()
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        {
            // An empty color counts as default and is left out of serialization.
            return !DropMarkColor.IsEmpty;
        }

        /// <summary>
        /// Gets or sets the opacity level of the drag content image near the mouse cursor.
        /// </summary>
        [Description("Gets or sets the opacity level of the drag content image near the mouse cursor.")]
        [DefaultValue(0.5)]
        [TypeConverter(typeof(System.Windows.Forms.OpacityConverter))]
        public double DragContentOpacity
        {
            get
            {
                // Reads and writes go to the form from GetContentForm; this class holds no copy.
                return ownerTreeview.DragDropState.GetContentForm().Opacity;
            }
            set
            {
                ownerTreeview.DragDropState.GetContentForm().Opacity = value;
            }
        }
        /// <summary>
        /// The default lives here and in ShouldSerializeDropAction rather than in a DefaultValue
        /// attribute; keep both the same.
        /// </summary>
        eDropAction _DropAction = eDropAction.AutoMove;
        /// <summary>
        /// Gets or sets the action to execute when nodes have been dropped.
        /// </summary>
        [Description("Gets or sets the action to execute when nodes have been dropped.")]
        public eDropAction DropAction
        {
            get { return _DropAction; }
            set { _DropAction = value; }
        }
#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
        bool ShouldSerializeDropAction()
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        {
            return DropAction != eDropAction.AutoMove;
        }
        /// <summary>
        /// Gets or sets the value indicating wether to allow reorder nodes being dragged within the current parent node. 
        /// </summary>
        [Description("Gets or sets the value indicating whether to allow reorder nodes being dragged within the current parent node.")]
        [DefaultValue(true)]
        public bool AllowReorder
        {
            get
            {
                return _Properties[64];
            }
            set
            {
                _Properties[64] = value;
            }
        }

        #endregion

#pragma warning disable IDE0051 // Rimuovi membri privati non utilizzati
        private void setTimersInterval()
#pragma warning restore IDE0051 // Rimuovi membri privati non utilizzati
        {
            ownerTreeview.SetTimerIntervals(AutoExpandDelay, AutoCollapseDelay);
        }

    }
}
