/// <summary>
/// Cursors the control shows.
/// </summary>
internal enum CursorCatalog
{
    Default,
    SizeAll,
    VSplit,
    Hand
}
