namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Where dragged items would be dropped: an element address, the part of it (before, after,
	/// inside, on) and the tree level.
	/// </summary>
	public class BetterListViewInsertionLocation
	{
		private static readonly BetterListViewInsertionLocation empty = new BetterListViewInsertionLocation(null, BetterListViewDropPart.On, -1);

		public BetterListViewInsertionLocation(BetterListViewAddress address, BetterListViewDropPart dropPart, int level)
		{
			this.Address = address;
			this.DropPart = dropPart;
			this.Level = level;
		}

		public BetterListViewInsertionLocation(BetterListViewAddress address, BetterListViewDropPart dropPart)
			: this(address, dropPart, -1)
		{
		}

		public static BetterListViewInsertionLocation Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			get { return this.Address == null; }
		}

		public BetterListViewAddress Address { get; private set; }

		public BetterListViewDropPart DropPart { get; private set; }

		// Tree level of the drop; -1 when none applies.
		public int Level { get; private set; }

		// Shift of the insertion mark along its line, in pixels.
		public int Offset
		{
			get { return 0; }
		}

		public static bool operator ==(BetterListViewInsertionLocation left, BetterListViewInsertionLocation right)
		{
			if (object.ReferenceEquals(left, right))
				return true;

			if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
				return false;

			return object.Equals(left.Address, right.Address) && left.DropPart == right.DropPart && left.Level == right.Level;
		}

		public static bool operator !=(BetterListViewInsertionLocation left, BetterListViewInsertionLocation right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as BetterListViewInsertionLocation);
		}

		public override int GetHashCode()
		{
			return (this.Address == null ? 0 : this.Address.GetHashCode()) ^ (int)this.DropPart ^ this.Level;
		}
	}
}
