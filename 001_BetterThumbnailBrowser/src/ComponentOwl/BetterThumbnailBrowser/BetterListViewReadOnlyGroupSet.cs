namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;
    using ComponentOwl.BetterThumbnailBrowser.Collections;

    /// <summary>
    /// A set of groups that cannot change, e.g. the selected groups of a selection state.
    /// </summary>
    public class BetterListViewReadOnlyGroupSet : ReadOnlySet<BetterListViewGroup>
    {
        public BetterListViewReadOnlyGroupSet(IEnumerable<BetterListViewGroup> groups)
            : base(groups)
        {
        }
    }
}
