using System;
using System.Linq;
using System.Threading.Tasks;
using SELRANEX.Droid.Helpers;
using SELRANEX.Net;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Notifications;
using SELRANEX.Net.View.Pages.Info;
using SELRANEX.Stubs.Device;
using SELRANEX.Tests.BraroNix;
using SELRANEX.Tests.View;
using Xamarin.Essentials;
using Xunit;

namespace SELRANEX.Tests.Device
{
    /// <summary>
    /// The payment-date reminders (alarms to AlarmHandler, again after a reboot) and the push service's
    /// token, on the stand-in phone.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class NotificationTests
    {
        [Fact]
        public async Task Reminders_switched_on_in_the_settings_are_scheduled_shown_by_their_alarm_and_set_again_after_a_reboot_until_switched_off()
        {
            // The datalab date is 1 March 2025: the ten payment dates from 20 March 2025 on lie ahead.
            await using var family = await FamilyPhone.StartAsync();
            // Tap returns the screen text after the tap, so this check confirms that the LA057
            // page is now the one shown.
            await family.Open(() => new OverigPage());
            Assert.Contains($"== < {Resources.LA057} ==", family.Tap($"tap \"{Resources.LA057}\""));
            // Turning on the LA131 switch and tapping Toestaan schedules every reminder at once:
            // ten alarms, one for each payment date still ahead.
            family.TapAfter(Resources.LA131, "switch");
            family.Tap("button \"Toestaan\"");
            Assert.Equal(10, StandIn.Device.Alarms.Count);
            // Switching LA086 off cancels all alarms and switching it on schedules them anew, so
            // the list read below comes from this second scheduling.
            family.TapAfter(Resources.LA086, "switch");
            Assert.Empty(StandIn.Device.Alarms);
            family.TapAfter(Resources.LA086, "switch");

            // Noon before each payment date; the first reminder of the first launch names two months.
            var alarms = StandIn.Device.Alarms.Select(a => (a.At, Message: a.Intent.GetStringExtra("message"))).ToList();
            // Worked example: the payment on 20 March gives an alarm at 19 March 12:00, and the
            // last payment date gives one at 21 December 12:00.
            Assert.Equal(10, alarms.Count);
            Assert.Equal(new DateTime(2025, 3, 19, 12, 0, 0), alarms[0].At);
            Assert.Equal(new DateTime(2025, 12, 21, 12, 0, 0), alarms[^1].At);
            // The first reminder uses NO002 with two month names; every later one uses NO001 with
            // a single month.
            Assert.Equal(string.Format(Resources.NO002, "april", "mei"), alarms[0].Message);
            Assert.Equal(string.Format(Resources.NO001, "mei"), alarms[1].Message);
            // Each alarm's intent targets AlarmHandler, so when it fires the app's own handler
            // shows the reminder.
            Assert.All(StandIn.Device.Alarms, a => Assert.Equal(typeof(AlarmHandler).FullName, a.Intent.Component.ClassName));

            // The "alarm" command fires the first alarm, and the notification it shows reads
            // "LA086: message".
            Assert.Contains($"{Resources.LA086}: {alarms[0].Message}", family.Execute("alarm"));

            // After a reboot the alarms are set again with the same times and messages, in the
            // same order.
            family.Execute("reboot");
            Assert.Equal(alarms, StandIn.Device.Alarms.Select(a => (a.At, a.Intent.GetStringExtra("message"))));

            // Switched off, the alarms are cleared, and a reboot does not bring them back, so the
            // off state outlasts the restart.
            family.TapAfter(Resources.LA086, "switch");
            Assert.Empty(StandIn.Device.Alarms);
            family.Execute("reboot");
            Assert.Empty(StandIn.Device.Alarms);
        }

        [Fact]
        public async Task Reminders_follow_their_switch_from_a_start_with_notifications_allowed_also_after_a_reboot()
        {
            // Notifications are granted before onboarding, so no prompt appears and choosing the
            // scenario schedules the ten alarms.
            await using var phone = await AppProcess.StartAsync("Mock");
            StandIn.Device.SetGranted(StandIn.Device.PostNotifications, true);
            RegistrationTests.Onboard(phone);
            RegistrationTests.ChooseScenario(phone, "554449201_KOOS_BASIS_01");
            Assert.Equal(10, StandIn.Device.Alarms.Count);
            phone.Execute("reboot");
            Assert.Equal(10, StandIn.Device.Alarms.Count);

            // Switched off in the settings, the next start sets none.
            AppSteps.Tap(phone, phone.Screen.Find("toolbar \"icon_settings\""));
            AppSteps.Tap(phone, phone.Screen.Find($"tap \"{Resources.LA057}\""));
            // The payment-date switch is the page's last.
            AppSteps.Tap(phone, phone.Screen.Targets.Last(t => t.Value.Description.StartsWith("switch")).Key);
            Assert.Empty(StandIn.Device.Alarms);
            // Restart opens the app again with the PIN, and choosing the scenario again reaches
            // the main tabs without scheduling anything.
            RegistrationTests.Restart(phone);
            Assert.Contains("tab \"Toeslagen\" *", RegistrationTests.ChooseScenario(phone, "554449201_KOOS_BASIS_01"));
            Assert.Empty(StandIn.Device.Alarms);
        }

        [Fact]
        public async Task Only_reminders_after_the_apps_now_are_scheduled_and_none_once_all_dates_have_passed()
        {
            await using var family = await FamilyPhone.StartAsync();
            StandIn.Device.SetGranted(StandIn.Device.PostNotifications, true);

            // Sets the app's clock and calls Register(true) on the app's loop, lets the loop
            // settle with "wait 0", and returns each alarm as its time followed by its message.
            async Task<string[]> RegisterAt(DateTime now)
            {
                await FamilyPhone.On(() =>
                {
                    DateTimeService.Instance.Now = now;
                    // A fresh service built from the resolved dependencies lets the test schedule
                    // directly, without going through the settings switch.
                    new BetaaldataNotificationService(ServiceContainer.Resolve<INotificationPermissionService>(), ServiceContainer.Resolve<INotificationService>()).Register(true);
                    return Task.CompletedTask;
                });
                family.Execute("wait 0");
                return StandIn.Device.Alarms.Select(a => $"{a.At:yyyy-MM-dd HH:mm} {a.Intent.GetStringExtra("message")}").ToArray();
            }

            // At noon before 20 November that reminder's time has come: only December's is left, and it is the
            // first one scheduled.
            Assert.Equal(new[] { "2025-12-21 12:00 " + string.Format(Resources.NO002, "januari", "februari") }, await RegisterAt(new DateTime(2025, 11, 19, 12, 0, 0)));
            // At noon on 21 December the last reminder's time has come as well, so nothing is left
            // to schedule.
            Assert.Empty(await RegisterAt(new DateTime(2025, 12, 21, 12, 0, 0)));
        }

        [Fact]
        public async Task The_push_services_token_reaches_the_app_at_its_first_start_before_notifications_are_allowed()
        {
            await using var family = await FamilyPhone.StartAsync();

            var token = StandIn.Device.PushToken;
            Assert.False(StandIn.Device.IsGranted(StandIn.Device.PostNotifications));
            // Both reads run on the app's loop through Phone.Loop.Send: the token must sit in
            // Preferences and in the notification library's static property.
            Assert.Equal(token, Phone.Loop.Send(() => Preferences.Get(Constants.NotificationDeviceTokenKey, null)));
            Assert.Equal(token, Phone.Loop.Send(() => global::BraroNix.Notification.Notification.NotificationToken));
        }
    }
}
