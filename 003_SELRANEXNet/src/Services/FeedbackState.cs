namespace SELRANEX.Net.Services
{
    /// <summary>
    /// Step of the feedback popup: choosing an emoji, then writing the feedback
    /// </summary>
    public enum FeedbackState
    {
        SelectingEmoji,
        WritingFeedback
    }
}
