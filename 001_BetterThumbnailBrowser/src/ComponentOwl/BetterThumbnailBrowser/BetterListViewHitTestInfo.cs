/*
 * Records one hit test as a snapshot: the point, the flags of the areas hit, the state infos of
 * the column header, item and group, and each element found with the part of it that was hit.
 * Instances are compared by the identity of their elements and by the value of their flags, parts
 * and states, not by their point. Two tests at different points over the same part of the same
 * element therefore compare equal. The shared empty instance stands for no hit, and IsEmpty uses
 * that same equality.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	using System;
	using System.Drawing;

	/// <summary>
	/// Result of a hit test: which parts of the control lie under a point, and the state of the
	/// elements found there.
	/// </summary>
	public class BetterListViewHitTestInfo
	{
		/// <summary>
		/// Every element is null, every part is Undefined and every state info is Empty; it is
		/// built once and returned by Empty.
		/// </summary>
		private static readonly BetterListViewHitTestInfo empty = new BetterListViewHitTestInfo(
			Point.Empty, BetterListViewHitTestLocations.None,
			BetterListViewColumnHeaderStateInfo.Empty, BetterListViewItemStateInfo.Empty, BetterListViewGroupStateInfo.Empty,
			null, BetterListViewHitPart.Undefined, null, BetterListViewHitPart.Undefined, null, BetterListViewHitPart.Undefined,
			null, BetterListViewHitPart.Undefined, null, BetterListViewHitPart.Undefined);

		public BetterListViewHitTestInfo(
			Point location,
			BetterListViewHitTestLocations locations,
			BetterListViewColumnHeaderStateInfo columnHeaderStateInfo,
			BetterListViewItemStateInfo itemStateInfo,
			BetterListViewGroupStateInfo groupStateInfo,
			BetterListViewColumnHeader columnHeader,
			BetterListViewHitPart columnHeaderPart,
			BetterListViewItem itemDisplay,
			BetterListViewHitPart itemPartDisplay,
			BetterListViewItem itemSelection,
			BetterListViewHitPart itemPartSelection,
			BetterListViewSubItem subItem,
			BetterListViewHitPart subItemPart,
			BetterListViewGroup group,
			BetterListViewHitPart groupPart)
		{
			this.Location = location;
			this.Locations = locations;
			this.ColumnHeaderStateInfo = columnHeaderStateInfo;
			this.ItemStateInfo = itemStateInfo;
			this.GroupStateInfo = groupStateInfo;
			this.ColumnHeader = columnHeader;
			this.ColumnHeaderPart = columnHeaderPart;
			this.ItemDisplay = itemDisplay;
			this.ItemPartDisplay = itemPartDisplay;
			this.ItemSelection = itemSelection;
			this.ItemPartSelection = itemPartSelection;
			this.SubItem = subItem;
			this.SubItemPart = subItemPart;
			this.Group = group;
			this.GroupPart = groupPart;
		}

		public static BetterListViewHitTestInfo Empty
		{
			get { return empty; }
		}

		public bool IsEmpty
		{
			// Uses the == operator rather than reference identity, so Location is ignored, and any
			// snapshot with no locations, no elements and empty states counts as empty.
			get { return this == empty; }
		}

		public Point Location { get; private set; }

		public BetterListViewHitTestLocations Locations { get; private set; }

		public BetterListViewColumnHeaderStateInfo ColumnHeaderStateInfo { get; private set; }

		public BetterListViewItemStateInfo ItemStateInfo { get; private set; }

		public BetterListViewGroupStateInfo GroupStateInfo { get; private set; }

		public BetterListViewColumnHeader ColumnHeader { get; private set; }

		public BetterListViewHitPart ColumnHeaderPart { get; private set; }

		// Item drawn at the point.
		public BetterListViewItem ItemDisplay { get; private set; }

		public BetterListViewHitPart ItemPartDisplay { get; private set; }

		// Item that a click at the point selects.
		public BetterListViewItem ItemSelection { get; private set; }

		public BetterListViewHitPart ItemPartSelection { get; private set; }

		public BetterListViewSubItem SubItem { get; private set; }

		public BetterListViewHitPart SubItemPart { get; private set; }

		public BetterListViewGroup Group { get; private set; }

		public BetterListViewHitPart GroupPart { get; private set; }

		// Lists the values (no captions), one a line when multiLine is set.
		public string ToString(bool multiLine)
		{
			// Lists Location first, then each element followed by its part; the state infos are
			// left out.
			object[] values = new object[]
			{
				this.Location, this.Locations, this.ColumnHeader, this.ColumnHeaderPart, this.ItemDisplay, this.ItemPartDisplay,
				this.ItemSelection, this.ItemPartSelection, this.SubItem, this.SubItemPart, this.Group, this.GroupPart
			};

			// Convert.ToString turns a null element into an empty string, so missing elements show
			// as empty slots between the separators.
			string[] texts = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
				texts[i] = Convert.ToString(values[i]);

			return string.Join(multiLine ? Environment.NewLine : ", ", texts);
		}

		public override string ToString()
		{
			return this.ToString(false);
		}

		// Same elements, parts and states; the exact point does not matter.
		public static bool operator ==(BetterListViewHitTestInfo left, BetterListViewHitTestInfo right)
		{
			// Also covers the case where both sides are null.
			if (object.ReferenceEquals(left, right))
				return true;

			// Reached when exactly one side is null.
			if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
				return false;

			// Elements are compared by reference, so a distinct element object with equal content
			// counts as a different hit.
			return left.Locations == right.Locations &&
				left.ColumnHeaderStateInfo == right.ColumnHeaderStateInfo &&
				left.ItemStateInfo == right.ItemStateInfo &&
				left.GroupStateInfo == right.GroupStateInfo &&
				object.ReferenceEquals(left.ColumnHeader, right.ColumnHeader) &&
				left.ColumnHeaderPart == right.ColumnHeaderPart &&
				object.ReferenceEquals(left.ItemDisplay, right.ItemDisplay) &&
				left.ItemPartDisplay == right.ItemPartDisplay &&
				object.ReferenceEquals(left.ItemSelection, right.ItemSelection) &&
				left.ItemPartSelection == right.ItemPartSelection &&
				object.ReferenceEquals(left.SubItem, right.SubItem) &&
				left.SubItemPart == right.SubItemPart &&
				object.ReferenceEquals(left.Group, right.Group) &&
				left.GroupPart == right.GroupPart;
		}

		public static bool operator !=(BetterListViewHitTestInfo left, BetterListViewHitTestInfo right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			// A null obj, or one that is not a hit test, becomes null, which the operator treats
			// as unequal to this.
			return this == (obj as BetterListViewHitTestInfo);
		}

		public override int GetHashCode()
		{
			// Only Locations is hashed, which stays consistent with ==, because equal instances
			// always share Locations.
			return (int)this.Locations;
		}
	}
}
