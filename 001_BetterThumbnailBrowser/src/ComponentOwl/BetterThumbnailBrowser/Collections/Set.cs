using System.Collections.Generic;

namespace ComponentOwl.BetterThumbnailBrowser.Collections
{
    /// <summary>
    /// A set of distinct values; the framework's HashSet does the work.
    /// </summary>
    public class Set<T> : HashSet<T>
    {
        public Set()
        {
        }

        public Set(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            this.UnionWith(items);
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            this.ExceptWith(items);
        }

        /// <summary>
        /// True when both hold the same values, whatever their order (duplicates in the other
        /// sequence count once).
        /// </summary>
        public bool EqualsContent(IEnumerable<T> other)
        {
            if (other == null)
            {
                return false;
            }
            return this.SetEquals(other);
        }
    }
}
