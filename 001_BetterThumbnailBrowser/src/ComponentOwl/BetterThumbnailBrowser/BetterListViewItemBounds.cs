/*
 * Holds the rectangles of one laid-out item: its expand button, its selection area and one bounds
 * object for each sub-item, alongside the rectangles kept by the base class. The number of
 * sub-item bounds is fixed when the object is built. Offset and Reset walk the base rectangles,
 * these two rectangles and every sub-item bounds in turn, so they all stay in step.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;

    /// <summary>
    /// The rectangles of a laid-out item, with one BetterListViewSubItemBounds per displayed
    /// sub-item.
    /// </summary>
    public class BetterListViewItemBounds : BetterListViewElementBoundsBase
    {
        private Rectangle boundsExpandButton;
        private Rectangle boundsSelection;
        private ReadOnlyCollection<BetterListViewSubItemBounds> subItemBounds;

        public BetterListViewItemBounds(int subItemCount)
        {
            // The count given here is final: zero yields an empty collection, and a negative count
            // makes the array allocation throw an OverflowException.
            BetterListViewSubItemBounds[] bounds = new BetterListViewSubItemBounds[subItemCount];
            for (int i = 0; i < bounds.Length; i++)
            {
                bounds[i] = new BetterListViewSubItemBounds();
            }
            // Wrapped read-only so callers can change each sub-item's rectangles but never add or
            // remove entries; only Clone swaps in a new collection.
            this.subItemBounds = new ReadOnlyCollection<BetterListViewSubItemBounds>(bounds);
        }

        public Rectangle BoundsExpandButton
        {
            get { return this.boundsExpandButton; }
            internal set { this.boundsExpandButton = value; }
        }

        /// <summary>
        /// The area drawn as selected and hit-tested for selection.
        /// </summary>
        public Rectangle BoundsSelection
        {
            get { return this.boundsSelection; }
            internal set { this.boundsSelection = value; }
        }

        public ReadOnlyCollection<BetterListViewSubItemBounds> SubItemBounds
        {
            get { return this.subItemBounds; }
        }

        /// <summary>
        /// The base rectangles move first, then this item's own, then each sub-item's, all by the
        /// same offset.
        /// </summary>
        public override void Offset(Point offset)
        {
            base.Offset(offset);
            this.boundsExpandButton = Shift(this.boundsExpandButton, offset);
            this.boundsSelection = Shift(this.boundsSelection, offset);
            foreach (BetterListViewSubItemBounds bounds in this.subItemBounds)
            {
                bounds.Offset(offset);
            }
        }

        /// <summary>
        /// Empties every rectangle but keeps the same sub-item bounds objects and their count.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.boundsExpandButton = Rectangle.Empty;
            this.boundsSelection = Rectangle.Empty;
            foreach (BetterListViewSubItemBounds bounds in this.subItemBounds)
            {
                bounds.Reset();
            }
        }

        // The sub-item bounds are cloned too, so offsetting the copy leaves the original alone.
        public override object Clone()
        {
            BetterListViewItemBounds clone = (BetterListViewItemBounds)base.Clone();
            List<BetterListViewSubItemBounds> bounds = new List<BetterListViewSubItemBounds>(this.subItemBounds.Count);
            foreach (BetterListViewSubItemBounds subItem in this.subItemBounds)
            {
                bounds.Add((BetterListViewSubItemBounds)subItem.Clone());
            }
            // The clone's collection has the same count and order as the original's.
            clone.subItemBounds = new ReadOnlyCollection<BetterListViewSubItemBounds>(bounds);
            return clone;
        }
    }
}
