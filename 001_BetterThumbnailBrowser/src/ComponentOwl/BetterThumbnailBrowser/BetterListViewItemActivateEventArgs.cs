/*
 * Carries an activated item and what activated it to ItemActivate handlers, which subscribe
 * through the delegate declared below.
 */
using System;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Data for the ItemActivate event.
    /// </summary>
    public class BetterListViewItemActivateEventArgs : EventArgs
    {
        /// <summary>
        /// Neither argument is checked; both are stored as given and stay fixed, since the property
        /// setters are private.
        /// </summary>
        public BetterListViewItemActivateEventArgs(BetterListViewItem item, BetterListViewItemActivationSource activationSource)
        {
            this.Item = item;
            this.ActivationSource = activationSource;
        }

        // The activated item.
        public BetterListViewItem Item { get; private set; }

        // What activated the item.
        public BetterListViewItemActivationSource ActivationSource { get; private set; }
    }

    /// <summary>
    /// Handlers read the item and activation source from e.
    /// </summary>
    public delegate void BetterListViewItemActivateEventHandler(object sender, BetterListViewItemActivateEventArgs e);
}
