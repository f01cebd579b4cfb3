namespace ComponentOwl.BetterSplitButton
{
    /// <summary>
    /// Paint state of the <see cref="BetterSplitButton"/>; the ordinal is the index into SplitImageList.
    /// </summary>
    public enum SplitButtonState
    {
        Normal,
        ButtonHot,
        ButtonPushed,
        SplitHot,
        SplitPushed,
        Disabled
    }
}
