namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// The indices in Items of the checked top-level items, ascending. The list is built on
    /// first use and dropped by the control whenever checks or items change.
    /// </summary>
    public class BetterListViewCheckedIndexCollection : BetterListViewCachedCollection<int>
    {
        internal BetterListViewCheckedIndexCollection(BetterListView listView)
            : base(listView)
        {
        }

        protected override List<int> Build()
        {
            List<int> indices = new List<int>();
            BetterListViewItemCollection items = this.ListView.Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].CheckState == CheckState.Checked)
                {
                    indices.Add(i);
                }
            }
            return indices;
        }
    }
}
