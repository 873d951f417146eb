// Stand-in for Android.OS: the device's build facts (an Android 13 phone) and Bundle, the string-keyed value map.
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public static class Build
    {
        public static string Model => "Stand-in phone";

        public static class VERSION
        {
            public static string Release => "13";

            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values;

        public Bundle()
        {
            _values = new Dictionary<string, object>();
        }

        public Bundle(Bundle b)
        {
            _values = new Dictionary<string, object>(b._values);
        }

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        /// <summary>
        /// The value as a Java object (its ToString is Java's), or null.
        /// </summary>
        public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var value) && value != null ? new Java.Lang.Boxed(value) : null;

        /// <summary>
        /// This stub returns a snapshot list. Android returns the bundle's live key set, which
        /// shows later puts and lets removals from it change the bundle.
        /// </summary>
        public ICollection<string> KeySet() => _values.Keys.ToList();

        public bool IsEmpty => _values.Count == 0;

        public void PutString(string key, string value) => _values[key] = value;

        public void PutBoolean(string key, bool value) => _values[key] = value;

        public void PutInt(string key, int value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value as string : null;

        public bool GetBoolean(string key) => GetBoolean(key, false);

        public bool GetBoolean(string key, bool defaultValue) => _values.TryGetValue(key, out var value) && value is bool b ? b : defaultValue;

        public int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out var value) && value is int i ? i : defaultValue;

        public override string ToString() => "Bundle[{" + string.Join(", ", _values.Select(v => $"{v.Key}={v.Value}")) + "}]";
    }
}
