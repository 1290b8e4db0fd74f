using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuataVik.FlexibleTreeView.Collections
{
    /// <summary>
    /// A list that callers can read and enumerate; only the library adds and removes items.
    /// </summary>
    public class ReadOnlyContainer<T> : ReadOnlyCollection<T>
    {
        public ReadOnlyContainer()
            : base(new List<T>())
        {
        }

        internal void Add(T item)
        {
            // Items is the wrapped list, so an added item shows in the read-only view at once.
            Items.Add(item);
        }

        internal bool Remove(T item)
        {
            // False when the item was not in the list.
            return Items.Remove(item);
        }
    }
}
