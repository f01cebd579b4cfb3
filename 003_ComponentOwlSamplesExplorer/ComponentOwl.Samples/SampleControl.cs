using System.Windows.Forms;

namespace ComponentOwl.Samples
{
    /// <summary>
    /// Base of every sample control; a subclass carries a <see cref="SampleControlAttribute"/>.
    /// </summary>
    public class SampleControl : UserControl, ISampleControl
    {
        public virtual Control OptionsControl
        {
            get { return null; }
        }

        public virtual object Component
        {
            get { return null; }
        }

        public virtual void OnDisplayed()
        {
        }

        public virtual void OnHidden()
        {
        }
    }
}
