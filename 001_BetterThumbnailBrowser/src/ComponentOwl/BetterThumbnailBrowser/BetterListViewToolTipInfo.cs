/*
 * Describes one tooltip: the part of an element it belongs to, its text, when it shows and how the
 * ToolTip window looks. Once built, an instance does not change, since every setter is private.
 * Instances are compared by value through ==, != and Equals, and the hash is built from the
 * location and the text.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A tooltip shown over one part (location) of an element or of the control.
	/// </summary>
	public class BetterListViewToolTipInfo
	{
		/// <summary>
		/// This instance has no text, so IsEmpty is true for it. Lookups hand it back in place of
		/// null.
		/// </summary>
		private static readonly BetterListViewToolTipInfo empty = new BetterListViewToolTipInfo(BetterListViewToolTipLocation.Client, null, false);

		public BetterListViewToolTipInfo(BetterListViewToolTipLocation location, string text, bool showOnPartialTextVisibility)
		{
			this.Location = location;
			this.Text = text;
			this.ShowOnPartialTextVisibility = showOnPartialTextVisibility;
			this.Bounds = Rectangle.Empty;
			this.ToolTipBackColor = Color.Empty;
			this.ToolTipForeColor = Color.Empty;
			this.ToolTipIcon = ToolTipIcon.None;
			this.ToolTipTitle = string.Empty;
		}

		public static BetterListViewToolTipInfo Empty
		{
			get { return empty; }
		}

		public static Color DefaultToolTipBackColor
		{
			get { return SystemColors.Info; }
		}

		public static Color DefaultToolTipForeColor
		{
			get { return SystemColors.InfoText; }
		}

		/// <summary>
		/// Depends only on the text. An info for any location whose text is null or "" counts as
		/// empty, and so does any copy of Empty with equal values.
		/// </summary>
		public bool IsEmpty
		{
			get { return string.IsNullOrEmpty(this.Text); }
		}

		public BetterListViewToolTipLocation Location { get; private set; }

		// Area of a Client tooltip, relative to the element's inner bounds.
		public Rectangle Bounds { get; private set; }

		public string Text { get; private set; }

		// Shown only when the text is not fully visible.
		public bool ShowOnPartialTextVisibility { get; private set; }

		// Color.Empty means the default color.
		public Color ToolTipBackColor { get; private set; }

		public Color ToolTipForeColor { get; private set; }

		public ToolTipIcon ToolTipIcon { get; private set; }

		public bool ToolTipIsBalloon { get; private set; }

		public bool ToolTipOwnerDraw { get; private set; }

		public bool ToolTipStripAmpersands { get; private set; }

		public string ToolTipTitle { get; private set; }

		/// <summary>
		/// The reference check also settles the case where both sides are null. After it, one null
		/// side means unequal; otherwise every property is compared, with Text compared by ordinal
		/// string equality.
		/// </summary>
		public static bool operator ==(BetterListViewToolTipInfo left, BetterListViewToolTipInfo right)
		{
			if (object.ReferenceEquals(left, right))
				return true;

			if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
				return false;

			return left.Location == right.Location && left.Bounds == right.Bounds && left.Text == right.Text &&
				left.ShowOnPartialTextVisibility == right.ShowOnPartialTextVisibility &&
				left.ToolTipBackColor == right.ToolTipBackColor && left.ToolTipForeColor == right.ToolTipForeColor &&
				left.ToolTipIcon == right.ToolTipIcon && left.ToolTipIsBalloon == right.ToolTipIsBalloon &&
				left.ToolTipOwnerDraw == right.ToolTipOwnerDraw && left.ToolTipStripAmpersands == right.ToolTipStripAmpersands &&
				left.ToolTipTitle == right.ToolTipTitle;
		}

		public static bool operator !=(BetterListViewToolTipInfo left, BetterListViewToolTipInfo right)
		{
			return !(left == right);
		}

		/// <summary>
		/// The as-cast turns an object of another type into null, and == then returns false because
		/// this is never null.
		/// </summary>
		public override bool Equals(object obj)
		{
			return this == (obj as BetterListViewToolTipInfo);
		}

		public override int GetHashCode()
		{
			// Uses only Location and Text, both of which == compares, so equal infos always hash
			// alike. For example, Image (2) with null text hashes to 2.
			return (int)this.Location ^ (this.Text == null ? 0 : this.Text.GetHashCode());
		}
	}
}
