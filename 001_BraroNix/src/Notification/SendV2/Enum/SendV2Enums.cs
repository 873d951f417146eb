namespace BraroNix.Notification.SendV2.Enum
{
    /// <summary>
    /// Operating system a RecipientFilter selects.
    /// </summary>
    public enum OperatingSystem
    {
    }

    /// <summary>
    /// Kind of values a RecipientFilter selects on.
    /// </summary>
    public enum RecipientFilterType
    {
    }
}
