// Stand-in for Android.Content (+ .PM, .Res): Context with its files, shared preferences, system services,
// activities and broadcasts; intents and their filters; broadcast receivers; the package manager (which resolves
// intents to the app's own components or to the phone's other apps) and the resources of a phone screen.
// What the phone does with an intent is StandIn.Device's business.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views.Accessibility;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string AccessibilityService = "accessibility";
        public const string RestrictionsService = "restrictions";
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => StandIn.Device.PackageName;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual Resources Resources => Resources.System;

        public virtual AssetManager Assets => AssetManager.Instance;

        /// <summary>
        /// The app ships no drawables here: the drawable keeps its resource id and is not drawn.
        /// </summary>
        public Drawable GetDrawable(int id) => new Drawable { ResourceId = id };

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => StandIn.SharedPreferences.Open(name);

        /// <summary>
        /// A file of the app's private files folder (Context.FilesDir).
        /// </summary>
        public Stream OpenFileInput(string name)
        {
            var path = Path.Combine(FilesDir, name);
            if (!File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException($"{path}: open failed: ENOENT (No such file or directory)");
            }
            return File.OpenRead(path);
        }

        public Stream OpenFileOutput(string name, FileCreationMode mode) =>
            new FileStream(Path.Combine(FilesDir, name), mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create);

        static string FilesDir => Directory.CreateDirectory(Path.Combine(StandIn.Device.DataFolder, "files")).FullName;

        public virtual void StartActivity(Intent intent) => StandIn.Device.StartActivity(intent);

        public void SendBroadcast(Intent intent) => StandIn.Device.SendBroadcast(intent);

        /// <summary>
        /// Returns the sticky broadcast that matches the filter; this device keeps none.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            StandIn.Device.RegisterReceiver(receiver, filter);
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver) => StandIn.Device.UnregisterReceiver(receiver);

        /// <summary>
        /// Each call builds a new manager in this stub, unlike Android, which hands back the same
        /// cached instance for a context. An unknown name gives null in both.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case AccessibilityService:
                    return new AccessibilityManager();
                case RestrictionsService:
                    return new RestrictionsManager();
                case AlarmService:
                    return new AlarmManager();
                case NotificationService:
                    return new NotificationManager();
                default:
                    return null;
            }
        }

        public Permission CheckSelfPermission(string permission) =>
            StandIn.Device.IsGranted(permission) ? Permission.Granted : Permission.Denied;
    }

    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768,
    }

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionApplicationRestrictionsChanged = "android.intent.action.APPLICATION_RESTRICTIONS_CHANGED";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        Bundle _extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// An explicit intent for one of the app's own components.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Component = o.Component;
            Flags = o.Flags;
            Categories = new List<string>(o.Categories);
            _extras = o._extras == null ? null : new Bundle(o._extras);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>
        /// An intent without categories gives an empty list in this stub, where Android gives null.
        /// </summary>
        public ICollection<string> Categories { get; private set; } = new List<string>();

        /// <summary>
        /// A copy of the extras, or null when the intent has none.
        /// </summary>
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            // Categories are a list in this stub, so adding one twice keeps two entries and
            // FilterEquals then counts both. Android's intent keeps its categories as a set, so a
            // repeated category there has no effect.
            Categories.Add(category);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (_extras ??= new Bundle()).PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            (_extras ??= new Bundle()).PutBoolean(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            (_extras ??= new Bundle()).PutInt(name, value);
            return this;
        }

        public bool HasExtra(string name) => _extras?.ContainsKey(name) == true;

        public string GetStringExtra(string name) => _extras?.GetString(name);

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras?.GetBoolean(name, defaultValue) ?? defaultValue;

        public int GetIntExtra(string name, int defaultValue) => _extras?.GetInt(name, defaultValue) ?? defaultValue;

        /// <summary>
        /// The activity that would handle the intent, or null when no app on the phone handles it.
        /// </summary>
        public ComponentName ResolveActivity(PackageManager pm) => StandIn.Device.ResolveActivity(this);

        /// <summary>
        /// Intents are the same for matching (alarms, pending intents) when action, data, component and
        /// categories are; extras do not count.
        /// </summary>
        public bool FilterEquals(Intent other) =>
            other != null && Action == other.Action && DataString == other.DataString
            && Component?.ClassName == other.Component?.ClassName && Categories.OrderBy(c => c).SequenceEqual(other.Categories.OrderBy(c => c));

        public override string ToString() =>
            $"Intent {{ act={Action} dat={DataString} cmp={Component?.ClassName} extras={_extras?.ToString() ?? "none"} }}";
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type)
        {
            // A null context falls back to the device's package name in this stub, where Android
            // throws a NullPointerException.
            PackageName = context?.PackageName ?? StandIn.Device.PackageName;
            Type = type;
            ClassName = type.FullName;
        }

        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        /// <summary>
        /// The app's own class behind the component; null for another app's.
        /// </summary>
        internal Type Type { get; }

        public override string ToString() => $"{PackageName}/{ClassName}";
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public bool DirectBootAware { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
    }

    public interface ISharedPreferences
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    public interface IDialogInterface
    {
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class RestrictionsManager : Java.Lang.Object
    {
        /// <summary>
        /// No device management has set restrictions on this device, so the bundle is empty (never null).
        /// </summary>
        public Bundle ApplicationRestrictions => new Bundle();
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static PackageManager Instance { get; } = new PackageManager();
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// The resources of the phone itself; the app's own are the same here (no app resources are shipped).
        /// </summary>
        public static Resources System { get; } = new Resources();

        /// <summary>
        /// Each read gives a new metrics object in this stub, while Android hands back the same
        /// object that the Resources keeps.
        /// </summary>
        public Android.Util.DisplayMetrics DisplayMetrics => new Android.Util.DisplayMetrics();
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static AssetManager Instance { get; } = new AssetManager();
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors)
        {
            States = states;
            Colors = colors;
        }

        public int[][] States { get; }

        public int[] Colors { get; }

        /// <summary>
        /// This stub always takes the first colour, or 0 when there are none. Android instead takes
        /// the colour of the first empty, match-anything state when the list has one.
        /// </summary>
        public int DefaultColor => Colors.Length > 0 ? Colors[0] : 0;

        public static ColorStateList ValueOf(int color) => new ColorStateList(new[] { new int[0] }, new[] { color });
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";
    }
}

namespace Android
{
    /// <summary>
    /// The phone's own resources.
    /// </summary>
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogInfo = 17301659;
        }
    }
}
