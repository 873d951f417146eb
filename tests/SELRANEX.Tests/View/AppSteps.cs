using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SELRANEX.Net;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Stubs.Device;
using SELRANEX.Stubs.Servers;
using SELRANEX.Tests.Device;
using Xunit;

namespace SELRANEX.Tests.View
{
    /// <summary>
    /// The steps a person takes on the phone to get into the app (test settings), shared by the job tests. The
    /// servers are the test's own; each start of the phone is a new app process on the same device.
    /// </summary>
    sealed class AppSteps : IAsyncDisposable
    {
        public const string Pin = "13579";

        readonly string _folder = AppProcess.NewDevice();
        Phone _phone;

        AppSteps(Server server)
        {
            Server = server;
        }

        public Server Server { get; }

        public static async Task<AppSteps> StartServerAsync()
        {
            var server = await Server.StartAsync();
            Environment.SetEnvironmentVariable("SELRANEX_SERVER", server.Url);
            return new AppSteps(server);
        }

        /// <summary>Switches the phone on with the app, past the update notice the lifecycle check shows.</summary>
        public async Task<Phone> StartPhoneAsync()
        {
            if (_phone != null)
            {
                await _phone.DisposeAsync();
            }
            var phone = _phone = await AppProcess.StartAsync("Tst", _folder);
            CloseUpdateNotice(phone);
            return phone;
        }

        /// <summary>Closes the update notice the lifecycle check shows over the start page, when it shows.</summary>
        public static void CloseUpdateNotice(Phone phone)
        {
            var close = phone.Screen.Find($"button \"{Resources.KN010}\"");
            if (close != 0 && phone.Screen.Text.Contains(Resources.LA137))
            {
                Tap(phone, close);
            }
        }

        /// <summary>
        /// A fresh phone through the welcome page, the choice of the PIN, DigiD and the notification question
        /// (allowed), on the main tabs.
        /// </summary>
        public async Task<Phone> StartEnrolledPhoneAsync()
        {
            var phone = await StartPhoneAsync();
            TapButton(phone, Resources.KN007);
            TypePin(phone, Pin);
            TypePin(phone, Pin);
            LogInWithDigid(phone);
            TapButton(phone, Resources.KN013);
            Tap(phone, phone.Screen.Find("button \"Toestaan\""));
            Assert.NotEqual(0, phone.Screen.Find($"tab \"{Resources.LA003}\""));
            return phone;
        }

        /// <summary>On a later start: the PIN opens the main tabs.</summary>
        public async Task<Phone> StartLoggedInPhoneAsync()
        {
            var phone = await StartPhoneAsync();
            TypePin(phone, Pin);
            Assert.NotEqual(0, phone.Screen.Find($"tab \"{Resources.LA003}\""));
            return phone;
        }

        /// <summary>
        /// Taps the DigiD button; the browser's round trip (ANA answers with the app link) is made here when the
        /// phone's browser leaves the app where it was.
        /// </summary>
        public void LogInWithDigid(Phone phone)
        {
            TapButton(phone, Resources.KN016);
            if (phone.Screen.Find($"button \"{Resources.KN016}\"") == 0)
            {
                return;
            }
            var appInstance = Phone.Loop.Send(() => ServiceContainer.Resolve<IAuthenticationService>().GetAppInstanceId());
            using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var appLink = browser.GetAsync(GlobalAppSettings.Settings.AnaUrl + "?AI=" + appInstance).Result.Headers.Location;
            phone.Execute("link " + appLink);
        }

        /// <summary>Types the digits on the PIN keypad; a full entry is given time to be handled.</summary>
        public static void TypePin(Phone phone, string pin)
        {
            foreach (var digit in pin)
            {
                Tap(phone, phone.Screen.Find($"button \"{digit}\""));
            }
            // The PIN pages pause (half a second) after a full entry before they go on.
            Thread.Sleep(700);
            phone.Settle();
        }

        public static void TapButton(Phone phone, string text) => Tap(phone, phone.Screen.Find($"button \"{text}\""));

        public static void Tap(Phone phone, int target)
        {
            Assert.True(target != 0, "not on the screen:\n" + phone.Screen.Text);
            phone.Tap(target);
            phone.Settle();
        }

        public async ValueTask DisposeAsync()
        {
            if (_phone != null)
            {
                await _phone.DisposeAsync();
            }
            await Server.DisposeAsync();
            Environment.SetEnvironmentVariable("SELRANEX_SERVER", null);
        }
    }
}
