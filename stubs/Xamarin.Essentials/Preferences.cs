// Stand-in for Xamarin.Essentials.Preferences: the app's key/value preferences, kept as a file per shared name in
// the device's data folder (shared_prefs/<name>.json), as Android keeps shared preferences. Values are stored as
// invariant text; a DateTime as its ToBinary value, as Essentials does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object Gate = new object();

        static string DefaultName => AppInfo.PackageName + ".xamarinessentials";

        public static bool ContainsKey(string key) => Read(DefaultName).ContainsKey(key);

        public static void Remove(string key) => Change(DefaultName, values => values.Remove(key));

        public static void Clear() => Change(DefaultName, values => values.Clear());

        public static string Get(string key, string defaultValue) =>
            Read(DefaultName).TryGetValue(key, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) =>
            Read(DefaultName).TryGetValue(key, out var value) ? bool.Parse(value) : defaultValue;

        public static int Get(string key, int defaultValue) =>
            Read(DefaultName).TryGetValue(key, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static DateTime Get(string key, DateTime defaultValue) =>
            Read(DefaultName).TryGetValue(key, out var value) ? DateTime.FromBinary(long.Parse(value, CultureInfo.InvariantCulture)) : defaultValue;

        /// <summary>
        /// A null value removes the key, as Essentials does.
        /// </summary>
        public static void Set(string key, string value) => Set(DefaultName, key, value);

        public static void Set(string key, bool value) => Set(DefaultName, key, value.ToString());

        public static void Set(string key, int value) => Set(DefaultName, key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => Set(DefaultName, key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        internal static void Set(string sharedName, string key, string value) =>
            Change(sharedName, values =>
            {
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
            });

        internal static Dictionary<string, string> Read(string sharedName)
        {
            lock (Gate)
            {
                var file = FileOf(sharedName);
                return File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                    : new Dictionary<string, string>();
            }
        }

        static void Change(string sharedName, Action<Dictionary<string, string>> change)
        {
            lock (Gate)
            {
                var values = Read(sharedName);
                change(values);
                File.WriteAllText(FileOf(sharedName), JsonSerializer.Serialize(values));
            }
        }

        static string FileOf(string sharedName) =>
            Path.Combine(Directory.CreateDirectory(Path.Combine(StandIn.Device.DataFolder, "shared_prefs")).FullName, sharedName + ".json");
    }
}
