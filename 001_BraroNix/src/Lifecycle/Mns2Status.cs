namespace BraroNix.Lifecycle
{
    /// <summary>
    /// Update status from the lifecycle check ("type"); Force is set by the library when the connection could
    /// not be trusted.
    /// </summary>
    public enum Mns2Status
    {
        CanIgnore,
        CanUpdate,
        MustUpdate,
        Blacklisted,
        CanIgnoreOrUpdate,
        Force
    }
}
