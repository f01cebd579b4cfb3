namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// The sub-item being edited and its editor control. A value type, like InteractionState.
	/// </summary>
	internal struct LabelEditContext
	{
		public static LabelEditContext Empty
		{
			get { return new LabelEditContext(); }
		}

		public BetterListViewSubItem SubItem { get; set; }

		// The editor control; null until the editor is shown.
		public EmbeddedEditor Editor { get; set; }

		public static bool operator ==(LabelEditContext left, LabelEditContext right)
		{
			return object.ReferenceEquals(left.SubItem, right.SubItem) && object.ReferenceEquals(left.Editor, right.Editor);
		}

		public static bool operator !=(LabelEditContext left, LabelEditContext right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is LabelEditContext && this == (LabelEditContext)obj;
		}

		public override int GetHashCode()
		{
			return this.SubItem == null ? 0 : this.SubItem.GetHashCode();
		}
	}
}
