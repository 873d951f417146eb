/*
 * Schedules a local reminder notification shortly before each date in a fixed list, subject to a
 * stored on/off preference and the platform notification permission. The constructor also hands
 * the date list and a first-launch flag to JSON storage on Android. Register cancels every pending
 * local notification and then schedules each future date with an ID equal to its list index.
 * Unregister turns the preference off and cancels everything, so a later Register does nothing
 * unless it is asked to re-enable.
 */
using BraroNix.Analytics;
using SELRANEX.Net.DependencyServices;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.Services.Notifications
{
    public class BetaaldataNotificationService
    {
        private readonly INotificationService _notificationService;
        private readonly INotificationPermissionService _notificationPermissionService;

        /// <summary>
        /// Entries are in ascending order, and a notification ID is the entry's index, so 48
        /// entries give IDs 0 to 47. The first future entry is the one that gets the two-month text
        /// on first launch, which depends on this order.
        /// </summary>
        private readonly List<DateTime> _betaalData = new List<DateTime>()
        {
            new DateTime(2022, 1, 20),
            new DateTime(2022, 2, 21),
            new DateTime(2022, 3, 21),
            new DateTime(2022, 4, 20),
            new DateTime(2022, 5, 20),
            new DateTime(2022, 6, 20),
            new DateTime(2022, 7, 20),
            new DateTime(2022, 8, 22),
            new DateTime(2022, 9, 20),
            new DateTime(2022, 10, 20),
            new DateTime(2022, 11, 21),
            new DateTime(2022, 12, 20),
            new DateTime(2023, 1, 20),
            new DateTime(2023, 2, 20),
            new DateTime(2023, 3, 20),
            new DateTime(2023, 4, 20),
            new DateTime(2023, 5, 22),
            new DateTime(2023, 6, 20),
            new DateTime(2023, 7, 20),
            new DateTime(2023, 8, 21),
            new DateTime(2023, 9, 20),
            new DateTime(2023, 10, 20),
            new DateTime(2023, 11, 20),
            new DateTime(2023, 12, 20),
            new DateTime(2024, 1, 22),
            new DateTime(2024, 2, 20),
            new DateTime(2024, 3, 20),
            new DateTime(2024, 4, 22),
            new DateTime(2024, 5, 20),
            new DateTime(2024, 6, 20),
            new DateTime(2024, 7, 22),
            new DateTime(2024, 8, 20),
            new DateTime(2024, 9, 20),
            new DateTime(2024, 10, 21),
            new DateTime(2024, 11, 20),
            new DateTime(2024, 12, 20),
            new DateTime(2025, 1, 20),
            new DateTime(2025, 2, 20),
            new DateTime(2025, 3, 20),
            new DateTime(2025, 4, 21),
            new DateTime(2025, 5, 20),
            new DateTime(2025, 6, 20),
            new DateTime(2025, 7, 21),
            new DateTime(2025, 8, 20),
            new DateTime(2025, 9, 22),
            new DateTime(2025, 10, 20),
            new DateTime(2025, 11, 20),
            new DateTime(2025, 12, 22),
        };

        public BetaaldataNotificationService(INotificationPermissionService notificationPermissionService, INotificationService notificationService)
        {
            _notificationPermissionService = notificationPermissionService;
            _notificationService = notificationService;

            // Only Android receives the dates and the first-launch flag through IJsonStorage, and
            // this happens on every construction, whatever the preference or permission state.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                var js = ServiceContainer.Resolve<IJsonStorage>();
                js.StoreNotificationDates(_betaalData);
                js.StoreIsFirstAppLaunchEver(IsFirstAppLaunchEver);
            }
        }

        /// <summary>
        /// Reads Xamarin.Essentials version tracking, which is true only on the first launch after
        /// installation.
        /// </summary>
        private bool IsFirstAppLaunchEver => VersionTracking.IsFirstLaunchEver;

        /// <summary>
        /// Register means here immediately (if permissions are granted).
        /// Best to call this later, when the need for registration is determined.
        /// </summary>
        public async void Register(bool setNotificatieBetaalDatumEnabled = false)
        {
            var grantedNotifications = await _notificationPermissionService.IsNotificationPermissionGrantedAsync();
            
            // Passing false leaves the stored preference unchanged; it does not disable anything.
            if(setNotificatieBetaalDatumEnabled)
                Preferences.Set("NotificatieBetaalDatum", true);

            // A missing key defaults to true, so reminders are on until Unregister stores false.
            if (Preferences.Get("NotificatieBetaalDatum", true) && grantedNotifications)
            {
                // notificationId advances for every entry, including past ones, while count
                // advances only for scheduled ones. If the first five dates are past, the first
                // scheduled reminder gets ID 5 while count is still 0.
                var notificationId = 0;
                var count = 0;

                // WE MOETEN CANCEL ALL DOEN MET DE IOS NOTIFICATIE-ID-BUG
                _notificationService.CancelAllLocalNotifications();

                foreach (var dt in _betaalData)
                {
                    // The "MMMM" format gives full month names in the current culture.
                    var volgendeMaand = dt.AddMonths(1).ToString("MMMM");
                    var maandDaarna = dt.AddMonths(2).ToString("MMMM");
                    // The list dates are at midnight, so subtracting half a day fires at noon on
                    // the day before. For example, 20 March 00:00 becomes 19 March 12:00.
                    var date = dt.AddDays(-0.5);

                    try
                    {
                        if (date > DateTimeService.Instance.Now) // NIET LATER UITVOEREN DAN NU
                        {
                            // Only the earliest future date on the very first launch gets the
                            // message naming two months. Every other date names only the following
                            // month.
                            if (count == 0 && IsFirstAppLaunchEver)
                            {
                                // eerste herinnering, eerste keer, twee maanden
                                _notificationService.ScheduleNotification(
                                    Resources.Resources.LA086,
                                    string.Format(Resources.Resources.NO002, volgendeMaand, maandDaarna),
                                    date,
                                    notificationId);
                            }
                            else
                            {
                                // normale herinnering 1 maand
                                _notificationService.ScheduleNotification(
                                    Resources.Resources.LA086,
                                    string.Format(Resources.Resources.NO001, volgendeMaand),
                                    date,
                                    notificationId);
                            }
                            count++;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure is tracked and the loop goes on, and the ID still advances, so
                        // later entries keep their index-based IDs.
                        Analytics.TrackHandledException(e);
                    }

                    notificationId++;
                }

                MessagingCenter.Send(this, "BetaalDataRegistered");
            }
        }

        /// <summary>
        /// Schedules two notifications 10 and 60 seconds from now, using IDs 999 and 1000 so they
        /// stay clear of the list-index IDs. Their body is the preference value shown as text.
        /// </summary>
        public void Test()
        {
            _notificationService.ScheduleNotification(
                Resources.Resources.LA086,
                Preferences.Get("NotificatieBetaalDatum", true).ToString(),
                DateTime.Now.AddSeconds(10),
                999);

            _notificationService.ScheduleNotification(
                Resources.Resources.LA086,
                Preferences.Get("NotificatieBetaalDatum", true).ToString(),
                DateTime.Now.AddSeconds(60),
                1000);
        }

        public void Unregister()
        {
            // Storing false makes the check in Register fail until Register is called with
            // setNotificatieBetaalDatumEnabled set to true.
            Preferences.Set("NotificatieBetaalDatum", false);
            _notificationService.CancelAllLocalNotifications();
        }
    }
}
