namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Groups stacked from top to bottom.
	/// </summary>
	public class BetterListViewLayoutGroupsVertical : BetterListViewLayoutGroups
	{
		internal BetterListViewLayoutGroupsVertical(BetterListView listView)
			: base(listView)
		{
		}

		public override bool OrientationVertical
		{
			get { return true; }
		}
	}
}
