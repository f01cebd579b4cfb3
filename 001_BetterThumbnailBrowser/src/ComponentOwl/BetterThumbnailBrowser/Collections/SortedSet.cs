using System.Collections.Generic;

namespace ComponentOwl.BetterThumbnailBrowser.Collections
{
    /// <summary>
    /// A set kept in the order of its comparer; the framework's SortedSet does the work.
    /// </summary>
    public class SortedSet<T> : System.Collections.Generic.SortedSet<T>
    {
        public SortedSet()
        {
        }

        public SortedSet(IComparer<T> comparer)
            : base(comparer)
        {
        }
    }
}
