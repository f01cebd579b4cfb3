/// <summary>
/// Cursors the control shows.
/// </summary>
internal enum CursorCatalog
{
    Default,
    Arrow,
    VSplit,
    Hand
}
