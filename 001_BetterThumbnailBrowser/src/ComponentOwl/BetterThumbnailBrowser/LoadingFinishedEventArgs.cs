/*
 * Reports how loading ended: the reason, the last item loaded and any exception. Only Reason is
 * checked: its setter, also used by the constructor, rejects LoadingFinishReason.Undefined, while
 * LastLoadedItem and Exception may be null, for example when nothing failed.
 */
using System;
namespace ComponentOwl.BetterThumbnailBrowser
{
    #region Class LoadingFinishedEventArgs : EventArgs
    public class LoadingFinishedEventArgs : EventArgs
    {
        private BetterThumbnailBrowserItem lastLoadedItem;
        private LoadingFinishReason reason;
        private Exception exception;
        public BetterThumbnailBrowserItem LastLoadedItem
        {
            get
            {
                return this.lastLoadedItem;
            }
            set
            {
                this.lastLoadedItem = value;
            }
        }
        public LoadingFinishReason Reason
        {
            get
            {
                return this.reason;
            }
            set
            {
                Guard.RequireNotEqualValues(value, LoadingFinishReason.Undefined, EmbeddedStrings.LookupString(31908), EmbeddedStrings.LookupString(20990));
                this.reason = value;
            }
        }
        public Exception Exception
        {
            get
            {
                return this.exception;
            }
            set
            {
                this.exception = value;
            }
        }
        /// <summary>
        /// Assigning through the properties makes an Undefined reason throw before the object is
        /// returned.
        /// </summary>
        public LoadingFinishedEventArgs(BetterThumbnailBrowserItem lastLoadedItem, LoadingFinishReason reason, Exception exception)
        {
            this.LastLoadedItem = lastLoadedItem;
            this.Reason = reason;
            this.Exception = exception;
        }
    }
    #endregion
}
