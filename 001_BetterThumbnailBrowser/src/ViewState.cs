/// <summary>
/// View state of an element or view.
/// </summary>
internal enum ViewState
{
    Removed,
    Included,
    Measured,
    Shown,
    // The layout passes call the states above d (to be laid out), e and f (laid out), the rest of
    // the control calls a shown element Normal or Arranged.
    d = Included,
    e = Measured,
    f = Shown,
    Normal = Shown,
    Arranged = Shown,
    Inactive,
    InactivePending,
    InactiveReady,
    Active,
    ActivePending,
    ActiveReady,
    ActiveRunning,
    g
}
