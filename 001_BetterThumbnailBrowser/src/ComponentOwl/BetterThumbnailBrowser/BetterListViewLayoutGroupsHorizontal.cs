namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Groups side by side, for item layouts that fill columns (List view).
	/// </summary>
	public class BetterListViewLayoutGroupsHorizontal : BetterListViewLayoutGroups
	{
		internal BetterListViewLayoutGroupsHorizontal(BetterListView listView)
			: base(listView)
		{
		}

		public override bool OrientationVertical
		{
			get { return false; }
		}
	}
}
