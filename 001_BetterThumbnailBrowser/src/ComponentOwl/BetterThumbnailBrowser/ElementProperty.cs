namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Which property of an element changed.
    /// </summary>
    internal enum ElementProperty
    {
        Text,
        Value,
        Sort,
        Image,
        ImageSize,
        ItemCheck,
        ItemLayout,
        Focused,
        HotTracking,
        ControlStyle,
        GroupCollapse,
        GroupMembership,
        Visibility
    }
}
