/// <summary>
/// View state of an element or view.
/// </summary>
internal enum ViewState
{
    Removed,
    Included,
    Measured,
    Shown,
    Inactive,
    InactivePending,
    InactiveReady,
    Active,
    ActivePending,
    ActiveReady,
    ActiveRunning,
    Finished
}
