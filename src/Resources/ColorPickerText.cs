namespace QuataVik.FlexibleTreeView.Resources
{
   /// <summary>
   /// The captions of the color palette.
   /// </summary>
   internal static class ColorPickerText
   {
      /// <summary>
      /// Fixed English text. Unlike Resources2, these captions do not follow the resource culture.
      /// </summary>
      public const string More = "More Colors...";
      
      public const string RecentColors = "Recent Colors";
      
      public const string Transparency = "Transparency";
   }
}
