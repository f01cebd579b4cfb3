using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ItemCheck event, raised before check states change; handlers may cancel.
    /// </summary>
    public class BetterListViewItemCheckEventArgs : CancelEventArgs
    {
        public BetterListViewItemCheckEventArgs(BetterListViewItem item, BetterListViewSubItem subItem, BetterListViewItemCollection items, ReadOnlyCollection<CheckState> checkStatesOld, CheckState checkStateNew, BetterListViewCheckStateChangeMode checkStateChangeMode)
        {
            this.Item = item;
            this.SubItem = subItem;
            this.Items = items;
            this.CheckStatesOld = checkStatesOld;
            this.CheckStateNew = checkStateNew;
            this.CheckStateChangeMode = checkStateChangeMode;
        }

        // The item whose check box was clicked.
        public BetterListViewItem Item { get; private set; }

        // The sub-item whose check box was clicked.
        public BetterListViewSubItem SubItem { get; private set; }

        // The items whose check state changes.
        public BetterListViewItemCollection Items { get; private set; }

        // Check states before the change, one for each item.
        public ReadOnlyCollection<CheckState> CheckStatesOld { get; private set; }

        // The check state every item gets.
        public CheckState CheckStateNew { get; private set; }

        // What changed the check state.
        public BetterListViewCheckStateChangeMode CheckStateChangeMode { get; private set; }
    }

    public delegate void BetterListViewItemCheckEventHandler(object sender, BetterListViewItemCheckEventArgs e);
}
