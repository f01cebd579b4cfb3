using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Start-up work shared by every list view: the licence check and the activation state the
    /// licence providers read.
    /// </summary>
    internal static class ControlInitializer
    {
        // Set only by BetterListView.Unlock after the key has matched.
        private static bool isActivated;

        /// <summary>
        /// Draws the debug overlay when set; off in normal use.
        /// </summary>
        public static bool DebugMode
        {
            get
            {
                return false;
            }
        }

        public static bool IsActivated
        {
            get
            {
                return ControlInitializer.isActivated;
            }
        }

        /// <summary>
        /// Asks the licence provider of the control's type for a licence. IsValid is used rather
        /// than Validate so that an unlicensed control still constructs (trial mode).
        /// </summary>
        public static void Initialize(BetterListView control)
        {
            License license;
            if (LicenseManager.IsValid(control.GetType(), control, out license) && license != null)
            {
                license.Dispose();
            }
        }

        public static void SetActivated()
        {
            ControlInitializer.isActivated = true;
        }

        public static void ShowOfflineActivation(IWin32Window owner)
        {
            throw new NotImplementedException();
        }
    }
}
