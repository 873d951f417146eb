/*
 * Drives an enrolled phone through the settings screens against a test server and checks the
 * effects on the server state, the phone's preferences, stored permissions and the analytics
 * configuration. Each test starts a server, enrolls a phone and records counts from the server
 * state before tapping. It then compares those counts afterwards. OpenSettings is the shared first
 * step for both tests. The class sits in the device collection, so xUnit does not run it in
 * parallel with other tests in that collection.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using BraroNix.Analytics;
using SELRANEX.Droid.DependencyServices;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.Pages.Info;
using SELRANEX.Stubs.Device;
using SELRANEX.Tests.BraroNix;
using Xamarin.Essentials;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace SELRANEX.Tests.View
{
    /// <summary>
    /// The settings reached from the overview's settings button; deactivating the app and the
    /// notification switches, seen from the servers.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class SettingsTests
    {
        static void OpenSettings(Phone phone)
        {
            AppSteps.Tap(phone, phone.Screen.Find("icon_settings"));
            // Failing here stops a test before later taps search a wrong screen.
            Assert.Contains($"== < {Resources.LA085} ==", phone.Screen.Text);
        }

        [Fact]
        public async Task Deactivating_on_all_devices_deletes_the_registrations_and_starts_the_app_over()
        {
            await using var steps = await AppSteps.StartServerAsync();
            var phone = await steps.StartEnrolledPhoneAsync();
            var state = steps.Server.State;
            const string bsn = "554449201";
            // Checking presence first keeps the later DoesNotContain from passing trivially.
            Assert.Contains(bsn, state.BarRegistrations);
            // Deactivation should drop each count by exactly one, e.g. 3 MNS registrations become
            // 2.
            var (mns, pins) = (state.Mns.Count, state.Pins.Count);

            OpenSettings(phone);
            // Each tap looks for text on the current screen, so the order must follow the screens
            // and dialogs as they appear.
            AppSteps.Tap(phone, phone.Screen.Find(Resources.LA238));
            AppSteps.Tap(phone, phone.Screen.Find(Resources.KN036));
            AppSteps.TapButton(phone, Resources.KN037);
            AppSteps.TapButton(phone, Resources.KN005);

            Assert.DoesNotContain(bsn, state.BarRegistrations);
            Assert.DoesNotContain(state.Devices.Values, d => d.Bsn == bsn);
            Assert.Equal(mns - 1, state.Mns.Count);
            Assert.Equal(pins - 1, state.Pins.Count);
            // The last button should lead to the app's first screen, checked by its LA001 text.
            AppSteps.TapButton(phone, Resources.KN010);
            Assert.Contains(Resources.LA001, phone.Screen.Text);
        }

        [Fact]
        public async Task The_notification_switches_register_at_MNS_and_set_the_reminders_and_statistics()
        {
            await using var steps = await AppSteps.StartServerAsync();
            var phone = await steps.StartEnrolledPhoneAsync();
            var mns = steps.Server.State.Mns;
            var registrations = mns.Count;

            OpenSettings(phone);
            AppSteps.Tap(phone, phone.Screen.Find("switch on"));
            Assert.Equal(registrations - 1, mns.Count);
            // The default true makes a missing preference fail this assertion.
            Assert.False(Preferences.Get(Constants.MnsNotificationsWantedByUser, true));
            AppSteps.Tap(phone, phone.Screen.Find("switch off"));
            // Switching back registers again and restores the original count.
            Assert.Equal(registrations, mns.Count);

            // Statistics: the second switch.
            AppSteps.Tap(phone, phone.Screen.Targets.Where(t => t.Value.Description.StartsWith("switch")).Select(t => t.Key).Last());
            Assert.False(Preferences.Get(Constants.TrackingToegestaan, true));
            Assert.False(Phone.Loop.Send(() => Analytics.GetCurrentConfiguration().EnablePiwikAnalyticLogging));

            // The notification settings page (no navigation of the app leads to it): MNS and the payment-date
            // reminders, which the phone keeps for after a restart of the phone.
            Phone.Loop.Send(() => Application.Current.MainPage.Navigation.PushAsync(new PushNotificationsPage()));
            phone.Settle();
            Assert.Contains($"== < {Resources.LA057} ==", phone.Screen.Text);
            // Switches are taken in screen order. The asserts tie index 1 to MNS and index 2 to
            // the payment-date permission.
            var switches = phone.Screen.Targets.Where(t => t.Value.Description.StartsWith("switch")).Select(t => t.Key).ToList();
            AppSteps.Tap(phone, switches[1]);
            Assert.Equal(registrations - 1, mns.Count);
            AppSteps.Tap(phone, switches[1]);
            Assert.Equal(registrations, mns.Count);
            AppSteps.Tap(phone, switches[2]);
            // A fresh JsonStorageDroid reads what was stored rather than state held by the page.
            Assert.False(new JsonStorageDroid(Android.App.Application.Context).GetBetaaldataPermission());
            AppSteps.Tap(phone, switches[2]);
            Assert.True(new JsonStorageDroid(Android.App.Application.Context).GetBetaaldataPermission());
        }
    }
}
