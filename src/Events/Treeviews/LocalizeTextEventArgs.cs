namespace QuataVik.FlexibleTreeView.Events.Treeviews
{
  using System;
  using System.ComponentModel;

  using QuataVik.FlexibleTreeView.Enums;

  /// <summary>
  /// Contains information for the <see cref="Treeview.LocalizeText"/> event.
  /// </summary>
  public class LocalizeTextEventArgs : EventArgs
  {
    /// <summary>
    /// Resource and default value are readonly, so handlers cannot alter which text is being asked
    /// for.
    /// </summary>
    private readonly eLocalizableResource resource;
    private readonly string defaultValue;
    /// <summary>
    /// Starts null; a handler sets it to supply the translated text, while DefaultValue stays
    /// unchanged.
    /// </summary>
    private string localizedText;


    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizeTextEventArgs"/>.
    /// </summary>
    /// <param name="resource">The resource requiring localization.</param>
    /// <param name="defaultValue">The default value of the resource.</param>
    public LocalizeTextEventArgs(eLocalizableResource resource, string defaultValue)
    {
      // Unlike most args here, this constructor is public.
      this.resource = resource;
      this.defaultValue = defaultValue;
    }


    /// <summary>
    /// Gets the resource requiring localization.
    /// </summary>
    public eLocalizableResource Resource
    {
      get { return this.resource; }
    }


    /// <summary>
    /// Gets the default value of the resource.
    /// </summary>
    public string DefaultValue
    {
      get { return this.defaultValue; }
    }


    /// <summary>
    /// Gets or sets the localized value of the resource.
    /// </summary>
    public string LocalizedText
    {
      get { return this.localizedText; }
      set { this.localizedText = value; }
    }
  }
}
