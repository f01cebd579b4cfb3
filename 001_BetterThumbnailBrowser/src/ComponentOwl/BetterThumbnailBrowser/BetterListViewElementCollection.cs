/*
 * An ordered, editable list of one kind of list-view element that reports each change to its owner
 * as a single change record. Every public edit funnels into three paths: InsertRange for
 * additions, RemoveCore for removals, and the indexer setter for replacement. Each path validates
 * before it mutates, then updates the stored list. When the collection owns its elements, it
 * restamps their OwnerCollection and Index from the first affected position onward. It then runs
 * the matching virtual hook and finally calls OnCollectionChanged.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// An ordered list of elements of one kind. Every change is reported to the owning control
    /// with a BetterListViewElementCollectionChangeInfo; an owning collection also keeps each
    /// element's OwnerCollection and Index up to date. The non-generic IList is there for a
    /// property grid's collection editor and a designer's serializer.
    /// </summary>
    public abstract class BetterListViewElementCollection<TElement> : BetterListViewElementCollectionBase, IList<TElement>, IList
        where TElement : BetterListViewElementBase
    {
        /// <summary>
        /// Backing store, and the single source of order; every element's Index is kept equal to
        /// its position here.
        /// </summary>
        private readonly List<TElement> elements = new List<TElement>();

        protected BetterListViewElementCollection(bool ownsElements, BetterListViewElementBase ownerElement)
            : base(ownsElements, ownerElement)
        {
        }

        public override int Count
        {
            get { return this.elements.Count; }
        }

        bool ICollection<TElement>.IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            // A value of another type fails the cast with InvalidCastException instead of being
            // ignored.
            set { this[index] = (TElement)value; }
        }

        /// <summary>
        /// Setting an index replaces the element there (a Set change).
        /// </summary>
        public TElement this[int index]
        {
            get
            {
                return this.elements[index];
            }
            set
            {
                // Only existing slots can be replaced, so the valid range is 0 to Count - 1; an
                // empty collection rejects every index.
                Guard.RequireInRange(index, 0, this.elements.Count - 1, "index");
                TElement oldElement = this.elements[index];
                // Assigning the element already in the slot returns early, with no hook and no
                // change record.
                if (object.ReferenceEquals(oldElement, value))
                {
                    return;
                }
                // Validation runs before the old element is detached, so a rejected value leaves
                // the slot and both elements untouched.
                this.CheckNewElement(value);
                this.Detach(oldElement);
                this.elements[index] = value;
                this.Attach(value, index);
                this.OnElementsReplaced(oldElement, value);
                Dictionary<BetterListViewElementBase, int> changed = new Dictionary<BetterListViewElementBase, int>();
                // The replaced element goes first: the control reads the keys in this order.
                changed.Add(oldElement, index);
                changed.Add(value, index);
                this.OnCollectionChanged(new BetterListViewElementCollectionChangeInfo(BetterListViewElementCollectionChangeType.Set, changed));
            }
        }

        /// <summary>
        /// The first element with the given Name (ignoring case), or null.
        /// </summary>
        public TElement this[string key]
        {
            // A linear scan, so the cost grows with Count. Name is never null, so a null key
            // matches nothing and returns null.
            get
            {
                foreach (TElement element in this.elements)
                {
                    if (string.Equals(element.Name, key, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return element;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Add, AddRange and Insert all delegate to InsertRange, so they share its validation and
        /// its one Add change per call.
        /// </summary>
        public void Add(TElement element)
        {
            this.InsertRange(this.elements.Count, new TElement[] { element });
        }

        public void AddRange(IEnumerable<TElement> elements)
        {
            this.InsertRange(this.elements.Count, elements);
        }

        public void Insert(int index, TElement element)
        {
            this.InsertRange(index, new TElement[] { element });
        }

        public void InsertRange(int index, IEnumerable<TElement> elements)
        {
            Guard.RequireNotNull(elements, "elements");
            // Count itself is allowed and means append.
            Guard.RequireInRange(index, 0, this.elements.Count, "index");
            // Copied first: the source may be another collection that changes below.
            List<TElement> added = new List<TElement>(elements);
            if (added.Count == 0)
            {
                // An empty input raises no change record.
                return;
            }
            foreach (TElement element in added)
            {
                this.CheckNewElement(element);
            }
            // CheckNewElement only compares against elements already stored, so duplicates inside
            // the batch are caught here. The check runs before any insertion, so a failing batch
            // adds nothing.
            Guard.RequireBoolTrue(new HashSet<TElement>(added).Count == added.Count, "elements");
            this.elements.InsertRange(index, added);
            // For example, inserting two elements at index 1 of [A,B,C] gives [A,X,Y,B,C].
            // Reindexing from 1 moves B to 3 and C to 4, and the record maps X to 1 and Y to 2.
            this.Reindex(index);
            Dictionary<BetterListViewElementBase, int> changed = new Dictionary<BetterListViewElementBase, int>();
            for (int i = 0; i < added.Count; i++)
            {
                changed.Add(added[i], index + i);
            }
            this.OnElementsAdded(added);
            this.OnCollectionChanged(new BetterListViewElementCollectionChangeInfo(BetterListViewElementCollectionChangeType.Add, changed));
        }

        public bool Remove(TElement element)
        {
            // IndexOf returns -1 for null and for elements held elsewhere, so both cases just
            // return false.
            int index = this.IndexOf(element);
            if (index == -1)
            {
                return false;
            }
            this.RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            // Validated here so that a bad index throws instead of becoming a silent no-op in
            // RemoveRange.
            Guard.RequireInRange(index, 0, this.elements.Count - 1, "index");
            this.RemoveRange(new TElement[] { this.elements[index] });
        }

        /// <summary>
        /// Removes those of the given elements that are in this collection, in one Remove change.
        /// </summary>
        public void RemoveRange(IEnumerable<TElement> elements)
        {
            Guard.RequireNotNull(elements, "elements");
            Dictionary<BetterListViewElementBase, int> changed = new Dictionary<BetterListViewElementBase, int>();
            foreach (TElement element in elements)
            {
                int index = this.IndexOf(element);
                // Elements not held here are skipped, and repeats count once. Each kept entry maps
                // to its index before the removal.
                if (index != -1 && !changed.ContainsKey(element))
                {
                    changed.Add(element, index);
                }
            }
            this.RemoveCore(changed);
        }

        public void Clear()
        {
            // Clearing an already empty collection raises no change record, because RemoveCore
            // returns early on an empty map.
            Dictionary<BetterListViewElementBase, int> changed = new Dictionary<BetterListViewElementBase, int>();
            for (int i = 0; i < this.elements.Count; i++)
            {
                changed.Add(this.elements[i], i);
            }
            this.RemoveCore(changed);
        }

        public bool Contains(TElement element)
        {
            return this.IndexOf(element) != -1;
        }

        public int IndexOf(TElement element)
        {
            // The null guard keeps IList.Remove, Contains and IndexOf harmless for values of
            // another type, since their `as` casts yield null.
            return (element != null ? this.elements.IndexOf(element) : -1);
        }

        public void CopyTo(TElement[] array, int arrayIndex)
        {
            this.elements.CopyTo(array, arrayIndex);
        }

        int IList.Add(object value)
        {
            TElement element = (TElement)value;
            this.Add(element);
            // A sorted control may have moved it already.
            return this.IndexOf(element);
        }

        void IList.Insert(int index, object value)
        {
            this.Insert(index, (TElement)value);
        }

        void IList.Remove(object value)
        {
            // Unlike Add and Insert, a value of the wrong type here becomes null and is silently
            // ignored.
            this.Remove(value as TElement);
        }

        bool IList.Contains(object value)
        {
            return this.Contains(value as TElement);
        }

        int IList.IndexOf(object value)
        {
            return this.IndexOf(value as TElement);
        }

        void ICollection.CopyTo(System.Array array, int index)
        {
            ((ICollection)this.elements).CopyTo(array, index);
        }

        /// <summary>
        /// Reorders the elements; a Sort change maps each moved element to its old index.
        /// </summary>
        public void Sort(IComparer<TElement> comparer)
        {
            Guard.RequireNotNull(comparer, "comparer");
            // Zero or one element cannot move, so no record is raised.
            if (this.elements.Count < 2)
            {
                return;
            }
            Dictionary<TElement, int> oldIndices = new Dictionary<TElement, int>();
            for (int i = 0; i < this.elements.Count; i++)
            {
                // Keys must be distinct; the collection's no-duplicates rule guarantees this.
                oldIndices.Add(this.elements[i], i);
            }
            // List.Sort is not stable, so elements that compare equal may swap places and then
            // appear in the record.
            this.elements.Sort(comparer);
            this.Reindex(0);
            Dictionary<BetterListViewElementBase, int> changed = new Dictionary<BetterListViewElementBase, int>();
            for (int i = 0; i < this.elements.Count; i++)
            {
                // Unlike Add and Remove records, a Sort record maps each moved element to its old
                // index. For example, sorting [A,B,C] into [B,A,C] records B at 1 and A at 0, and
                // omits C.
                int oldIndex = oldIndices[this.elements[i]];
                if (oldIndex != i)
                {
                    changed.Add(this.elements[i], oldIndex);
                }
            }
            if (changed.Count != 0)
            {
                this.OnCollectionChanged(new BetterListViewElementCollectionChangeInfo(BetterListViewElementCollectionChangeType.Sort, changed));
            }
        }

        public TElement[] ToArray()
        {
            return this.elements.ToArray();
        }

        /// <summary>
        /// The detailed form lists every element on a line of its own.
        /// </summary>
        public string ToString(bool detailed)
        {
            // The short form is the ordinary ToString. The detailed form ends every line with a
            // newline and is empty for an empty collection.
            if (!detailed)
            {
                return this.ToString();
            }
            StringBuilder text = new StringBuilder();
            foreach (TElement element in this.elements)
            {
                text.AppendLine(element.ToString());
            }
            return text.ToString();
        }

        public IEnumerator<TElement> GetEnumerator()
        {
            // This is the list's own enumerator, so changing the collection while enumerating
            // makes the next MoveNext throw.
            return this.elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// True when an element owned by another collection may be added; it then belongs here.
        /// </summary>
        internal virtual bool TakesOverElements
        {
            // When true, CheckNewElement skips its one-owner rule. Attach then only overwrites
            // OwnerCollection and Index; the former collection still lists the element.
            get { return false; }
        }

        /// <summary>
        /// Called after elements were inserted, before the control is told.
        /// </summary>
        internal virtual void OnElementsAdded(IList<TElement> added)
        {
        }

        /// <summary>
        /// Called after elements were removed, before the control is told.
        /// </summary>
        internal virtual void OnElementsRemoved(ICollection<BetterListViewElementBase> removed)
        {
        }

        /// <summary>
        /// Runs after the new element is attached and before the Set record is sent.
        /// </summary>
        internal virtual void OnElementsReplaced(TElement oldElement, TElement newElement)
        {
        }

        private void RemoveCore(Dictionary<BetterListViewElementBase, int> changed)
        {
            if (changed.Count == 0)
            {
                return;
            }
            // This is the lowest removed index, starting at Count. Elements before it keep their
            // indices, so reindexing starts there. For example, removing B and D from [A,B,C,D]
            // gives 1, and C becomes index 1.
            int firstIndex = this.elements.Count;
            foreach (KeyValuePair<BetterListViewElementBase, int> pair in changed)
            {
                firstIndex = System.Math.Min(firstIndex, pair.Value);
            }
            // Removal is by dictionary lookup, in one pass over the list.
            this.elements.RemoveAll(delegate(TElement element) { return changed.ContainsKey(element); });
            foreach (BetterListViewElementBase element in changed.Keys)
            {
                this.Detach((TElement)element);
            }
            this.Reindex(firstIndex);
            // The keys still carry their pre-removal indices as values, and the elements are
            // already detached when the hook and the record see them.
            this.OnElementsRemoved(changed.Keys);
            this.OnCollectionChanged(new BetterListViewElementCollectionChangeInfo(BetterListViewElementCollectionChangeType.Remove, changed));
        }

        private void CheckNewElement(TElement element)
        {
            Guard.RequireNotNull(element, "element");
            Guard.RequireBoolFalse(this.elements.Contains(element), "element");
            // An element has one owner collection at a time.
            if (this.OwnsElements && !this.TakesOverElements)
            {
                // An owning collection rejects an element that another collection already owns,
                // unless TakesOverElements is true.
                Guard.RequireBoolTrue(element.OwnerCollection == null, "element");
            }
        }

        private void Attach(TElement element, int index)
        {
            // A non-owning collection leaves OwnerCollection and Index as they are, so an element
            // can also appear in such collections.
            if (this.OwnsElements)
            {
                element.SetOwner(this, index);
            }
        }

        private void Detach(TElement element)
        {
            if (this.OwnsElements)
            {
                // Clears the owner link, so ListView returns null and OnPropertyChanged no longer
                // reaches the control.
                element.SetOwner(null, -1);
                // Code holding the element (a drag started before) sees it is gone.
                element.ApplyViewAction(ViewAction.Exclude);
            }
        }

        private void Reindex(int startIndex)
        {
            // This runs from startIndex to the end, because every element after an insertion or
            // removal point has shifted.
            for (int i = startIndex; i < this.elements.Count; i++)
            {
                this.Attach(this.elements[i], i);
            }
        }
    }
}
