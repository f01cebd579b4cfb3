using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ItemSearch event.
    /// </summary>
    public class BetterListViewItemSearchEventArgs : EventArgs
    {
        public BetterListViewItemSearchEventArgs(BetterListViewItemCollection items, string queryString, bool selectionChanged, BetterListViewItemSearchSource itemSearchSource)
        {
            this.Items = items;
            this.QueryString = queryString;
            this.SelectionChanged = selectionChanged;
            this.ItemSearchSource = itemSearchSource;
        }

        // The items found.
        public BetterListViewItemCollection Items { get; private set; }

        // The searched text.
        public string QueryString { get; private set; }

        // Whether the search changed the selection or the focus.
        public bool SelectionChanged { get; private set; }

        // What started the search.
        public BetterListViewItemSearchSource ItemSearchSource { get; private set; }
    }

    public delegate void BetterListViewItemSearchEventHandler(object sender, BetterListViewItemSearchEventArgs e);
}
