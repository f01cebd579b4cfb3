using System.Windows.Forms;
using ComponentOwl.Samples;

namespace ComponentOwl.BetterSplitButton.Samples
{
    /// <summary>
    /// A split button whose split part opens a menu.
    /// </summary>
    [SampleControl("Basic", "", "Click the arrow to open the menu.", SampleOptions.Default)]
    public class BasicSampleControl : SampleControl
    {
        private readonly BetterSplitButton splitButton;

        public BasicSampleControl()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Open");
            menu.Items.Add("Save");
            menu.Items.Add("Close");

            this.splitButton = new BetterSplitButton();
            this.splitButton.Text = "Split Button";
            this.splitButton.AutoSize = true;
            this.splitButton.Location = new System.Drawing.Point(16, 16);
            this.splitButton.ContextMenuStrip = menu;

            this.Controls.Add(this.splitButton);
        }

        public override object Component
        {
            get { return this.splitButton; }
        }
    }
}
