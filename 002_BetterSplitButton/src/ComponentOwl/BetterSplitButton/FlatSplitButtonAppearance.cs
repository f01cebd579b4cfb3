using System.ComponentModel;
using System.Drawing;

namespace ComponentOwl.BetterSplitButton
{
    /// <summary>
    /// Border and state colors of a <see cref="BetterSplitButton"/> whose FlatStyle is Flat or Popup.
    /// <see cref="Color.Empty"/> means the color is derived from the button's BackColor or ForeColor.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FlatSplitButtonAppearance
    {
        private readonly BetterSplitButton owner;
        private int borderSize = 1;
        private Color borderColor = Color.Empty;
        private Color mouseOverBackColor = Color.Empty;
        private Color mouseDownBackColor = Color.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="FlatSplitButtonAppearance"/> class.
        /// </summary>
        /// <param name="owner">The button this appearance belongs to.</param>
        public FlatSplitButtonAppearance(BetterSplitButton owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Gets or sets the width of the border in pixels.
        /// </summary>
        [DefaultValue(1)]
        [NotifyParentProperty(true)]
        public int BorderSize
        {
            get { return this.borderSize; }
            set
            {
                this.borderSize = value;
                if (this.owner != null)
                {
                    // the flat border's width is part of an auto-sized button's size
                    this.owner.RecalculateSize();
                }

                this.Repaint();
            }
        }

        /// <summary>
        /// Gets or sets the color of the border.
        /// </summary>
        [DefaultValue(typeof(Color), "")]
        [NotifyParentProperty(true)]
        public Color BorderColor
        {
            get { return this.borderColor; }
            set
            {
                this.borderColor = value;
                this.Repaint();
            }
        }

        /// <summary>
        /// Gets or sets the back color while the mouse is over the button.
        /// </summary>
        [DefaultValue(typeof(Color), "")]
        [NotifyParentProperty(true)]
        public Color MouseOverBackColor
        {
            get { return this.mouseOverBackColor; }
            set
            {
                this.mouseOverBackColor = value;
                this.Repaint();
            }
        }

        /// <summary>
        /// Gets or sets the back color while the button is pressed.
        /// </summary>
        [DefaultValue(typeof(Color), "")]
        [NotifyParentProperty(true)]
        public Color MouseDownBackColor
        {
            get { return this.mouseDownBackColor; }
            set
            {
                this.mouseDownBackColor = value;
                this.Repaint();
            }
        }

        // the designer compares the appearance with a fresh default, so equality is by value
        public override bool Equals(object obj)
        {
            FlatSplitButtonAppearance other = obj as FlatSplitButtonAppearance;

            return other != null
                && other.borderSize == this.borderSize
                && other.borderColor == this.borderColor
                && other.mouseOverBackColor == this.mouseOverBackColor
                && other.mouseDownBackColor == this.mouseDownBackColor;
        }

        public override int GetHashCode()
        {
            return this.borderSize ^ this.borderColor.GetHashCode() ^ this.mouseOverBackColor.GetHashCode() ^ this.mouseDownBackColor.GetHashCode();
        }

        private void Repaint()
        {
            if (this.owner != null)
            {
                this.owner.Invalidate();
            }
        }
    }
}
