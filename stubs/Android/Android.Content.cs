// Stand-in for Android.Content: Context with its system services and receivers, intents and the managed
// configuration (RestrictionsManager) of a device that no device management has configured.
using System.Collections.Generic;
using Android.OS;
using Android.Views.Accessibility;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string AccessibilityService = "accessibility";
        public const string RestrictionsService = "restrictions";

        /// <summary>
        /// The receivers registered in the app's process, with the filters they listen on.
        /// </summary>
        internal static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case AccessibilityService:
                    return new AccessibilityManager();
                case RestrictionsService:
                    return new RestrictionsManager();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the sticky broadcast that matches the filter; this device keeps none.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
            {
                Receivers.Add((receiver, filter));
            }
            return null;
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionApplicationRestrictionsChanged = "android.intent.action.APPLICATION_RESTRICTIONS_CHANGED";
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class RestrictionsManager : Java.Lang.Object
    {
        /// <summary>
        /// No device management has set restrictions on this device, so the bundle is empty (never null).
        /// </summary>
        public Bundle ApplicationRestrictions => new Bundle();
    }
}
