using ComponentOwl.Samples;

namespace ComponentOwl.BetterSplitButton.Samples
{
    /// <summary>
    /// Marks this assembly as the samples of the split button.
    /// </summary>
    [SamplesForm("Better Split Button")]
    public class BetterSplitButtonSamplesForm : SamplesForm
    {
    }
}
