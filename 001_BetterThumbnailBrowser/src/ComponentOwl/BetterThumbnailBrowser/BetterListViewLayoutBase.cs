using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Settings and measuring shared by the layouts of column headers, groups and items.
	/// </summary>
	public abstract class BetterListViewLayoutBase
	{
		private readonly BetterListView listView;
		private bool autoSizeImages;
		private bool autoSizeText;
		private BetterListViewImageSize imageSize;
		private int minimumTextHeight;
		private int maximumTextLines;

		internal BetterListViewLayoutBase(BetterListView listView)
		{
			this.listView = listView;
			this.autoSizeImages = true;
			this.autoSizeText = true;
			this.imageSize = new BetterListViewImageSize(Size.Empty, Size.Empty);
			this.maximumTextLines = 1;
		}

		internal BetterListView ListView
		{
			get { return this.listView; }
		}

		/// <summary>
		/// Image size follows the largest image of the elements.
		/// </summary>
		public bool AutoSizeImages
		{
			get { return this.autoSizeImages; }
			set
			{
				if (this.autoSizeImages != value)
				{
					this.autoSizeImages = value;
					this.OnPropertyChanged(LayoutProperty.Size);
				}
			}
		}

		/// <summary>
		/// Text height follows the largest font of the elements.
		/// </summary>
		public bool AutoSizeText
		{
			get { return this.autoSizeText; }
			set
			{
				if (this.autoSizeText != value)
				{
					this.autoSizeText = value;
					this.OnPropertyChanged(LayoutProperty.Size);
				}
			}
		}

		public BetterListViewImageSize ImageSize
		{
			get { return this.imageSize; }
			set
			{
				// The control sets the auto size on every measuring pass; only a change remeasures.
				if (this.imageSize == null || value == null || this.imageSize.MinimumSize != value.MinimumSize || this.imageSize.MaximumSize != value.MaximumSize)
				{
					this.imageSize = value;
					this.OnPropertyChanged(LayoutProperty.Size);
				}
			}
		}

		public int MaximumTextLines
		{
			get { return this.maximumTextLines; }
			set
			{
				if (this.maximumTextLines != value)
				{
					this.maximumTextLines = value;
					this.OnPropertyChanged(LayoutProperty.Size);
				}
			}
		}

		// Set by the control while measuring; changes nothing else.
		internal int MinimumTextHeight
		{
			get { return this.minimumTextHeight; }
			set { this.minimumTextHeight = value; }
		}

		public virtual Padding LayoutPadding
		{
			get { return Padding.Empty; }
		}

		protected void OnPropertyChanged(LayoutProperty layoutProperty)
		{
			if (this.listView != null)
			{
				this.listView.OnLayoutPropertyChanged(this, layoutProperty);
			}
		}

		/// <summary>
		/// Range of elements whose bounds, moved by offset, meet the view bounds.
		/// </summary>
		internal static VisibleRange GetVisibleRangeCore<T>(IList<T> elements, Rectangle viewBounds, Point offset)
		{
			int first = -1;
			int last = -1;
			for (int index = 0; index < elements.Count; index++)
			{
				Rectangle bounds = ((IBetterListViewLayoutElementDisplayable)elements[index]).LayoutBounds.BoundsOuter;
				bounds.Offset(offset);
				if (bounds.IntersectsWith(viewBounds))
				{
					if (first < 0)
					{
						first = index;
					}
					last = index;
				}
			}
			return first < 0 ? VisibleRange.Empty : new VisibleRange(first, last);
		}

		/// <summary>
		/// First element in the index range whose bounds contain the point (layout coordinates).
		/// </summary>
		internal static T FindElementCore<T>(IList<T> elements, Point location, int first, int last) where T : class
		{
			for (int index = System.Math.Max(first, 0); index <= last && index < elements.Count; index++)
			{
				if (((IBetterListViewLayoutElementDisplayable)elements[index]).LayoutBounds.BoundsOuter.Contains(location))
				{
					return elements[index];
				}
			}
			return null;
		}
	}
}
