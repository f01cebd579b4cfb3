/*
 * Bundles a match mode, option flags and a set of sub-item indices, compared by value with the
 * index sets treated as unordered.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	using ComponentOwl.BetterThumbnailBrowser.Collections;

	/// <summary>
	/// How items are searched by text: match mode, options and the sub-items searched.
	/// </summary>
	public class BetterListViewSearchSettings
	{
		public BetterListViewSearchSettings(BetterListViewSearchMode mode, BetterListViewSearchOptions options, ReadOnlySet<int> subItemIndices)
		{
			this.Mode = mode;
			this.Options = options;
			this.SubItemIndices = subItemIndices;
		}

		public BetterListViewSearchMode Mode { get; private set; }

		public BetterListViewSearchOptions Options { get; private set; }

		public ReadOnlySet<int> SubItemIndices { get; private set; }

		public static bool operator ==(BetterListViewSearchSettings left, BetterListViewSearchSettings right)
		{
			if (object.ReferenceEquals(left, right))
				return true;

			if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
				return false;

			if (left.Mode != right.Mode || left.Options != right.Options)
				return false;

			// The same set object, or both sets null, makes the settings equal without looking at
			// any index.
			if (object.ReferenceEquals(left.SubItemIndices, right.SubItemIndices))
				return true;

			// Otherwise one null set or a different count means unequal; else every left index
			// must be found in the right set, so {0, 2} equals {2, 0}.
			if (left.SubItemIndices == null || right.SubItemIndices == null || left.SubItemIndices.Count != right.SubItemIndices.Count)
				return false;

			foreach (int index in left.SubItemIndices)
			{
				if (!right.SubItemIndices.Contains(index))
					return false;
			}

			return true;
		}

		public static bool operator !=(BetterListViewSearchSettings left, BetterListViewSearchSettings right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as BetterListViewSearchSettings);
		}

		public override int GetHashCode()
		{
			// Indices are left out of the hash, which still agrees with == because equal settings
			// share mode and options; e.g. PrefixOrSubstring (2) with CaseSensitive gives 131072 ^
			// 1 = 131073.
			return ((int)this.Mode << 16) ^ (int)this.Options;
		}
	}
}
