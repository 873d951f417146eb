/*
 * Drives the PIN screens on a scripted phone and counts the server's Pins registrations to check
 * that choosing a PIN adds one and a reset removes one. One test goes through the choice rules and
 * a later unlock, one counts wrong tries up to the reset, and one uses reflection on the app's
 * security service to move the moment it went to the background five minutes back.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SELRANEX.Net;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Security;
using SELRANEX.Stubs.Device;
using SELRANEX.Tests.BraroNix;
using Xunit;

namespace SELRANEX.Tests.View
{
    /// <summary>
    /// The PIN is chosen on first use (registered at the pin server stand-in) and asked on every later
    /// start; wrong PINs count towards the reset.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class PinTests
    {
        [Fact]
        public async Task A_pin_is_chosen_on_first_use_and_opens_the_app_on_the_next_start()
        {
            await using var steps = await AppSteps.StartServerAsync();
            var phone = await steps.StartPhoneAsync();
            // The registrations are counted before the PIN is chosen, so the single new one can be
            // checked at the end.
            var registrations = steps.Server.State.Pins.Count;
            AppSteps.TapButton(phone, Resources.KN007);
            Assert.Contains(Resources.PI001, phone.Screen.Text);

            // A PIN of one repeated digit is refused with Resources.PI006.
            AppSteps.TypePin(phone, "11111");
            Assert.Contains(Resources.PI006, phone.Screen.Text);
            // The keypad's keys in key order walk the PIN table: a run of them is refused.
            AppSteps.TypePin(phone, "12345");
            Assert.Contains(Resources.PI007, phone.Screen.Text);

            // A valid PIN moves on to the repeat prompt, and a different second PIN gives the
            // mismatch message.
            AppSteps.TypePin(phone, AppSteps.Pin);
            Assert.Contains(Resources.PI003, phone.Screen.Text);
            AppSteps.TypePin(phone, "13578");
            Assert.Contains(Resources.PI008, phone.Screen.Text);
            // The mismatch stays on the screen for a while before the choice starts over.
            Thread.Sleep(3500);
            // Settle lets the app finish its timed return to Resources.PI001 after the sleep.
            phone.Settle();
            Assert.Contains(Resources.PI001, phone.Screen.Text);

            // The same PIN is typed twice, once to choose it and once to repeat it, which
            // registers it on the server.
            AppSteps.TypePin(phone, AppSteps.Pin);
            AppSteps.TypePin(phone, AppSteps.Pin);
            Assert.NotEqual(0, phone.Screen.Find($"button \"{Resources.KN016}\""));
            Assert.Equal(registrations + 1, steps.Server.State.Pins.Count);

            // Logging in and allowing leaves an enrolled phone, so the next start asks for the
            // PIN.
            steps.LogInWithDigid(phone);
            AppSteps.TapButton(phone, Resources.KN013);
            AppSteps.Tap(phone, phone.Screen.Find("button \"Toestaan\""));

            phone = await steps.StartPhoneAsync();
            Assert.Contains(Resources.PI010, phone.Screen.Text);
            // A wrong PIN on unlock gives Resources.PI012 and leaves the PIN screen open.
            AppSteps.TypePin(phone, "24680");
            Assert.Contains(Resources.PI012, phone.Screen.Text);

            AppSteps.TypePin(phone, AppSteps.Pin);
            Assert.NotEqual(0, phone.Screen.Find($"tab \"{Resources.LA003}\""));
        }

        [Fact]
        public async Task The_last_try_is_announced_and_the_fifth_wrong_pin_resets_the_app()
        {
            await using var steps = await AppSteps.StartServerAsync();
            await steps.StartEnrolledPhoneAsync();
            var registrations = steps.Server.State.Pins.Count;

            var phone = await steps.StartPhoneAsync();
            // The first three wrong PINs each give Resources.PI013, the fourth announces the last
            // try with Resources.PI014, and the fifth shows the reset.
            for (var i = 0; i < 3; i++)
            {
            AppSteps.TypePin(phone, "24680");
            Assert.Contains(Resources.PI013, phone.Screen.Text);
            }
            AppSteps.TypePin(phone, "24680");
            Assert.Contains(Resources.PI014, phone.Screen.Text);

            AppSteps.TypePin(phone, "24680");
            Assert.Contains(Resources.PI016, phone.Screen.Text);
            AppSteps.TapButton(phone, Resources.KN017);
            // The app starts over as on a fresh phone: the update notice, then the welcome page.
            AppSteps.TapButton(phone, Resources.KN010);
            Assert.Contains(Resources.LA001, phone.Screen.Text);
            // The reset removes this phone's registration from the server.
            Assert.Equal(registrations - 1, steps.Server.State.Pins.Count);
        }

        [Fact]
        public async Task A_short_time_in_the_background_keeps_the_page_and_five_minutes_ask_the_pin_before_it_returns()
        {
            await using var steps = await AppSteps.StartServerAsync();
            var phone = await steps.StartEnrolledPhoneAsync();
            // The search text has no closing quote, so it matches a target whose label only starts
            // with that word.
            AppSteps.Tap(phone, phone.Screen.Find("tap \"Huurtoeslag"));
            var page = phone.Screen.Text;

            // Sleeping and resuming with no time passing returns the same page without asking for
            // the PIN.
            phone.Execute("sleep");
            phone.Execute("resume");
            Assert.Equal(page, phone.Screen.Text);

            phone.Execute("sleep");
            // Five minutes pass: the moment the app went to the background lies that far back.
            Phone.Loop.Send(() =>
            {
                // BackgroundEnteredTime is a non-public instance property, so it is read and set
                // by reflection on the resolved service. Value throws if it is null, so the sleep
                // before this must have set it.
                var security = ServiceContainer.Resolve<IAppSecurity>();
                var entered = security.GetType().GetProperty("BackgroundEnteredTime", BindingFlags.NonPublic | BindingFlags.Instance);
                entered.SetValue(security, ((DateTime?)entered.GetValue(security)).Value.AddMinutes(-5));
            });
            phone.Execute("resume");
            Assert.Contains(Resources.PI010, phone.Screen.Text);
            AppSteps.TypePin(phone, AppSteps.Pin);
            // After the PIN is entered, the page from before the background returns unchanged.
            Assert.Equal(page, phone.Screen.Text);
        }
    }
}
