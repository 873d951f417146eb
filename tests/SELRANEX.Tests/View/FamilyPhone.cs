using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages;
using SELRANEX.Net.View.Pages.Toeslagen;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT;
using SELRANEX.Stubs.Device;
using SELRANEX.Tests.Device;
using Xamarin.Forms;
using Xunit;

namespace SELRANEX.Tests.View
{
    /// <summary>
    /// A fresh phone with the app on the datalab settings, showing the childcare overview of the family scenario
    /// (Koos; his partner Sanne, who follows a course; Daan at day care, Emma at out-of-school care) on 1 March 2025,
    /// or the app's main tabs as its start shows them.
    /// </summary>
    sealed class FamilyPhone : IAsyncDisposable
    {
        public const string Koos = "554449201", Sanne = "554449213", Daan = "554449225", Emma = "554449237";
        public static readonly DateTime Peildatum = new DateTime(2025, 3, 1);
        const string Scenario = "demo.user@example.example/554449201_KOOS_BASIS_01";

        Phone _phone;

        public KotOverzichtViewModel Overzicht { get; private set; }

        public static async Task<FamilyPhone> StartAsync(bool tabs = false)
        {
            var family = new FamilyPhone();
            family._phone = await AppProcess.StartAsync("Mock");
            await On(async () =>
            {
                var settings = GlobalAppSettings.Settings;
                settings.DataSet = Scenario.Split('/')[0];
                settings.Scenario = Scenario.Split('/')[1];
                settings.CurrentBSN = Koos;
                DateTimeService.Instance.Now = Peildatum;
                settings.ParametersVoorApp = await ParametersVoorAppService.Instance.GetParametersAsync();
                settings.ChosenYear = Peildatum.Year;
                await KotKlantbeeldService.Instance.GetOrRefreshKotKlantbeeld(Peildatum.ToAppDateFormat());
                await PopupNavigation.Instance.PopAllAsync();
                if (tabs)
                {
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                    return;
                }

                family.Overzicht = new KotOverzichtViewModel(Peildatum);
                Application.Current.MainPage = new NavigationPage(new KotOverzichtPage { BindingContext = family.Overzicht });
            });
            family._phone.Settle();
            return family;
        }

        /// <summary>
        /// Runs the code on the phone's main thread, as the app's own code runs.
        /// </summary>
        public static Task On(Func<Task> action) => Phone.Loop.Send(action);

        /// <summary>
        /// Pushes the first page of a change, as the page that starts it does.
        /// </summary>
        public async Task Open(Func<Page> start)
        {
            await On(() => Application.Current.MainPage.Navigation.PushAsync(start()));
            _phone.Settle();
        }

        public string Screen => _phone.Show();

        /// <summary>
        /// The view model of the page on top.
        /// </summary>
        public static object Top() => Phone.Loop.Send(() => NavigationHelper.GetCurrentPage().BindingContext);

        /// <summary>
        /// Taps what the screen shows with this text (the first match).
        /// </summary>
        public string Tap(string text)
        {
            var n = _phone.Screen.Find(text);
            Assert.True(n != 0, $"No \"{text}\" on the screen:\n{_phone.Screen.Text}");
            return _phone.Execute($"tap {n}");
        }

        /// <summary>
        /// Taps the first target with this text below the line with the heading.
        /// </summary>
        public string TapAfter(string heading, string text)
        {
            var lines = _phone.Screen.Text.Split('\n');
            var target = lines.SkipWhile(l => !l.Contains(heading)).FirstOrDefault(l => l.Contains(text) && l.TrimStart().StartsWith("["));
            Assert.True(target != null, $"No \"{text}\" below \"{heading}\" on the screen:\n{_phone.Screen.Text}");
            return _phone.Execute("tap " + target.TrimStart().Substring(1, target.TrimStart().IndexOf(']') - 1));
        }

        public string Type(string field, string text)
        {
            var n = _phone.Screen.Find(field);
            Assert.True(n != 0, $"No \"{field}\" on the screen:\n{_phone.Screen.Text}");
            return _phone.Execute($"type {n} {text}");
        }

        public string Execute(string line) => _phone.Execute(line);

        /// <summary>
        /// Waits (at most the given seconds) until the screen shows the text.
        /// </summary>
        public string WaitFor(string text, int seconds)
        {
            for (var i = 0; i < seconds && !_phone.Screen.Text.Contains(text); i++)
            {
                _phone.Execute("wait 1");
            }

            Assert.Contains(text, _phone.Screen.Text);
            return _phone.Screen.Text;
        }

        /// <summary>
        /// Picks the date in the date field with this description (the first match).
        /// </summary>
        public string PickDate(string field, DateTime date)
        {
            Tap(field);
            _phone.Execute($"type 1 {date:dd-MM-yyyy}");
            return Tap("button \"Gereed\"");
        }

        /// <summary>
        /// The family's data on the server, with the changes it received (Meldingen) applied.
        /// </summary>
        public SELRANEX.Stubs.Servers.Scenario Data => _phone.Server.State.Scenario(Scenario);

        /// <summary>
        /// What the server now holds for the family, as the app reads it (KBD path, peildatum).
        /// </summary>
        public async Task<JObject> Read(string path)
        {
            using var http = new HttpClient();
            return JObject.Parse(await http.GetStringAsync($"{_phone.Server.Url}SELRANEX/{Scenario}/api/KBD/{path}"));
        }

        public async ValueTask DisposeAsync()
        {
            Assert.Empty(Phone.Loop.Crashes);
            await _phone.DisposeAsync();
        }
    }
}
