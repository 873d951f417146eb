namespace BraroNix.Notification.SendV2
{
    /// <summary>
    /// Android-specific options nested under Content.SpecificAndroid.
    /// </summary>
    public class ContentAndroid
    {
        public string Sound { get; set; }
        public string ClickAction { get; set; }
        public string ChannelId { get; set; }
        public string Icon { get; set; }
        public string Color { get; set; }
    }
}
