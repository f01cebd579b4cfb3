namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Item layout of the Thumbnails view: arranged as in the Large Icon view.
	/// </summary>
	public class ThumbnailsLayoutItems : LargeIconLayoutItems
	{
		internal ThumbnailsLayoutItems(BetterListView listView)
			: base(listView)
		{
		}
	}
}
