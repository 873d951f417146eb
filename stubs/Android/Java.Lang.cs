// Stand-in for the Java.Lang part of Mono.Android: the base of every bound Java object, Java's exceptions and
// the VM's system properties.
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        // No native peer stands behind these objects, so there is nothing to release.
        public void Dispose()
        {
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public static class JavaSystem
    {
        static readonly Dictionary<string, string> Properties = new Dictionary<string, string>
        {
            ["http.agent"] = $"Dalvik/2.1.0 (Linux; U; Android {Android.OS.Build.VERSION.Release}; {Android.OS.Build.Model})",
            ["os.name"] = "Linux",
            ["line.separator"] = "\n",
        };

        /// <summary>
        /// Null for a property the VM does not set, as in Java.
        /// </summary>
        public static string GetProperty(string key) => Properties.TryGetValue(key, out var value) ? value : null;
    }
}
