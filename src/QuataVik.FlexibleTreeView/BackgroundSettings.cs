/*
 * Holds a treeview's background options: a color gradient kept in the owning treeview's gradient
 * table, plus wallpaper and watermark image holders. Setting the color stores the gradient, then
 * copies its top color to the treeview as its back color. Both image holders are built once in the
 * constructor with the same action and are exposed read-only, so callers change their contents
 * instead of replacing them.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Represents the treeview`s background settings.
    /// </summary>
    public sealed class BackgroundSettings
    {
        private FlexibleTreeView tv;
        /// <summary>
        /// Passed to both image holders, so they share one action.
        /// </summary>
        private TreeAction action;
        private ImageHolder wallpaper;
        private ImageHolder watermark;
        // --------------------------------------------------------------------------
        internal BackgroundSettings(FlexibleTreeView tv, TreeAction onDemandReadError)
        {
            this.action = onDemandReadError;
            this.tv = tv;
            // Wallpaper and watermark are created here and never reassigned, which is why their
            // properties have no setters.
            this.wallpaper = new ImageHolder(this.action);
            this.watermark = new ImageHolder(this.action);
        }
        /// <summary>
        /// Gets or sets the background color gradient.
        /// </summary>
        /// <since>5.0</since>
        [Description("Gets or sets the background color gradient."),
        Editor("QuataVik.FlexibleTreeView.Design.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        TypeConverter(typeof(ExpandableObjectConverter))]
        public ColorGradient Color
        {
            get { return this.tv.Colors.Gradients.Get(eColorGradient.TreeviewBackground, true); }
            set
            {
                this.tv.Colors.Gradients.Set(eColorGradient.TreeviewBackground, value);
                // Runs after the gradient is stored, so the treeview's back color follows the top
                // color of the new gradient.
                this.tv.SetOriginalBackColor(value.Top);
            }
        }
        /// <summary>
        /// Follows the designer's ShouldSerialize naming convention: the color is written only when
        /// the treeview has its own background entry and that gradient is not empty.
        /// </summary>
        private bool ShouldSerializeColor() { return this.tv.Colors.Gradients.Contains(eColorGradient.TreeviewBackground) && !this.Color.IsEmpty; }
        /// <summary>
        /// Gets or sets the background wallpaper.
        /// </summary>
        /// <since>5.0</since>
        [Description("Gets or sets the background wallpaper."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        TypeConverter(typeof(ExpandableObjectConverter))]
        public ImageHolder Wallpaper { get { return this.wallpaper; } }
        /// <summary>
        /// Gets or sets the background watermark.
        /// </summary>
        /// <since>5.0</since>
        [Description("Gets or sets the background watermark."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        TypeConverter(typeof(ExpandableObjectConverter))]
        public ImageHolder Watermark{ get { return this.watermark; } }
    }
}
