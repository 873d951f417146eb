// Stand-in for the Java.Lang, Java.IO and Java.Util parts of Mono.Android: the base of every bound Java object
// (with the handle the JNI stand-in knows it by), Java's exceptions, the VM's system properties and the phone's
// locale.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        IntPtr _handle;

        /// <summary>
        /// The object's JNI reference: Android.Runtime.JNIEnv finds the object again by it.
        /// </summary>
        public IntPtr Handle => _handle != IntPtr.Zero ? _handle : (_handle = Android.Runtime.JNIEnv.Register(this));

        public Class Class => Class.Of(GetType());

        // No native peer stands behind these objects, so there is nothing to release.
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public sealed class Class : Object
    {
        static readonly Dictionary<Type, Class> Classes = new Dictionary<Type, Class>();

        Class(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }

        internal static Class Of(Type type)
        {
            lock (Classes)
            {
                return Classes.TryGetValue(type, out var c) ? c : Classes[type] = new Class(type);
            }
        }
    }

    /// <summary>
    /// A boxed value (String, Boolean, Integer) as Java hands it out; ToString is Java's.
    /// </summary>
    public sealed class Boxed : Object
    {
        readonly object _value;

        internal Boxed(object value)
        {
            _value = value;
        }

        public override string ToString() => _value is bool b ? (b ? "true" : "false") : _value.ToString();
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

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        readonly string _name;

        Locale(string name)
        {
            _name = name;
        }

        /// <summary>
        /// The phone's language setting.
        /// </summary>
        public static Locale Default => new Locale(StandIn.Device.Language);

        public override string ToString() => _name;
    }

    public interface IEnumeration
    {
        bool HasMoreElements { get; }
        Java.Lang.Object NextElement();
    }
}
