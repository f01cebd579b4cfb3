namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Drawing;

	/// <summary>
	/// Identifies the shown tooltip by element and bounds, so a change of either hides it.
	/// </summary>
	internal struct ToolTipKey
	{
		private readonly BetterListViewElementBase element;
		private readonly Rectangle bounds;

		public ToolTipKey(BetterListViewElementBase element, Rectangle bounds)
		{
			this.element = element;
			this.bounds = bounds;
		}

		public static ToolTipKey Empty
		{
			get { return new ToolTipKey(); }
		}

		public bool IsEmpty
		{
			get { return this.element == null && this.bounds.IsEmpty; }
		}

		public static bool operator ==(ToolTipKey a, ToolTipKey b)
		{
			return object.ReferenceEquals(a.element, b.element) && a.bounds == b.bounds;
		}

		public static bool operator !=(ToolTipKey a, ToolTipKey b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return o is ToolTipKey && this == (ToolTipKey)o;
		}

		public override int GetHashCode()
		{
			return (this.element == null ? 0 : this.element.GetHashCode()) ^ this.bounds.GetHashCode();
		}
	}
}
