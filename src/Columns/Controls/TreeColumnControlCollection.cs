using System;
using System.Collections.ObjectModel;
using System.Threading;
using QuataVik.FlexibleTreeView.Helpers;

namespace QuataVik.FlexibleTreeView.Columns.Controls
{
	/// <summary>
	/// A collection of tree column controls
	/// </summary>
	public class TreeColumnControlCollection : Collection<TreeColumnControl>
	{
		/// <summary>
		/// Initializes a new instance of the TreeColumnControlCollection class
		/// </summary>
		/// <param name="column">Tree column that owns this control</param>
		public TreeColumnControlCollection(TreeColumn column)
		{
			this.mColumn = column;
		}


		/// <summary>
		/// Gets the tree column that owns ths control
		/// </summary>
		/// <returns>Tree column</returns>
		internal TreeColumn GetOwnerColumn()
		{
			return this.mColumn;
		}


		/// <summary>
		/// Adds change event handler
		/// </summary>
		/// <param name="value">Event handler</param>
		internal void AddChangedHandler(EventHandler value)
		{
			EventHandler lOldValue;
			EventHandler lNewValue;
			do
			{
				// This lock-free update retries when another thread swaps the delegate between the
				// read and the exchange. Combine returns a new delegate, so readers never see a
				// half-built list.
				lOldValue = this.CollectionChanged;
				lNewValue = (EventHandler)Delegate.Combine(lOldValue, value);
			}
			while (Interlocked.CompareExchange(ref this.CollectionChanged, lNewValue, lOldValue) != lOldValue);
		}

		/// <summary>
		/// Removes change event handler
		/// </summary>
		/// <param name="value">Event handler</param>
		internal void RemoveChangedHandler(EventHandler value)
		{
			EventHandler lOldValue;
			EventHandler lNewValue;
			do
			{
				lOldValue = this.CollectionChanged;
				// Removing a handler that is not present leaves the list unchanged. Removing the
				// last one gives null.
				lNewValue = (EventHandler)Delegate.Remove(lOldValue, value);
			}
			while (Interlocked.CompareExchange(ref this.CollectionChanged, lNewValue, lOldValue) != lOldValue);
		}

		/// <summary>
		/// Raises column changed event
		/// </summary>
		internal void NotifyChanged(TreeColumnControl control)
		{
			//Fire event
			this.FireCollectionChanged();
		}

		/// <summary>
		/// Fire collection changed event
		/// </summary>
		private void FireCollectionChanged()
		{
			//Get current event hadnler
			EventHandler lCollectionChanged = this.CollectionChanged;
			//We have no event
			if (lCollectionChanged == null)
				return;

			//Raise event
			lCollectionChanged(this, null);
		}

		/// <summary>
		/// Insert item to the collection
		/// </summary>
		/// <param name="index">Index to insert</param>
		/// <param name="item">Current item</param>
		protected override void InsertItem(int index, TreeColumnControl item)
		{
			// Null is rejected before the base insert, so the collection never holds an item
			// without an owner.
			ArgumentChecks.RequireNotNull(item, nameof(item));
			
			//Insert item
			base.InsertItem(index, item);
			//Set owner
			item.SetOwnerCollection(this);
			//Fire collection changed event
			this.FireCollectionChanged();
		}

		/// <summary>
		/// Removes an item from the collection
		/// </summary>
		/// <param name="index">Index to remove</param>
		protected override void RemoveItem(int index)
		{
			//Get current item
			TreeColumnControl lCurrentItem = this.Items[index];
			//Remove from collection
			base.RemoveItem(index);
			//Remove owner
			lCurrentItem.SetOwnerCollection(null);
			//Fire column changed event
			this.FireCollectionChanged();
		}

		/// <summary>
		/// Set an item in the collection
		/// </summary>
		/// <param name="index">Index</param>
		/// <param name="item">The insert item</param>
		protected override void SetItem(int index, TreeColumnControl item)
		{
			ArgumentChecks.RequireNotNull(item, nameof(item));
			
			//Insert to collection
			base.SetItem(index, item);
			//Set owner
			item.SetOwnerCollection(this);
			//Fire column changed event
			this.FireCollectionChanged();
		}


		private readonly TreeColumn mColumn;
		private EventHandler CollectionChanged;
	}
}
