using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using SELRANEX.Net;
using SELRANEX.Net.Business;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Stubs.Device;
using SELRANEX.Tests.BraroNix;
using SELRANEX.Tests.View;
using Xamarin.Essentials;
using Xunit;

namespace SELRANEX.Tests.Device
{
    /// <summary>
    /// Registration by DigiD (Tst) and by the datalab choice (Mock), and the outcomes of the first load.
    /// Each test starts a fresh phone and passes the welcome page and the PIN set-up (AppSteps.Pin) on the way.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class RegistrationTests
    {
        const string Koos = "554449201";
        const string TestTeam = "test.team@example.example/";

        [Fact]
        public Task The_datalab_choice_of_date_dataset_and_scenario_opens_the_main_tabs_with_that_persons_allowances() => Run("Mock", phone =>
        {
            Onboard(phone);
            var tabs = ChooseScenario(phone, "554449249_ZORG_01");

            Assert.Contains("tab \"Toeslagen\" *", tabs);
            Assert.Contains("Zorgtoeslag", tabs);
            Assert.DoesNotContain("Kinderopvangtoeslag", tabs);
            var settings = GlobalAppSettings.Settings;
            Assert.Equal("554449249", settings.CurrentBSN);
            Assert.Equal("demo.user@example.example/554449249_ZORG_01", settings.DataSet + "/" + settings.Scenario);
            Assert.Equal(new DateTime(2025, 3, 1), Phone.Loop.Send(() => DateTimeService.Instance.Now.Date));
            return Task.CompletedTask;
        });

        [Fact]
        public Task DigiD_enrols_the_device_key_for_the_person_logged_in_and_after_the_notification_consent_opens_the_main_tabs() => Run("Tst", phone =>
        {
            Onboard(phone);

            Assert.Contains(Resources.IN010, phone.Screen.Text);
            Assert.Contains(Resources.LA057, Tap(phone, $"button \"{Resources.KN016}\""));
            Tap(phone, $"button \"{Resources.KN013}\"");
            var tabs = Tap(phone, "button \"Toestaan\"");

            Assert.Contains("tab \"Toeslagen\" *", tabs);
            Assert.Contains("Kinderopvangtoeslag", tabs);
            var device = Assert.Single(phone.Server.State.Devices);
            Assert.Equal(Phone.Loop.Send(() => Preferences.Get("AppInstance", null)), device.Key);
            Assert.Equal(Koos, device.Value.Bsn);
            Assert.Contains(Koos, phone.Server.State.BarRegistrations);
            return Task.CompletedTask;
        });

        [Fact]
        public Task A_failed_DigiD_login_or_a_MAC_that_does_not_answer_shows_the_DigiD_failed_page_whose_retry_opens_DigiD_again() => Run("Tst", async phone =>
        {
            var log = new StringWriter();
            phone.Server.Log = TextWriter.Synchronized(log);
            phone.Server.Digid = "nobody/none";
            Onboard(phone);

            // DigiD (ANA) sends the browser back with error?errorcode=404: the person is not known.
            var failed = Tap(phone, $"button \"{Resources.KN016}\"");
            Assert.Contains(Resources.LA017, failed);
            Assert.Contains(Resources.IN015, failed);
            Assert.Contains(Resources.LA005, Tap(phone, $"button \"{Resources.KN015}\""));
            Assert.Contains(Resources.IN015, Tap(phone, $"button \"{Resources.KN016}\""));
            Assert.Equal(2, log.ToString().Split('\n').Count(l => l.Contains("AuthenticatieNaarApp")));

            // An activation code that arrives while MAC cannot be reached: no enrolment answer at all.
            await phone.Server.StopAsync();
            var unanswered = phone.Execute("link https://links.selranex.example/registered?code=0A1B");
            Assert.Contains(Resources.IN015, unanswered);
            Assert.Contains($"button \"{Resources.KN015}\"", unanswered);
        });

        [Fact]
        public Task A_deceased_applicant_gets_the_deceased_page_and_one_without_allowances_the_no_allowances_page_and_loses_the_registrations() => Run("Tst", phone =>
        {
            phone.Server.Digid = TestTeam + "554449262_OVERLEDEN_01";
            Onboard(phone);
            Assert.Contains(Resources.LA113, Tap(phone, $"button \"{Resources.KN016}\""));

            // Its button sets the app up afresh: the PIN registration is gone and the start page shows again.
            Tap(phone, $"button \"{Resources.KN017}\"");
            Assert.Empty(phone.Server.State.Pins);

            phone.Server.Digid = TestTeam + "554449250_GEEN_TOESLAG_01";
            Onboard(phone);
            Assert.Contains(Resources.IN008, Tap(phone, $"button \"{Resources.KN016}\""));
            WaitFor(phone, () => phone.Server.State.Pins.Count == 0);
            Assert.DoesNotContain(phone.Server.State.Devices.Values, d => d.Bsn == "554449250");
            Assert.DoesNotContain("554449250", phone.Server.State.BarRegistrations);
            return Task.CompletedTask;
        });

        [Fact]
        public Task A_device_whose_registrations_were_deleted_is_deactivated_once_MAC_no_longer_knows_it_and_a_403_deactivates_it_too() => Run("Tst", phone =>
        {
            Onboard(phone);
            Tap(phone, $"button \"{Resources.KN016}\"");
            Tap(phone, $"button \"{Resources.KN013}\"");
            Tap(phone, "button \"Toestaan\"");

            // 403: the app is used on more devices at once.
            Phone.Loop.Send(() => App.Instance.BusinessLayer.HandleKlantbeeldException(new KlantbeeldException(HttpStatusCode.Forbidden)));
            phone.Settle();
            Assert.Contains(Resources.LA239, phone.Screen.Text);

            // The person deactivated the app on all devices (from another one): the registrations are gone.
            lock (phone.Server.State)
            {
                phone.Server.State.Devices.Clear();
            }

            // While the device's token is valid, the backend's 401 is an error like any other.
            var error = Restart(phone);
            Assert.Contains(Resources.FO021, error);
            Assert.DoesNotContain(Resources.LA239, error);
            Tap(phone, $"button \"{Resources.KN010}\"");

            // Once the token has run out, MAC answers state 90 when the device asks for a new one.
            Phone.Loop.Send(() => SecureStorage.Remove("Backend-Token"));
            var deactivated = Restart(phone);
            Assert.Contains(Resources.LA239, deactivated);
            Assert.Contains(Resources.IN056, deactivated);

            // Its button sets the app up afresh.
            Tap(phone, $"button \"{Resources.KN017}\"");
            Assert.False(Phone.Loop.Send(() => Preferences.ContainsKey("AppInstance")));
            Assert.DoesNotContain(Resources.LA239, phone.Screen.Text);
            return Task.CompletedTask;
        });

        /// <summary>
        /// A fresh phone (own data folder and servers) with the app on the given settings variant.
        /// </summary>
        static async Task Run(string environment, Func<Phone, Task> test)
        {
            await using var phone = await AppProcess.StartAsync(environment);
            await test(phone);
            Assert.Empty(Phone.Loop.Crashes);
        }

        /// <summary>
        /// From the start page (the lifecycle notice may show over it) past the welcome page and the PIN set-up.
        /// </summary>
        internal static void Onboard(Phone phone)
        {
            AppSteps.CloseUpdateNotice(phone);
            Tap(phone, $"button \"{Resources.KN007}\"");
            AppSteps.TypePin(phone, AppSteps.Pin);
            AppSteps.TypePin(phone, AppSteps.Pin);
        }

        /// <summary>
        /// The datalab choice (Mock): the date 1 March 2025, the dataset demo.user and the scenario.
        /// </summary>
        internal static string ChooseScenario(Phone phone, string scenario)
        {
            Tap(phone, "date");
            phone.Execute("type 1 01-03-2025");
            Tap(phone, "button \"Gereed\"");
            Tap(phone, "button \"Volgende\"");
            Tap(phone, "demo.user@example.example");
            return Tap(phone, scenario);
        }

        /// <summary>
        /// The app starts again (as after it was closed) and the PIN opens it.
        /// </summary>
        internal static string Restart(Phone phone)
        {
            Phone.Loop.Send(() => { App.Instance.RestartAppAsync(); });
            phone.Settle();
            AppSteps.TypePin(phone, AppSteps.Pin);
            return phone.Screen.Text;
        }

        static string Tap(Phone phone, string text)
        {
            var n = phone.Screen.Find(text);
            Assert.True(n != 0, $"No \"{text}\" on the screen:\n{phone.Screen.Text}");
            return phone.Execute($"tap {n}");
        }

        static void WaitFor(Phone phone, Func<bool> done)
        {
            for (var i = 0; i < 20 && !done(); i++)
            {
                phone.Execute("wait 1");
            }

            Assert.True(done());
        }
    }
}
