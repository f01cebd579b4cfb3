namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// An embedded editor that may refuse to lose focus (e.g. while its value is invalid).
	/// </summary>
	internal interface EditableControl
	{
		// True when the editor may be closed now.
		bool CanClose();
	}
}
