namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Position of a group or an item in the list. An item address is its index plus the address
    /// of its parent: the parent item for a child item, else the item's group (or null for the
    /// default group). A group address has no parent; the default group has index -1.
    /// </summary>
    public sealed class BetterListViewAddress : IComparable<BetterListViewAddress>
    {
        private readonly int index;
        private readonly BetterListViewAddress parentAddress;
        private readonly bool isGroup;

        /// <summary>
        /// Address of the item at the given index under the given parent address.
        /// </summary>
        public BetterListViewAddress(int index, BetterListViewAddress parentAddress)
            : this(index, parentAddress, false)
        {
        }

        internal BetterListViewAddress(int index, BetterListViewAddress parentAddress, bool isGroup)
        {
            this.index = index;
            this.parentAddress = parentAddress;
            this.isGroup = isGroup;
        }

        /// <summary>
        /// Index of the item (or group) at its own level.
        /// </summary>
        public int Index
        {
            get { return this.index; }
        }

        public bool IsGroup
        {
            get { return this.isGroup; }
        }

        public BetterListViewAddress ParentAddress
        {
            get { return this.parentAddress; }
        }

        /// <summary>
        /// Index of the group at the root of the address; -1 for the default group.
        /// </summary>
        public int IndexGroup
        {
            get
            {
                BetterListViewAddress root = this;
                while (root.parentAddress != null)
                {
                    root = root.parentAddress;
                }
                return (root.isGroup ? root.index : -1);
            }
        }

        /// <summary>
        /// Nesting level of the item: 0 for a group and for a top-level item.
        /// </summary>
        public int Level
        {
            get
            {
                int level = 0;
                for (BetterListViewAddress parent = this.parentAddress; parent != null && !parent.isGroup; parent = parent.parentAddress)
                {
                    level++;
                }
                return level;
            }
        }

        /// <summary>
        /// Splits the address into its group index and its item indices; the top of the stack is
        /// the index of the top-level item, the bottom the index of this item.
        /// </summary>
        public void Parse(out int indexGroup, out Stack<int> indices)
        {
            indexGroup = this.IndexGroup;
            indices = new Stack<int>();
            for (BetterListViewAddress address = this; address != null && !address.isGroup; address = address.parentAddress)
            {
                indices.Push(address.index);
            }
        }

        /// <summary>
        /// Orders by group first, then by item indices from the top level down; a parent comes
        /// before its children.
        /// </summary>
        public int CompareTo(BetterListViewAddress other)
        {
            if (other == null)
            {
                return 1;
            }
            int result = this.IndexGroup.CompareTo(other.IndexGroup);
            if (result != 0)
            {
                return result;
            }
            int[] path = this.GetItemPath();
            int[] otherPath = other.GetItemPath();
            for (int i = 0; i < Math.Min(path.Length, otherPath.Length); i++)
            {
                result = path[i].CompareTo(otherPath[i]);
                if (result != 0)
                {
                    return result;
                }
            }
            return path.Length.CompareTo(otherPath.Length);
        }

        public static bool operator <(BetterListViewAddress a, BetterListViewAddress b)
        {
            return Compare(a, b) < 0;
        }

        public static bool operator >(BetterListViewAddress a, BetterListViewAddress b)
        {
            return Compare(a, b) > 0;
        }

        // Equal addresses name the same place, so they can serve as dictionary keys.
        public override bool Equals(object obj)
        {
            BetterListViewAddress other = obj as BetterListViewAddress;
            if (other == null || other.isGroup != this.isGroup || other.index != this.index)
            {
                return false;
            }
            return object.Equals(this.parentAddress, other.parentAddress);
        }

        public override int GetHashCode()
        {
            int hash = this.index ^ (this.isGroup ? 0x40000000 : 0);
            return (this.parentAddress != null ? (hash * 31) ^ this.parentAddress.GetHashCode() : hash);
        }

        public override string ToString()
        {
            return this.ToString(false);
        }

        /// <summary>
        /// The short form lists the indices separated by dots; the detailed form also names the
        /// group.
        /// </summary>
        public string ToString(bool detailed)
        {
            StringBuilder text = new StringBuilder();
            if (detailed || this.isGroup)
            {
                text.Append('G').Append(this.IndexGroup);
            }
            foreach (int itemIndex in this.GetItemPath())
            {
                if (text.Length != 0)
                {
                    text.Append('.');
                }
                text.Append(itemIndex);
            }
            return text.ToString();
        }

        // A null address sorts before any other.
        private static int Compare(BetterListViewAddress a, BetterListViewAddress b)
        {
            if (a == null)
            {
                return (b == null ? 0 : -1);
            }
            return a.CompareTo(b);
        }

        private int[] GetItemPath()
        {
            int indexGroup;
            Stack<int> indices;
            this.Parse(out indexGroup, out indices);
            return indices.ToArray();
        }
    }
}
