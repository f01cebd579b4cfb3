using System.Windows.Forms;

namespace ComponentOwl.Samples
{
    /// <summary>
    /// A sample that the Samples Explorer shows in its main area.
    /// </summary>
    public interface ISampleControl
    {
        /// <summary>
        /// Gets the control with the sample's options, shown in the Options window; null for none.
        /// </summary>
        Control OptionsControl { get; }

        /// <summary>
        /// Gets the component the sample demonstrates, shown in the Property Grid window.
        /// </summary>
        object Component { get; }

        /// <summary>
        /// Called when the sample is shown.
        /// </summary>
        void OnDisplayed();

        /// <summary>
        /// Called when the sample is hidden, so that it can stop its work.
        /// </summary>
        void OnHidden();
    }
}
