/*
 * Describes the insertion mark shown during a drag as a value: where the drop goes, the mark's
 * color and whether the drop is accepted. Equality compares the location through its own ==
 * operator, so address, drop part and level all count, along with the color and the enabled flag.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Drawing;

	/// <summary>
	/// The insertion mark shown while dragging: its location, color and whether it is enabled.
	/// </summary>
	public class BetterListViewInsertionMark
	{
		/// <summary>
		/// Its location is InsertionLocation.Empty, whose Address is null, so IsEmpty is true for
		/// it.
		/// </summary>
		private static readonly BetterListViewInsertionMark empty = new BetterListViewInsertionMark(BetterListViewInsertionLocation.Empty, Color.Empty, false);

		public BetterListViewInsertionMark(BetterListViewInsertionLocation insertionLocation, Color color, bool enabled)
		{
			this.InsertionLocation = insertionLocation;
			this.Color = color;
			this.Enabled = enabled;
		}

		public static BetterListViewInsertionMark Empty
		{
			get { return empty; }
		}

		public static Color DefaultColor
		{
			get { return SystemColors.HotTrack; }
		}

		public bool IsEmpty
		{
			// Empty whenever the location has no address, whatever the color or the enabled flag.
			get { return this.InsertionLocation.IsEmpty; }
		}

		public BetterListViewInsertionLocation InsertionLocation { get; private set; }

		// Color.Empty means the control's ColorInsertionMark is used.
		public Color Color { get; private set; }

		// A disabled mark is drawn inactive (the drop would be refused).
		public bool Enabled { get; private set; }

		public bool ShowAfterItem
		{
			// True only for the After drop part; any other part returns false.
			get { return this.InsertionLocation.DropPart == BetterListViewDropPart.After; }
		}

		public static bool operator ==(BetterListViewInsertionMark left, BetterListViewInsertionMark right)
		{
			if (object.ReferenceEquals(left, right))
				return true;

			if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
				return false;

			return left.InsertionLocation == right.InsertionLocation && left.Color == right.Color && left.Enabled == right.Enabled;
		}

		public static bool operator !=(BetterListViewInsertionMark left, BetterListViewInsertionMark right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as BetterListViewInsertionMark);
		}

		public override int GetHashCode()
		{
			// Enabled is left out of the hash, so marks that differ only in that flag hash alike
			// but still compare unequal.
			return this.InsertionLocation.GetHashCode() ^ this.Color.GetHashCode();
		}
	}
}
