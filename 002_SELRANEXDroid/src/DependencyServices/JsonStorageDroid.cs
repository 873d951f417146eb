/*
 * Saves scheduled notification dates as JSON, a permission flag and a first-launch flag in a
 * private shared-preferences file named "Notifications". It reads them back with fixed defaults
 * when a key is unset. One editor, created in the constructor, is reused, and each store commits
 * right away.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using SELRANEX.Net.DependencyServices;
using Newtonsoft.Json;
using Plugin.CurrentActivity;

namespace SELRANEX.Droid.DependencyServices
{
    public class JsonStorageDroid : IJsonStorage
    {
        private const string KEY_NOTIFICATIONS = "NOTIFICATIONS_SCHEDULED";
        private const string KEY_PERMISSION = "BETAALDATA_PERMISSION";
        private const string KEY_FIRST_APP_LAUNCH_EVER = "FIRST_APP_LAUNCH_EVER";
        private ISharedPreferences _preferences;
        private ISharedPreferencesEditor _preferenceEditor;

        public JsonStorageDroid()
        {
            // Both constructors open the same preferences file. This one uses the current
            // activity's application context.
            _preferences = CrossCurrentActivity.Current.AppContext.GetSharedPreferences("Notifications", FileCreationMode.Private);
            _preferenceEditor = _preferences.Edit();
        }

        public JsonStorageDroid(Context context)
        {
            _preferences = context.GetSharedPreferences("Notifications", FileCreationMode.Private);
            _preferenceEditor = _preferences.Edit();
        }

        public void StoreNotificationDates(List<DateTime> notificationDates)
        {
            // The whole list is saved as one JSON string under one key, so each call replaces the
            // previously stored list.
            string notificationDatesString = JsonConvert.SerializeObject(notificationDates);

            _preferenceEditor.PutString(KEY_NOTIFICATIONS, notificationDatesString);
            // Commit writes synchronously and returns whether it succeeded. The result is ignored
            // here.
            _preferenceEditor.Commit();
        }

        public void StoreBetaaldataPermission(bool betaaldataPermission)
        {
            _preferenceEditor.PutBoolean(KEY_PERMISSION, betaaldataPermission);
            _preferenceEditor.Commit();
        }

        public void StoreIsFirstAppLaunchEver(bool isFirstAppLaunchEver)
        {
            _preferenceEditor.PutBoolean(KEY_FIRST_APP_LAUNCH_EVER, isFirstAppLaunchEver);
            _preferenceEditor.Commit();
        }


        public void DeleteStoredValues()
        {
            // Clear removes every key in this file, including both flags. Afterwards the getters
            // return an empty list, false and true.
            _preferenceEditor.Clear();
            _preferenceEditor.Commit();
        }

        public List<DateTime> GetNotificationsFromStoredJson()
        {
            string notifications = _preferences.GetString(KEY_NOTIFICATIONS, null);
            if (notifications != null)
            {
                List<DateTime> notificationDatesList = JsonConvert.DeserializeObject<List<DateTime>>(notifications);
                return notificationDatesList;
            }
            else
            {
                // A missing key yields a new empty list instead of null.
                return new List<DateTime>();
            }
        }

        public bool GetBetaaldataPermission()
        {
            return _preferences.GetBoolean(KEY_PERMISSION, false);
        }

        public bool GetIsFirstAppLaunchEver()
        {
            // The default is true, so every launch reads as the first until false has been stored.
            return _preferences.GetBoolean(KEY_FIRST_APP_LAUNCH_EVER, true);
        }
    }
}
