using System;
using System.ComponentModel;

namespace QuataVik.FlexibleTreeView.DataBinding
{
    /// <summary>
    /// Provides attribute to maps related properties of a class to a treeview node control. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class DataBindingElementAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataBindingElementAttribute"/> class. 
        /// </summary>
        public DataBindingElementAttribute()
        {
            // Defaults used when the attribute is applied without named arguments. IsCheckState
            // and ReadOnly stay false, and DisplayName and NodeControlType stay null.
            AutoSizeColumn = false;
            Visible = true;
            // Columns fill free space unless an attribute sets FillFreeSpace to false.
            // AutoSizeColumn, in contrast, is off by default.
            FillFreeSpace = true;
            // Width in pixels used when ColumnWidth is not given.
            ColumnWidth = 100;
        }
        /// <summary>
        /// Gets or sets the value indicating whether to show the corresponding node control. 
        /// </summary>
        public bool Visible { get; set; }
        /// <summary>
        /// Gets or sets the pretty text to show on the treeview header.
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Gets or sets the value indicating whether to auto-size the column associated with the node control immediately the object is attached to the treeview. 
        /// </summary>
        public bool AutoSizeColumn { get; set; }
        /// <summary>
        /// Gets or sets the width in pixel of the treeview column associated with the node control. 
        /// </summary>
        public int ColumnWidth { get; set; }
        /// <summary>
        /// Gets or sets the value indicating whether to automatically synchronize the node control <see cref="NodeControls.NodeControl">Checked-State</see> with the related property value. 
        /// </summary>
        public bool IsCheckState { get; set; }
        /// <summary>
        /// Gets or sets the value indicating whether node control is editable. 
        /// </summary>
        public bool ReadOnly { get; set; }
        /// <summary>
        /// Gets or sets the type of the node control to bind to the property. 
        /// </summary>
        public Type NodeControlType { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the column should fill the free space in the treeview. 
        /// </summary>
        public bool FillFreeSpace { get; set; }
    }
}
