/// <summary>
/// Action that changes the view state of an element or view.
/// </summary>
internal enum ViewAction
{
    Reset,
    Clear,
    Enter,
    Leave,
    Request,
    Prepare,
    Start,
    Stop,
    Attach,
    Include,
    Exclude,
    Invalidate,
    Measure,
    MeasureElement,
    Remeasure,
    PerformLayout,
    Show,
    Hide,
    Arrange
}
