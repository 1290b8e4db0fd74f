/*
 * Holds summary items tied to one tree view. Inserting an item first runs any registered
 * initializing handlers, then links the item to the owning tree view; removing an item clears that
 * link. Changing Visible asks the tree view to redo its layout and repaint. An owner adds or
 * removes the initializing handlers through the internal methods.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using QuataVik.FlexibleTreeView.Summaries.Items;

namespace QuataVik.FlexibleTreeView.Summaries.Collections
{
  public abstract class SummaryItemsCollectionBase<T> : Collection<T>, ISummaryStorage where T : SummaryItem
  {
		#region Protected
		protected SummaryItemsCollectionBase(FlexibleTreeView treeview)
    {
      treeviewCore = treeview;
    }
    protected override void InsertItem(int index, T item)
    {
      ArgumentChecks.RequireNotNull(item, nameof(item));
      // Handlers run before the item is linked or stored, so a handler that throws cancels the
      // insert and leaves the item outside the list.
      itemInitializing?.Invoke(this, item);

      item.Treeview = Treeview;

      base.InsertItem(index, item);
    }
      protected override void RemoveItem(int index)
    {
      if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException(nameof(index));

      // The link is cleared while the item can still be reached by index, before the base class
      // drops it.
      this[index].Treeview = null;

      base.RemoveItem(index);
    }

    protected void OnListChanged()
    {
      Treeview?.RefreshLayoutAndRepaint();
    }
		#endregion

    public virtual bool IsEmpty()
    {
      // A visible collection counts as non-empty even with no items, so owners that ask IsEmpty
      // still keep it, for example when deciding what to serialize.
      if (Visible) return false;

      return Count == 0;
    }

    #region Public
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ArgsHandler<SummaryItemsCollectionBase<T>, T> itemInitializing;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly FlexibleTreeView treeviewCore;
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FlexibleTreeView Treeview => treeviewCore;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool visibleCore;
    [Description("Gets or sets a value indicating whether to display the summaries.")]
    [DefaultValue(false)]
    public bool Visible { get { return visibleCore; } set { if (visibleCore != value) { visibleCore = value; OnListChanged(); } } }
    
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new int Count
    {
      get { return base.Count; }
		}
		#endregion

		#region Handlers
		internal void AddInsertHandler(ArgsHandler<SummaryItemsCollectionBase<T>, T> handler)
    {
      itemInitializing += handler;
    }
    internal void RemoveInsertHandler(ArgsHandler<SummaryItemsCollectionBase<T>, T> handler)
    {
      itemInitializing -= handler;
    }
		#endregion
	}
}
