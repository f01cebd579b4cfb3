namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Drawing;

    /// <summary>
    /// The image of a column header, group or sub-item (an item shows that of its sub-item 0):
    /// an Image of its own, else an index or a key into the control's image list; setting the
    /// index clears the key and the other way round. A change is reported through the element.
    /// </summary>
    internal sealed class ElementImage
    {
        private Image image;
        private int index = -1;
        private string key = string.Empty;

        internal Image Image
        {
            get { return this.image; }
        }

        internal int Index
        {
            get { return this.index; }
        }

        internal string Key
        {
            get { return this.key; }
        }

        /// <summary>
        /// The image as last set (the old value of an Image change): the Image, else the image
        /// index, else the image key, else null.
        /// </summary>
        private object Source
        {
            get
            {
                if (this.image != null)
                {
                    return this.image;
                }
                if (this.index != -1)
                {
                    return this.index;
                }
                return (this.key.Length != 0 ? this.key : null);
            }
        }

        internal void SetImage(BetterListViewElementBase element, Image value)
        {
            if (object.ReferenceEquals(this.image, value))
            {
                return;
            }
            object oldValue = this.Source;
            this.image = value;
            element.OnPropertyChanged(ElementProperty.Image, oldValue);
        }

        internal void SetIndex(BetterListViewElementBase element, int value)
        {
            Guard.RequireBoolTrue(value >= -1, "value");
            if (this.index == value && this.key.Length == 0)
            {
                return;
            }
            object oldValue = this.Source;
            this.index = value;
            this.key = string.Empty;
            element.OnPropertyChanged(ElementProperty.Image, oldValue);
        }

        internal void SetKey(BetterListViewElementBase element, string value)
        {
            value = (value ?? string.Empty);
            if (this.key == value && this.index == -1)
            {
                return;
            }
            object oldValue = this.Source;
            this.key = value;
            this.index = -1;
            element.OnPropertyChanged(ElementProperty.Image, oldValue);
        }
    }
}
