namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// A read-only list of a control that is built on first use and dropped by the control
    /// whenever what it lists changes. The selected and checked items and their indices are such lists.
    /// </summary>
    public abstract class BetterListViewCachedCollection<T> : IEnumerable<T>
    {
        private List<T> cache;

        internal BetterListViewCachedCollection(BetterListView listView)
        {
            Guard.RequireNotNull(listView, "listView");
            this.ListView = listView;
        }

        public int Count
        {
            get { return this.Elements.Count; }
        }

        public T this[int index]
        {
            get { return this.Elements[index]; }
        }

        public virtual bool Contains(T element)
        {
            return this.Elements.Contains(element);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.Elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        internal void Invalidate()
        {
            this.cache = null;
        }

        internal void ClearCache()
        {
            this.Invalidate();
        }

        internal BetterListView ListView { get; private set; }

        protected List<T> Elements
        {
            get
            {
                if (this.cache == null)
                {
                    this.cache = this.Build();
                }
                return this.cache;
            }
        }

        // Lists the elements anew from the control's current state
        protected abstract List<T> Build();
    }
}
