// Stand-in for Android.OS: the device's build facts and Bundle, the string-keyed value map.
using System.Collections.Generic;

namespace Android.OS
{
    public static class Build
    {
        public static string Model => "Stand-in phone";

        public static class VERSION
        {
            public static string Release => "13";
        }
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, Java.Lang.Object> _values = new Dictionary<string, Java.Lang.Object>();

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public ICollection<string> KeySet() => _values.Keys;
    }
}
