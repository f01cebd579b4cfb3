/*
 * Keeps an element's tooltips in insertion order and finds the one for a given location by a
 * linear scan. Add accepts more than one tooltip per location. TryGetToolTipInfo and
 * ContainsLocation stop at the first match, so a later entry for the same location is seen only by
 * enumeration.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// The tooltips of an element, each shown over one part of it (its location).
    /// </summary>
    public class BetterListViewToolTipInfoCollection : IEnumerable<BetterListViewToolTipInfo>, ICloneable
    {
        private readonly List<BetterListViewToolTipInfo> toolTips;

        public BetterListViewToolTipInfoCollection()
        {
            this.toolTips = new List<BetterListViewToolTipInfo>();
        }

        public BetterListViewToolTipInfoCollection(IEnumerable<BetterListViewToolTipInfo> toolTips)
        {
            Guard.RequireNotNull(toolTips, "toolTips");
            // The sequence is copied into a new list, so later changes to the source don't reach
            // this collection.
            this.toolTips = new List<BetterListViewToolTipInfo>(toolTips);
        }

        public int Count
        {
            get { return this.toolTips.Count; }
        }

        public BetterListViewToolTipInfo this[int index]
        {
            get { return this.toolTips[index]; }
        }

        public void Add(BetterListViewToolTipInfo toolTip)
        {
            Guard.RequireNotNull(toolTip, "toolTip");
            this.toolTips.Add(toolTip);
        }

        public bool Remove(BetterListViewToolTipInfo toolTip)
        {
            // List.Remove compares with the overridden Equals, so it drops the first tooltip with
            // equal values, which need not be the same instance.
            return this.toolTips.Remove(toolTip);
        }

        public void Clear()
        {
            this.toolTips.Clear();
        }

        public bool ContainsLocation(BetterListViewToolTipLocation location)
        {
            BetterListViewToolTipInfo toolTip;
            return this.TryGetToolTipInfo(location, out toolTip);
        }

        /// <summary>
        /// Finds the first tooltip for the location; gives BetterListViewToolTipInfo.Empty when
        /// there is none.
        /// </summary>
        public bool TryGetToolTipInfo(BetterListViewToolTipLocation location, out BetterListViewToolTipInfo toolTip)
        {
            foreach (BetterListViewToolTipInfo current in this.toolTips)
            {
                if (current.Location == location)
                {
                    toolTip = current;
                    return true;
                }
            }
            // Gives Empty rather than null, so a caller can read the out value, for example its
            // IsEmpty, without a null check.
            toolTip = BetterListViewToolTipInfo.Empty;
            return false;
        }

        public object Clone()
        {
            // Copies the list but shares the tooltip instances. Their setters are private, so
            // neither collection can change an entry the other sees.
            return new BetterListViewToolTipInfoCollection(this.toolTips);
        }

        public IEnumerator<BetterListViewToolTipInfo> GetEnumerator()
        {
            return this.toolTips.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
