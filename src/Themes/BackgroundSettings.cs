/*
 * Exposes a tree view's background to the property grid. The colour gradient is stored in the
 * owner's gradient table under TreeviewBackground. Wallpaper and watermark are ImageHolder objects
 * created once and both given the same TreeAction. Setting Color stores the gradient and then
 * passes its top colour to the owner's ApplyBackColor.
 */
namespace QuataVik.FlexibleTreeView.Themes
{
   using System;
   using System.ComponentModel;
   using System.Drawing.Design;
   using System.Diagnostics;
   using QuataVik.FlexibleTreeView.Drawing;

   public sealed class BackgroundSettings
   {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private readonly FlexibleTreeView owner;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private readonly ImageHolder wallpaper;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private readonly ImageHolder watermark;

      #region Constructor

      internal BackgroundSettings(FlexibleTreeView treeView, TreeAction action)
      {
         owner = treeView;
         wallpaper = new ImageHolder(action);
         watermark = new ImageHolder(action);
      }

      #endregion Constructor

      [Description("Gets or sets the background color gradient.")]
      [TypeConverter(typeof(ExpandableObjectConverter))]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
      public ColorGradient Color
      {
         get
         {
            return owner.Colors.Gradients.Lookup(eColorGradient.TreeviewBackground, true, false);
         }
         set
         {
            // The gradient is stored before ApplyBackColor runs, so the owner's back colour
            // follows the new gradient's top colour.
            owner.Colors.Gradients.AssignGradient(eColorGradient.TreeviewBackground, value, true);
            owner.ApplyBackColor(value.Top);
         }
      }

      /// <summary>
      /// Serialized only when the table holds a TreeviewBackground entry and that gradient is not
      /// empty.
      /// </summary>
      private Boolean ShouldSerializeColor()
      {
         if (owner.Colors.Gradients.ContainsGradient(eColorGradient.TreeviewBackground))
         {
            return !Color.IsEmpty;
         }
         return false;
      }

      [Description("Gets or sets the background wallpaper.")]
      [TypeConverter(typeof(ExpandableObjectConverter))]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public ImageHolder Wallpaper
      {
         get
         {
            return wallpaper;
         }
      }

      [Description("Gets or sets the background watermark.")]
      [TypeConverter(typeof(ExpandableObjectConverter))]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public ImageHolder Watermark
      {
         get
         {
            return watermark;
         }
      }
   }
}
