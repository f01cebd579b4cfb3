using System.Windows.Forms;

namespace ComponentOwl.Samples
{
    /// <summary>
    /// Marks an assembly as a component's sample set; a subclass carries a <see cref="SamplesFormAttribute"/>.
    /// </summary>
    public class SamplesForm : Form
    {
    }
}
