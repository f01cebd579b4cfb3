namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// A list of groups: the control's Groups, or a plain list made by user code.
    /// </summary>
    public class BetterListViewGroupCollection : BetterListViewElementCollection<BetterListViewGroup>
    {
        public BetterListViewGroupCollection()
            : base(false, null)
        {
        }

        internal BetterListViewGroupCollection(bool ownsElements)
            : base(ownsElements, null)
        {
        }
    }
}
