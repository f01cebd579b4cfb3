/*
 * Keys a shown tooltip by element and bounds: keys match only for the same element instance and an
 * equal rectangle, so a moved or resized element gives a new key.
 */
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
			// A null element with nonempty bounds is not empty.
			get { return this.element == null && this.bounds.IsEmpty; }
		}

		public static bool operator ==(ToolTipKey left, ToolTipKey right)
		{
			return object.ReferenceEquals(left.element, right.element) && left.bounds == right.bounds;
		}

		public static bool operator !=(ToolTipKey left, ToolTipKey right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is ToolTipKey && this == (ToolTipKey)obj;
		}

		public override int GetHashCode()
		{
			// Consistent with ==: equal keys share element and rectangle, so their hashes agree.
			return (this.element == null ? 0 : this.element.GetHashCode()) ^ this.bounds.GetHashCode();
		}
	}
}
