using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
namespace QuataVik.FlexibleTreeView.Summary
{
	/// <summary>
	/// An abstract class collection. It provides function for storing <see cref="SummaryItem"/>`s.
	/// </summary>
	public abstract class SummaryItemsCollectionBase<T> : Collection<T>, ISummaryStorage where T : SummaryItem
	{
		private SummaryItemAddedHandler<SummaryItemsCollectionBase<T>, T> mItemAdded;
		private FlexibleTreeView mTreeview;
		private bool mVisible;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="pTreeview">The owner <see cref="FlexibleTreeView"/></param>
		protected SummaryItemsCollectionBase(FlexibleTreeView pTreeview)
		{
			mTreeview = pTreeview;
		}

		/// <summary>
		/// This is a lock-free add. Combine builds a new delegate, and CompareExchange stores it
		/// only if mItemAdded still holds the snapshot. Otherwise the loop retries with the newer
		/// value, so a handler added at the same time on another thread is not lost.
		/// </summary>
		internal void AddItemAddedDelegate(SummaryItemAddedHandler<SummaryItemsCollectionBase<T>, T> pHandler)
		{
			SummaryItemAddedHandler<SummaryItemsCollectionBase<T>, T> lHandler1, lHandler2;
			lHandler1 = this.mItemAdded;
			do
			{
				lHandler2 = lHandler1;
				SummaryItemAddedHandler<SummaryItemsCollectionBase<T>, T> lHandler3 = (SummaryItemAddedHandler<SummaryItemsCollectionBase<T>, T>)Delegate.Combine(lHandler2, pHandler);
				lHandler1 = System.Threading.Interlocked.CompareExchange<SummaryItemAddedHandler<SummaryItemsCollectionBase<T>, T>>(ref this.mItemAdded, lHandler3, lHandler2);
			} while (lHandler1 != lHandler2);
		}

		/// <summary>
		/// This works the same way as the add. Removing a handler that is not in the chain leaves
		/// the chain unchanged.
		/// </summary>
		internal void RemoveItemAddedDelegate(SummaryItemAddedHandler<SummaryItemsCollectionBase<T>, T> pHandler)
		{
			SummaryItemAddedHandler<SummaryItemsCollectionBase<T>, T> lHandler1, lHandler2;
			lHandler1 = this.mItemAdded;
			do
			{
				lHandler2 = lHandler1;
				SummaryItemAddedHandler<SummaryItemsCollectionBase<T>, T> lHandler3 = (SummaryItemAddedHandler<SummaryItemsCollectionBase<T>, T>)Delegate.Remove(lHandler2, pHandler);
				lHandler1 = System.Threading.Interlocked.CompareExchange<SummaryItemAddedHandler<SummaryItemsCollectionBase<T>, T>>(ref this.mItemAdded, lHandler3, lHandler2);
			} while (lHandler1 != lHandler2);
		}

		/// <summary>
		/// Gets the owner <see cref="FlexibleTreeView"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public FlexibleTreeView Treeview
		{
			get { return this.mTreeview; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether to show summaries.
		/// </summary>
		[Description("Gets or sets a value indicating whether to show summaries.")]
		[DefaultValue(false)]
		public bool Visible
		{
			get { return this.mVisible; }
			set
			{
				// Only a real change refreshes the treeview. Assigning the current value causes no
				// repaint.
				if (mVisible != value)
				{
					mVisible = value;
					OnListChanged();
				}
			}
		}

		/// <summary>
		/// Gets the number of listed summaries.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new int Count
		{
			get { return base.Count; }
		}

		/// <summary>
		/// Adds a new <see cref="NodeSummaryItem"/> to collection.
		/// </summary>
		/// <param name="pIndex">Specifies where to insert a new summary item.</param>
		/// <param name="pItem">The <see cref="NodeSummaryItem"/> to add.</param>
		protected override void InsertItem(int pIndex, T pItem)
		{
			if (pItem == null)
				throw new ArgumentNullException("pItem");

			// Handlers run before the item is reparented or stored. A handler that throws
			// therefore rejects the item and leaves the collection unchanged.
			if (mItemAdded != null)
				mItemAdded(this, pItem);

			pItem.RemoveFromParent(this.Treeview);

			base.InsertItem(pIndex, pItem);
		}

		/// <summary>
		/// Removes a <see cref="NodeSummaryItem"/> from the collection.
		/// </summary>
		/// <param name="pIndex">Specifies the index of item to be removed.</param>
		protected override void RemoveItem(int pIndex)
		{
			if (pIndex < 0 || pIndex >= this.Count)
				throw new ArgumentNullException("pIndex");

			T lRemovingItem = this[pIndex];
			// The item is given null here, while insertion gives it the owner treeview, so its
			// association follows its membership.
			lRemovingItem.RemoveFromParent(null);

			base.RemoveItem(pIndex);
		}

		/// <summary>
		/// This method is called by a derived class when the list of items changes.
		/// </summary>
		protected void OnListChanged()
		{
			if (this.Treeview != null)
				this.Treeview.Refresh2();
		}

		/// <summary>
		/// Determines whether Summaries are empty.
		/// </summary>
		/// <returns>If the Summaries contain <see cref="NodeSummaryItem"/>s 
		/// or the property <see cref="Visible"/> is true the method returns false; otherwise - true.</returns>
		public virtual bool IsEmpty()
		{
			// A visible collection counts as non-empty even with no items, so the owner still
			// serializes it and keeps it.
			if (this.Visible || this.Count > 0)
				return false;
			return true;
		}
	}
}
