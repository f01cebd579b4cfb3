namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Result of measuring the column headers as a whole.
	/// </summary>
	internal sealed class ColumnLayoutResult
	{
		private readonly bool failed;

		public ColumnLayoutResult(bool failed)
		{
			this.failed = failed;
		}

		// True when measuring failed, so header bounds must not be updated.
		public bool Failed
		{
			get { return this.failed; }
		}
	}
}
