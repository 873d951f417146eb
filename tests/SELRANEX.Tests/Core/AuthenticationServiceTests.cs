using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services;
using SELRANEX.Stubs.Servers;
using SELRANEX.Tests.BraroNix;
using Xamarin.Essentials;
using Xunit;

namespace SELRANEX.Tests.Core
{
    /// <summary>
    /// The backend token: MAC gives an access code for the enrolled app instance (state 10), the device signs it
    /// and gets a JWT back; an app instance MAC does not know gets state 90. Against the MAC stand-in on loopback,
    /// with the test settings moved there by SELRANEX_SERVER.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class AuthenticationServiceTests
    {
        static async Task Run(Func<Server, AuthenticationService, Task> test)
        {
            await using var server = await Server.StartAsync();
            server.Log = new StringWriter();
            Environment.SetEnvironmentVariable("SELRANEX_SERVER", server.Url);
            try
            {
                using var setup = new CoreSetup(new AppSettingsTst());
                await test(server, new AuthenticationService(new EnrollmentService()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SELRANEX_SERVER", null);
            }
        }

        [Fact]
        public Task An_enrolled_device_gets_a_token_for_its_user_and_uses_it_until_it_nearly_expires() => Run(async (server, authentication) =>
        {
            // DigiD (ANA) sends the browser back to the app link with an activation code; it enrols this device.
            using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var appLink = (await browser.GetAsync(GlobalAppSettings.Settings.AnaUrl + "?AI=" + authentication.GetAppInstanceId())).Headers.Location;
            Assert.Equal(EnrollmentStatus.Ok, (await authentication.StartEnrollment(QueryHelpers.ParseQuery(appLink.Query)["code"])).State);

            var token = await authentication.GetAccessToken();

            Assert.Equal("554449201", JwtTokenHelper.GetUserKeyFromToken(token));
            Assert.Equal(token, await authentication.GetAccessToken());
            Assert.Single(server.Log.ToString().Split('\n'), line => line.Contains("requestaccesscode"));
            Assert.False(Preferences.Get("MacUserUnknown", false));
        });

        [Fact]
        public Task A_device_MAC_does_not_know_gets_no_token_and_its_user_is_marked_unknown() => Run(async (server, authentication) =>
        {
            Assert.Null(await authentication.GetAccessToken());
            Assert.True(Preferences.Get("MacUserUnknown", false));
            Assert.DoesNotContain(server.Log.ToString().Split('\n'), line => line.Contains("authentication/authenticate"));
        });
    }
}
