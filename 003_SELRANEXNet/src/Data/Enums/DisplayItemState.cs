namespace SELRANEX.Net.Data.Enums
{
    /// <summary>
    /// Emoji display state used in the <see cref="Components.EmojiSelectorItem"/>.
    /// </summary>
    public enum DisplayItemState
    {
        /// <summary>
        /// The display selectorItem selectorItem is filled with an emoji.
        /// </summary>
        Filled = 0,

        /// <summary>
        /// The display selectorItem is current. The user can select one of the 3 states.
        /// </summary>
        Current = 1,

        /// <summary>
        /// If no emoji is available, but the selectorItems which are filled with emoji are not connecting,
        /// this will be an empty selectorItem in the middle.
        /// </summary>
        Empty = 2,
    }
}
