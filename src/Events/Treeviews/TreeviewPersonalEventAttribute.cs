/*
 * Marker attribute with one flag, IsPersonal, which starts true and only changes if a caller sets
 * it.
 */
namespace QuataVik.FlexibleTreeView.Events.Treeviews
{
  using System;

  using QuataVik.FlexibleTreeView.Nodes;


  internal sealed class TreeviewPersonalEventAttribute : Attribute
  {
    private bool personal = true;

    public TreeviewPersonalEventAttribute()
    {
    }


    public bool IsPersonal
    {
      get { return this.personal; }
      set { this.personal = value; }
    }
  }
}
