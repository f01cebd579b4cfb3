/*
 * Bundles seven ToolTip settings, four delays and three switches, into a value that does not
 * change and is compared by content. Default is one shared instance. Any other set is built
 * through the constructor, which stores the values as given without checking them.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Timing and behaviour of the control's tooltips (copied to the ToolTip before each show).
	/// </summary>
	public class BetterListViewToolTipOptions
	{
		// The values are the ToolTip component's own defaults.
		private static readonly BetterListViewToolTipOptions defaultOptions = new BetterListViewToolTipOptions(500, 5000, 500, 100, false, true, true);

		public BetterListViewToolTipOptions(int automaticDelay, int autoPopDelay, int initialDelay, int reshowDelay, bool showAlways, bool useAnimation, bool useFading)
		{
			this.AutomaticDelay = automaticDelay;
			this.AutoPopDelay = autoPopDelay;
			this.InitialDelay = initialDelay;
			this.ReshowDelay = reshowDelay;
			this.ShowAlways = showAlways;
			this.UseAnimation = useAnimation;
			this.UseFading = useFading;
		}

		public static BetterListViewToolTipOptions Default
		{
			get { return defaultOptions; }
		}

		public int AutomaticDelay { get; private set; }

		public int AutoPopDelay { get; private set; }

		public int InitialDelay { get; private set; }

		public int ReshowDelay { get; private set; }

		public bool ShowAlways { get; private set; }

		public bool UseAnimation { get; private set; }

		public bool UseFading { get; private set; }

		/// <summary>
		/// The reference check comes first and also covers both sides being null. Otherwise all
		/// seven properties must match.
		/// </summary>
		public static bool operator ==(BetterListViewToolTipOptions left, BetterListViewToolTipOptions right)
		{
			if (object.ReferenceEquals(left, right))
				return true;

			if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
				return false;

			return left.AutomaticDelay == right.AutomaticDelay && left.AutoPopDelay == right.AutoPopDelay &&
				left.InitialDelay == right.InitialDelay && left.ReshowDelay == right.ReshowDelay &&
				left.ShowAlways == right.ShowAlways && left.UseAnimation == right.UseAnimation && left.UseFading == right.UseFading;
		}

		public static bool operator !=(BetterListViewToolTipOptions left, BetterListViewToolTipOptions right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as BetterListViewToolTipOptions);
		}

		public override int GetHashCode()
		{
			// Shifting two of the delays apart spreads common values over different bits. The
			// Default values give 500 ^ 80000 ^ 128000 ^ 100 = 52496. Equal options always hash
			// alike, since only compared fields are used.
			return this.AutomaticDelay ^ (this.AutoPopDelay << 4) ^ (this.InitialDelay << 8) ^ this.ReshowDelay;
		}
	}
}
