using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Result of measuring the groups as a whole: failure and the size left for items.
	/// </summary>
	internal sealed class GroupsLayoutResult
	{
		private readonly bool failed;
		private readonly Size itemsSize;

		public GroupsLayoutResult(bool failed, Size itemsSize)
		{
			this.failed = failed;
			this.itemsSize = itemsSize;
		}

		// True when measuring failed, so group bounds must not be updated.
		public bool Failed
		{
			get { return this.failed; }
		}

		// Size left for the items inside a group.
		public Size ItemsSize
		{
			get { return this.itemsSize; }
		}
	}
}
