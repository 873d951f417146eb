/*
 * Routes log lines to the configured BraroNix.Logger and drops them when no logger is set or their
 * level is below BraroNix.LogLevel. Log tags entries with the given source or the app name, and
 * InternalLog tags them with "BraroNix". Both pass the compiler-filled caller file, member and
 * line to LogEntry.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace BraroNix.Logging
{
    public static class Logging
    {
        public static bool IsInitialized => BraroNix.Logger != null;
        public static void Log(LogLevel logLevel, string logEntryLine, string source = "", [CallerFilePath] string file = "", [CallerMemberName] string member = "",[CallerLineNumber] int line = 0)
        {
            source = string.IsNullOrEmpty(source) ? global::BraroNix.SystemInfo.SystemInfo.AppName : source;
            LogEntry(logLevel, logEntryLine, source, file, member, line);
        }
        internal static void InternalLog(LogLevel logLevel, string logEntryLine, [CallerFilePath] string file = "", [CallerMemberName] string member = "",[CallerLineNumber] int line = 0)
        {
            LogEntry(logLevel, logEntryLine, "BraroNix", file, member, line);
        }
        
        internal static void LogEntry(LogLevel logLevel, string logEntryLine, string source, string file, string member,
            int line)
        {
            if (BraroNix.Logger == null || logLevel < BraroNix.LogLevel)
            {
                return;
            }

            // This produces, for example, "[BraroNix][Error] - msg (Foo.cs, Bar, 42)". The
            // location suffix is added only when member and line are known, and the logger also
            // receives the raw message.
            var entry = $"[{source}][{logLevel}] - {logEntryLine}";
            if (!string.IsNullOrEmpty(member) && line != 0)
            {
                entry += $" ({Path.GetFileName(file)}, {member}, {line})";
            }

            BraroNix.Logger.LogEntry(entry, logEntryLine, logLevel);
        }
    }
}
