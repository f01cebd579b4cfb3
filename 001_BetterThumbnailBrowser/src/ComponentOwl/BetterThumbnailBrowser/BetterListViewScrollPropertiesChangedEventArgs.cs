namespace ComponentOwl.BetterThumbnailBrowser
{
    using System;

    /// <summary>
    /// Provides data for the <see cref="BetterListViewBase.HScrollPropertiesChanged"/> and <see cref="BetterListViewBase.VScrollPropertiesChanged"/> events.
    /// </summary>
    public class BetterListViewScrollPropertiesChangedEventArgs : EventArgs
    {
        private BetterListViewScrollProperties scrollProperties;


        /// <summary>
        /// Gets or sets the scroll parameters.
        /// </summary>
        /// <value>The scroll parameters.</value>
        public BetterListViewScrollProperties ScrollProperties
        {
            get { return this.scrollProperties; }
            // The scroll properties can never be null, even when set through the constructor.
            set { Guard.RequireNotNull(value, "value"); this.scrollProperties = value; }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="scrollProperties">The scroll parameters.</param>
        public BetterListViewScrollPropertiesChangedEventArgs(BetterListViewScrollProperties scrollProperties)
        {
            this.ScrollProperties = scrollProperties;
        }
    }
}
