using System.Collections.Generic;

namespace ComponentOwl.BetterThumbnailBrowser.Collections
{
    /// <summary>
    /// A read-only view of a dictionary; the framework's ReadOnlyDictionary does the work.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }
    }
}
