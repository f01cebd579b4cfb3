/*
 * Describes a highlighted match by sub-item index, offset and length, with value equality over
 * those three numbers.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// The part of a sub-item's text that matched a search and is drawn highlighted.
	/// </summary>
	public class BetterListViewSearchHighlight
	{
		/// <summary>
		/// Shared instance with sub-item index -1, which IsEmpty reports as empty.
		/// </summary>
		private static readonly BetterListViewSearchHighlight empty = new BetterListViewSearchHighlight(-1, 0, 0);

		public BetterListViewSearchHighlight(int subItemIndex, int offset, int length)
		{
			this.SubItemIndex = subItemIndex;
			this.Offset = offset;
			this.Length = length;
		}

		public static BetterListViewSearchHighlight Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			// Any zero-length match also counts as empty, so (2, 5, 0) is empty yet not equal to
			// Empty under ==.
			get { return this.SubItemIndex < 0 || this.Length == 0; }
		}

		public int SubItemIndex { get; private set; }

		// Start of the match in the text.
		public int Offset { get; private set; }

		public int Length { get; private set; }

		public static bool operator ==(BetterListViewSearchHighlight left, BetterListViewSearchHighlight right)
		{
			if (object.ReferenceEquals(left, right))
				return true;

			if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
				return false;

			return left.SubItemIndex == right.SubItemIndex && left.Offset == right.Offset && left.Length == right.Length;
		}

		public static bool operator !=(BetterListViewSearchHighlight left, BetterListViewSearchHighlight right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as BetterListViewSearchHighlight);
		}

		public override int GetHashCode()
		{
			// Shifts spread the fields apart, e.g. (1, 3, 4) gives 1048576 ^ 3072 ^ 4 = 1051652;
			// equal highlights always hash alike.
			return (this.SubItemIndex << 20) ^ (this.Offset << 10) ^ this.Length;
		}
	}
}
