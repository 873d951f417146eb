using System.Linq;
using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Stubs.Device;
using SELRANEX.Tests.BraroNix;
using SELRANEX.Tests.View;
using Xunit;

namespace SELRANEX.Tests.Device
{
    /// <summary>
    /// The phone is one per process (Forms and the stand-in device are), so it shares the device collection.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class StartTests
    {
        [Fact]
        public async Task A_fresh_phone_opens_the_app_on_the_welcome_page_after_the_lifecycle_notice()
        {
            await using var phone = await AppProcess.StartAsync(null);

            // The servers' lifecycle check answers with a notice, shown once over the start page.
            var notice = phone.Screen;
            Assert.Contains(Resources.LA137, notice.Text);
            Assert.Contains((string)phone.Server.State.Lifecycle["message"], notice.Text);
            phone.Execute($"tap {notice.Find($"button \"{Resources.KN010}\"")}");

            var welcome = phone.Screen;
            Assert.Contains(Resources.LA001, welcome.Text);
            Assert.NotEqual(0, welcome.Find($"button \"{Resources.KN012}\""));
            Assert.NotEqual(0, welcome.Find($"button \"{Resources.KN007}\""));
            Assert.Empty(Phone.Loop.Crashes);

            // The production settings pin both keys of the sign-in host, and with no datalab date the app's time runs.
            Assert.Equal(2, AppSettings.CertificatePinning.Pins.Single(p => p.Domain == "fed01.portal.example").Thumbprints.Count);
            var now = DateTimeService.Instance.Now;
            await Task.Delay(20);
            Assert.True(DateTimeService.Instance.Now > now);
        }

        [Fact]
        public async Task The_notice_shown_does_not_show_again_after_logging_out_and_another_message_shows()
        {
            await using var steps = await AppSteps.StartServerAsync();
            var phone = await steps.StartEnrolledPhoneAsync();

            AppSteps.Tap(phone, phone.Screen.Find("toolbar \"icon_settings\""));
            AppSteps.Tap(phone, phone.Screen.Find($"tap \"{Resources.LA094}\""));
            Assert.DoesNotContain(Resources.LA137, phone.Screen.Text);
            Assert.Contains(Resources.PI010, phone.Screen.Text);

            steps.Server.State.Lifecycle["message"] = "Versie 2 staat klaar.";
            AppSteps.TypePin(phone, AppSteps.Pin);
            AppSteps.Tap(phone, phone.Screen.Find("toolbar \"icon_settings\""));
            AppSteps.Tap(phone, phone.Screen.Find($"tap \"{Resources.LA094}\""));
            Assert.Contains("Versie 2 staat klaar.", phone.Screen.Text);
        }
    }
}
