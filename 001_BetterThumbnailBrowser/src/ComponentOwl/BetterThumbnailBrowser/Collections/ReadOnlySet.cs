/*
 * Copies a sequence into a private HashSet and exposes only the count, membership tests and
 * enumeration, so the content is fixed once built.
 */
using System.Collections;
using System.Collections.Generic;

namespace ComponentOwl.BetterThumbnailBrowser.Collections
{
    /// <summary>
    /// A set of distinct values that cannot change after construction.
    /// </summary>
    public class ReadOnlySet<T> : IEnumerable<T>
    {
        private readonly HashSet<T> items;

        public ReadOnlySet(IEnumerable<T> items)
        {
            // Duplicates collapse here, so Count is the number of distinct values. A null sequence
            // makes the HashSet constructor throw.
            this.items = new HashSet<T>(items);
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public bool Contains(T item)
        {
            return this.items.Contains(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
