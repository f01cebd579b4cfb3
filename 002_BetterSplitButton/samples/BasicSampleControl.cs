/*
 * Builds a sample page holding a split button with a three-item menu, plus a check box that the
 * page hands out as its options control. Toggling the check box copies its state into the button's
 * AlwaysDropDown, and the Component property exposes the button itself.
 */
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
        private readonly CheckBox checkBoxAlwaysDropDown;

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

            // The box is never added to Controls; it reaches the screen only through
            // OptionsControl.
            this.checkBoxAlwaysDropDown = new CheckBox();
            this.checkBoxAlwaysDropDown.Text = "Always drop down";
            this.checkBoxAlwaysDropDown.AutoSize = true;
            // Only changes are copied, so the button keeps its own AlwaysDropDown value until the
            // box is first toggled.
            this.checkBoxAlwaysDropDown.CheckedChanged += (sender, eventArgs) => this.splitButton.AlwaysDropDown = this.checkBoxAlwaysDropDown.Checked;
        }

        public override Control OptionsControl
        {
            get { return this.checkBoxAlwaysDropDown; }
        }

        public override object Component
        {
            get { return this.splitButton; }
        }
    }
}
