/*
 * Lists the header looks a group can take; names combine Expanded, Pressed, Hot, Focused and
 * Disabled, and Disabled appears only together with Pressed.
 */
namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// How a group header is drawn.
    /// </summary>
    internal enum GroupTextStyle
    {
        Normal,
        Focused,
        Hot,
        HotFocused,
        Pressed,
        PressedHot,
        PressedDisabled,
        PressedDisabledHot,
        ExpandedHot,
        ExpandedHotFocused,
        ExpandedPressed,
        ExpandedPressedFocused,
        ExpandedPressedHot,
        ExpandedPressedHotFocused,
        ExpandedPressedDisabled,
        ExpandedPressedDisabledHot
    }
}
