namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Size of a laid-out block of elements and the number of columns it has (a struct, so an
	/// unset field reads as empty).
	/// </summary>
	internal struct GroupLayout
	{
		private static readonly GroupLayout empty = new GroupLayout(0, 0, 0);

		private readonly int columns;
		private readonly int width;
		private readonly int height;
		private readonly int maximumTextLines;

		public GroupLayout(int columns, int width, int height)
			: this(columns, width, height, 1)
		{
		}

		public GroupLayout(int columns, int width, int height, int maximumTextLines)
		{
			this.columns = columns;
			this.width = width;
			this.height = height;
			this.maximumTextLines = maximumTextLines;
		}

		public static GroupLayout Empty
		{
			get { return empty; }
		}

		public int Columns
		{
			get { return this.columns; }
		}

		public int Width
		{
			get { return this.width; }
		}

		public int Height
		{
			get { return this.height; }
		}

		// Largest number of text lines among the laid-out elements (column headers).
		public int MaximumTextLines
		{
			get { return this.maximumTextLines; }
		}
	}
}
