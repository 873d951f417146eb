/*
 * On device boot, reads the stored payment dates, the permission flag and the first-launch flag
 * from JSON storage. When permission is set, it schedules a local reminder half a day before each
 * stored date that is still in the future. OnReceive only starts the work and
 * RescheduleBetaaldataNotifications does all of it, returning nothing that can be awaited.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using SELRANEX.Droid.DependencyServices;
using SELRANEX.Net.Services;

namespace SELRANEX.Droid
{
    /// <summary>
    /// Exported and direct-boot aware so the system can deliver BOOT_COMPLETED to it; the filter
    /// priority orders it among other receivers of the same broadcast.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Label = "Reboot complete receiver", DirectBootAware = true, Exported = true)]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" }, Priority = 1000)]
    public class BootReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Console.WriteLine("++++++++++++++++++Boot OnReceive SELRANEX!+++++++++++++++++++++");
            // The async method is started without being awaited, so OnReceive returns before
            // scheduling finishes.
            RescheduleBetaaldataNotifications(context);
        }
        public async void RescheduleBetaaldataNotifications(Context context)
        {
            AndroidNotificationManager notificationManager = new AndroidNotificationManager();
            JsonStorageDroid jsonStorageDroid = new JsonStorageDroid(context);
            bool betaaldataPermission = jsonStorageDroid.GetBetaaldataPermission();
            List<DateTime> storedNotifications = jsonStorageDroid.GetNotificationsFromStoredJson();
            bool firstAppLaunchEver = jsonStorageDroid.GetIsFirstAppLaunchEver();

            Console.WriteLine($"Json storage waarde permissie: {betaaldataPermission} SELRANEX!");

            if (betaaldataPermission)
            {
                Console.WriteLine("Begin rescheduling notifications SELRANEX!");

                // count advances for every stored date, past ones included, and is used as the
                // notification id, so each id matches the date's position in the list; num counts
                // only the dates that were actually scheduled.
                int count = 0;
                int num = 0;
                foreach (DateTime storedNotification in storedNotifications)
                {
                    string month = storedNotification.AddMonths(1).ToString("MMMM");
                    string month2 = storedNotification.AddMonths(2).ToString("MMMM");
                    // Half a day earlier: a stored date at 00:00 on the 15th gives a trigger at
                    // 12:00 on the 14th, and the message names the month after the stored one.
                    DateTime when = storedNotification.AddDays(-0.5);

                    if (when > DateTimeService.Instance.Now)
                    {
                        // Only the first future date gets the longer first-launch text, which also
                        // names the month two after the stored date; later dates get the standard
                        // text.
                        if (num == 0 && firstAppLaunchEver)
                        {
                            notificationManager.ScheduleNotification("Herinnering uitbetaaldatum", string.Format("We betalen morgen uw toeslag voor " + month
                              + " uit. Hebt u kortgeleden voor het eerst kinderopvangtoeslag aangevraagd? Dan is de kans groot dat wij deze pas in " + month2 + " voor het eerst uitbetalen."), when, count);
                            Console.WriteLine($"[SELRANEX] Notificatie op {when} voor {month} ingesteld voor gebruiker die app nieuw heeft geinstalleerd.");
                        }
                        else
                        {
                            notificationManager.ScheduleNotification("Herinnering uitbetaaldatum", string.Format("We betalen morgen uw toeslag voor " + month
                              + " uit. Het bedrag staat voor morgenavond 24.00 uur op uw rekening."), when, count);
                            Console.WriteLine($"[SELRANEX!] Notificatie op {when} voor {month} ingesteld.");
                        }
                        num++;
                    }
                    count++;
                }
            }
        }
    }
}
