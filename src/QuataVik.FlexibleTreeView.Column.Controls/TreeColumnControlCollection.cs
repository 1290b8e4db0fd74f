using System;
using System.Collections.ObjectModel;
using System.Threading;

namespace QuataVik.FlexibleTreeView.Column.Controls {

	/// <summary>
	/// A collection of treecolumn controls
	/// </summary>
	public class TreeColumnControlCollection : Collection<TreeColumnControl> {

		private readonly TreeColumn mColumn;

		private EventHandler mControlChanged;

		/// <summary>
		/// Initializes a new instance of the TreeColumnControlCollection class
		/// </summary>
		/// <param name="column">The owning column</param>
		public TreeColumnControlCollection (TreeColumn column) {
			mColumn = column;
		}

		internal TreeColumn Column {
			get { return mColumn; }
		}

		/// <summary>
		/// This is a lock-free add. It retries until the field still holds the delegate that was
		/// read, so concurrent adds and removes are not lost.
		/// </summary>
		internal void AddControlChangedHandler(EventHandler pHandler) {
			EventHandler handler = mControlChanged;
			EventHandler newHandler;
			do {
				newHandler = handler;
				EventHandler loccontrolChanged = (EventHandler)Delegate.Combine(newHandler, pHandler);
				handler = Interlocked.CompareExchange (ref mControlChanged, loccontrolChanged, newHandler);
			} while (!ReferenceEquals(handler, newHandler));
		}

		/// <summary>
		/// Same retry pattern as the add. Removing a handler that was never added leaves the list
		/// unchanged.
		/// </summary>
		internal void RemoveControlChangedHandler(EventHandler pHandler) {
			EventHandler handler = mControlChanged;
			EventHandler newHandler;
			do {
				newHandler = handler;
				EventHandler loccontrolChanged = (EventHandler)Delegate.Remove (newHandler, pHandler);
				handler = Interlocked.CompareExchange (ref mControlChanged, loccontrolChanged, newHandler);
			} while (!ReferenceEquals(handler, newHandler));
		}

		/// <summary>
		/// Every control change raises one collection-wide event. Handlers get the collection as
		/// sender and null as EventArgs, and cannot tell which control changed.
		/// </summary>
		internal void OnControlChanged (TreeColumnControl column) {
			OnControlChanged();
		}

		private void OnControlChanged () {
			EventHandler handler = this.mControlChanged;
			if (handler != null) {
				mControlChanged (this, null);
			}
		}

		/// <summary>
		/// Inserts an item into the collection
		/// </summary>
		/// <param name="index">The index at which to insert the item</param>
		/// <param name="item">The item to insert</param>
		protected override void InsertItem (int index, TreeColumnControl item) {
			// Null is rejected before insertion, so every stored item can have its owner set.
			if (item == null) {
				throw new ArgumentNullException("item");
			}
			// The owner is set after the item is in the list, so handlers run with the collection
			// already updated.
			base.InsertItem(index, item);
			item.SetOwningCollection(this);
			OnControlChanged();
		}

		/// <summary>
		/// Removes an item from the collection
		/// </summary>
		/// <param name="index">The index at which to remove the item</param>
		protected override void RemoveItem (int index) {
			// The item is read before removal because it is needed afterwards to clear its owner.
			TreeColumnControl control = this.Items [index];
			base.RemoveItem (index);
			control.SetOwningCollection (null);
			OnControlChanged ();
		}

		/// <summary>
		/// Replaces an item in the collection
		/// </summary>
		/// <param name="index">The index of the item</param>
		/// <param name="item">The new item</param>
		protected override void SetItem (int index, TreeColumnControl item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}
			base.SetItem(index, item);
			item.SetOwningCollection(this);
			OnControlChanged();
		}
	}
}
