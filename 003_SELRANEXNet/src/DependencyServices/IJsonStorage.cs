using System;
using System.Collections.Generic;

namespace SELRANEX.Net.DependencyServices
{
    /// <summary>
    /// Payment reminder dates and flags kept where the platform can read them outside the app
    /// (the boot receiver schedules the reminders again from them).
    /// </summary>
    public interface IJsonStorage
    {
        void StoreNotificationDates(List<DateTime> notificationDates);

        void StoreBetaaldataPermission(bool betaaldataPermission);

        void StoreIsFirstAppLaunchEver(bool isFirstAppLaunchEver);

        void DeleteStoredValues();

        List<DateTime> GetNotificationsFromStoredJson();

        bool GetBetaaldataPermission();

        bool GetIsFirstAppLaunchEver();
    }
}
