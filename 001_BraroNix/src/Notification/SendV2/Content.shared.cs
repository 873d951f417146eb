/*
 * Describes the content of a sent notification: a plain or localized title and body, shared
 * options such as sound and tag, and separate Android and iOS blocks.
 */
namespace BraroNix.Notification.SendV2
{
    public class Content
    {
        public string Title { get; set; }
        public LocalizedString TitleLocalized { get; set; }
        public string Body { get; set; }
        public LocalizedString BodyLocalized { get; set; }
        public string Sound { get; set; }
        public string Tag { get; set; }
        public string ClickAction { get; set; }
        public ContentAndroid SpecificAndroid { get; set; }
        public ContentiOS SpecificiOS { get; set; }
    }
}
