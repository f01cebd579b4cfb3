namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// A list of column headers: the control's Columns, or a plain list made by user code.
    /// </summary>
    public class BetterListViewColumnHeaderCollection : BetterListViewElementCollection<BetterListViewColumnHeader>
    {
        public BetterListViewColumnHeaderCollection()
            : base(false, null)
        {
        }

        internal BetterListViewColumnHeaderCollection(bool ownsElements)
            : base(ownsElements, null)
        {
        }

        /// <summary>
        /// Whether the control owning these columns shows check boxes.
        /// </summary>
        internal bool CheckBoxesVisible
        {
            get
            {
                BetterListView listView = this.OwnerControl as BetterListView;
                return (listView != null && listView.CheckBoxesVisible);
            }
        }
    }
}
