using System;
using System.ComponentModel;
using System.Drawing;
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

        /// <summary>
        /// A plain dialog where the user types a key; the key goes to BetterListView.Unlock and
        /// the user is told whether it was accepted.
        /// </summary>
        public static void ShowOfflineActivation(IWin32Window owner)
        {
            using (Form dialog = new Form())
            {
                dialog.Text = "Offline activation";
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.ShowInTaskbar = false;
                dialog.ClientSize = new Size(360, 105);

                Label label = new Label();
                label.Text = "License key:";
                label.AutoSize = true;
                label.Location = new Point(12, 12);
                TextBox keyBox = new TextBox();
                keyBox.Location = new Point(12, 34);
                keyBox.Width = 336;
                Button activateButton = new Button();
                activateButton.Text = "Activate";
                activateButton.DialogResult = DialogResult.OK;
                activateButton.Location = new Point(192, 70);
                Button cancelButton = new Button();
                cancelButton.Text = "Cancel";
                cancelButton.DialogResult = DialogResult.Cancel;
                cancelButton.Location = new Point(273, 70);
                dialog.Controls.AddRange(new Control[] { label, keyBox, activateButton, cancelButton });
                dialog.AcceptButton = activateButton;
                dialog.CancelButton = cancelButton;

                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return;
                }

                bool accepted = BetterListView.Unlock(keyBox.Text);
                MessageBox.Show(owner, accepted ? "The key was accepted." : "The key was not accepted.", dialog.Text, MessageBoxButtons.OK,
                    accepted ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            }
        }
    }
}
