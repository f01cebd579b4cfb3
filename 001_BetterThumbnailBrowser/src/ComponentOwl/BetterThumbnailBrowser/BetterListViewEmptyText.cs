using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ComponentOwl.BetterThumbnailBrowser
{
	/// <summary>
	/// Text shown in the control while it has no items.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class BetterListViewEmptyText
	{
		private static readonly BetterListViewEmptyText empty = new BetterListViewEmptyText(string.Empty, null, Color.Empty);

		private readonly string text;
		private readonly Font font;
		private readonly Color color;

		public BetterListViewEmptyText(string text, Font font, Color color)
		{
			this.text = text ?? string.Empty;
			this.font = font;
			this.color = color;
		}

		public static BetterListViewEmptyText Empty
		{
			get { return empty; }
		}

		public string Text
		{
			get { return this.text; }
		}

		// Without an own font the control font is used.
		public Font Font
		{
			get { return this.font ?? Control.DefaultFont; }
		}

		public Color Color
		{
			get { return this.color.IsEmpty ? SystemColors.GrayText : this.color; }
		}

		public bool IsEmpty
		{
			get { return this.text.Length == 0; }
		}
	}
}
