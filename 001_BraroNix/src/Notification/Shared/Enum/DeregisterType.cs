namespace BraroNix.Notification.Shared.Enum
{
    /// <summary>
    /// What a deregistration removes; the name is sent as the request's Type.
    /// </summary>
    public enum DeregisterType
    {
        DeviceToken,
        Username
    }
}
