namespace BraroNix.Logging
{
    /// <summary>
    /// The app's sink for log entries; it gets the formatted entry and the raw text.
    /// </summary>
    public interface ILogger
    {
        void LogEntry(string formattedLogEntry, string originalLogEntry, LogLevel logLevel);
    }

    /// <summary>
    /// Ordered by severity: an entry below the configured level is dropped.
    /// </summary>
    public enum LogLevel
    {
        Info,
        Warning,
        Error
    }
}
