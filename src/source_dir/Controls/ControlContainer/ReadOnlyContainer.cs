using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace QuataVik.FlexibleTreeView.Collections
{
    /// <summary>
    /// A list that callers can read and enumerate; only the library adds and removes items.
    /// </summary>
    public class ReadOnlyContainer<T> : IEnumerable<T>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<T> items = new List<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        internal void Add(T item)
        {
            items.Add(item);
        }

        internal bool Remove(T item)
        {
            return items.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
