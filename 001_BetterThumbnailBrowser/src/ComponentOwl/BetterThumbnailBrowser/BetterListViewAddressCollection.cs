namespace ComponentOwl.BetterThumbnailBrowser
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// A list of addresses, e.g. those of the selected items.
    /// </summary>
    public class BetterListViewAddressCollection : List<BetterListViewAddress>
    {
        public BetterListViewAddressCollection()
        {
        }

        public BetterListViewAddressCollection(IEnumerable<BetterListViewAddress> addresses)
            : base(addresses)
        {
        }

        /// <summary>
        /// The detailed form puts each address on a line of its own.
        /// </summary>
        public string ToString(bool detailed)
        {
            StringBuilder text = new StringBuilder();
            foreach (BetterListViewAddress address in this)
            {
                if (detailed)
                {
                    text.AppendLine(address.ToString(true));
                }
                else
                {
                    if (text.Length != 0)
                    {
                        text.Append(", ");
                    }
                    text.Append(address);
                }
            }
            return text.ToString();
        }
    }
}
