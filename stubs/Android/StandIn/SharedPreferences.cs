// Stand-in for Android's shared preferences: one XML file per name under the device's data folder
// (shared_prefs/NAME.xml, in Android's own format), read once and kept in memory, written by an editor's
// Commit or Apply.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace StandIn
{
    /// <summary>
    /// Holds one file's preferences as a dictionary read from its XML at construction; an editor
    /// collects changes, and Write applies them under a lock, then rewrites the whole file with the
    /// entries sorted by key.
    /// </summary>
    sealed class SharedPreferences : ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> Open_ = new Dictionary<string, SharedPreferences>();

        readonly string _path;
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        SharedPreferences(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                foreach (var e in XDocument.Load(path).Root.Elements())
                {
                    var name = (string)e.Attribute("name");
                    var value = (string)e.Attribute("value");
                    _values[name] = e.Name.LocalName switch
                    {
                        "string" => e.Value,
                        "boolean" => bool.Parse(value),
                        "int" => int.Parse(value, CultureInfo.InvariantCulture),
                        "long" => long.Parse(value, CultureInfo.InvariantCulture),
                        _ => e.Value,
                    };
                }
            }
        }

        /// <summary>
        /// The same instance for the same file, as Android gives.
        /// </summary>
        internal static SharedPreferences Open(string name)
        {
            var path = Path.Combine(Device.DataFolder, "shared_prefs", name + ".xml");
            lock (Open_)
            {
                return Open_.TryGetValue(path, out var prefs) ? prefs : Open_[path] = new SharedPreferences(path);
            }
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (_values)
                {
                    return new Dictionary<string, object>(_values);
                }
            }
        }

        public bool Contains(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        T Get<T>(string key, T defValue)
        {
            lock (_values)
            {
                if (!_values.TryGetValue(key, out var value))
                {
                    return defValue;
                }
                // A value of another type is Android's ClassCastException.
                return value is T t ? t : throw new InvalidCastException($"{key} is a {value.GetType().Name}");
            }
        }

        public string GetString(string key, string defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Write(bool clear, Dictionary<string, object> changes)
        {
            lock (_values)
            {
                if (clear)
                {
                    _values.Clear();
                }
                foreach (var change in changes)
                {
                    if (change.Value == null)
                    {
                        _values.Remove(change.Key);
                    }
                    else
                    {
                        _values[change.Key] = change.Value;
                    }
                }
                var map = new XElement("map", _values.OrderBy(v => v.Key, StringComparer.Ordinal).Select(v => v.Value switch
                {
                    string s => new XElement("string", new XAttribute("name", v.Key), s),
                    bool b => new XElement("boolean", new XAttribute("name", v.Key), new XAttribute("value", b ? "true" : "false")),
                    int i => new XElement("int", new XAttribute("name", v.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture))),
                    long l => new XElement("long", new XAttribute("name", v.Key), new XAttribute("value", l.ToString(CultureInfo.InvariantCulture))),
                    _ => throw new ArgumentException(v.Key),
                }));
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(_path);
            }
        }

        /// <summary>
        /// Changes wait in the editor until Commit or Apply; Clear goes first, whatever order it was called in.
        /// </summary>
        sealed class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences _owner;
            Dictionary<string, object> _changes = new Dictionary<string, object>();
            bool _clear;

            internal Editor(SharedPreferences owner)
            {
                _owner = owner;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            public bool Commit()
            {
                var (clear, changes) = (_clear, _changes);
                (_clear, _changes) = (false, new Dictionary<string, object>());
                _owner.Write(clear, changes);
                // This always returns true here, and a failed save throws instead; Android's
                // commit returns false when the write to disk fails.
                return true;
            }

            /// <summary>
            /// This writes the file before returning, unlike Android, whose apply updates memory at
            /// once and saves to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
