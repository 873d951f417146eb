/*
 * Reads Android application restrictions through RestrictionsManager for the shared AppConfig
 * members. The first GetRestrictions call registers a receiver for restriction-change broadcasts,
 * which raises Changed; the shared _initialized flag is what stops later calls from registering
 * again. Value lookups pass through Require, so reading values when no restrictions bundle exists
 * throws NotSupportedException. GetIsAvailable only reports whether a bundle exists.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;

namespace BraroNix.AppConfig
{
    public static partial class AppConfig
    {

        class RestrictionsReceiver : BroadcastReceiver
        {

            public override void OnReceive(Context context, Intent intent)
            {
                OnChanged();
            }
        }

        static Bundle GetRestrictions()
        {

            if (!_initialized)
            {
                _initialized = true;

                var filter = new IntentFilter(Intent.ActionApplicationRestrictionsChanged);
                var br = new RestrictionsReceiver();
                Application.Context.RegisterReceiver(br, filter);
            }

            var restrictions = (RestrictionsManager)Application.Context.GetSystemService(Context.RestrictionsService);
            var bundle = restrictions.ApplicationRestrictions;
            return bundle;
        }

        static Bundle Require(Bundle bundle)
        {
            if (bundle == null)
            {
                throw new NotSupportedException("BundleNotFound");
            }
            return bundle;
        }

        static bool GetIsAvailable()
        {

            return GetRestrictions() != null;
        }

        static bool TryGetNativeValue(string key, out string value)
        {
            var bundle = Require(GetRestrictions());

            if (bundle.ContainsKey(key))
            {
                // Any stored type is returned as its ToString text.
                value = bundle.Get(key).ToString();
                return true;
            }
            value = null;
            return false;

        }

        static IEnumerable<(string key, string value)> GetAllNative()
        {

            var bundle = Require(GetRestrictions());

            foreach (var key in bundle.KeySet())
            {
                // As an iterator, this fetches the bundle and runs the Require check only when
                // enumeration starts, not when GetAll is called.
                yield return (key, bundle.Get(key).ToString());
            }


        }
    }
}
