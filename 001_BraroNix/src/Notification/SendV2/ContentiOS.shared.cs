namespace BraroNix.Notification.SendV2
{
    /// <summary>
    /// iOS-specific options nested under Content.SpecificiOS.
    /// </summary>
    public class ContentiOS
    {
        public string Sound { get; set; }
        public string ClickAction { get; set; }
        public string SubTitle { get; set; }
        public LocalizedString SubTitleLocalized { get; set; }
        /// <summary>
        /// Nullable, so leaving it unset stays distinct from a badge of zero.
        /// </summary>
        public int? Badge { get; set; }
        public string ThreadIdentifier { get; set; }
        public bool MutableContent { get; set; }
    }
}
