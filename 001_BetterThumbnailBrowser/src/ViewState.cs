/// <summary>
/// View state of an element or view.
/// </summary>
internal enum ViewState
{
    Normal,
    Included,
    Measured,
    Arranged,
    Shown,
    Removed,
    Inactive,
    InactivePending,
    InactiveReady,
    Active,
    ActivePending,
    ActiveReady,
    ActiveRunning,
    d,
    e,
    f,
    g
}
