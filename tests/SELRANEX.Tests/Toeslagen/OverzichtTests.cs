/*
 * Runs the app on the phone with the family scenario and reads the screen as text lines such as
 * tap "title / amount". Every figure it expects is fetched at run time, either from the server's
 * klantbeeld JSON (family.Read) or from the scenario data (family.Data), so nothing depends on
 * fixed amounts. Helpers read a yearly amount for a reference date, check that all four allowances
 * are listed, and fire a pull-to-refresh. Some tests change the clock or the server data first,
 * then pull to show that the screen reloads.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Tests.BraroNix;
using SELRANEX.Tests.View;
using Xamarin.Forms;
using Xunit;

namespace SELRANEX.Tests.Toeslagen
{
    /// <summary>
    /// The main tabs, the list of all allowances with the year switch, each allowance's overview and the
    /// payment schedule, on the phone with the family scenario; the figures shown are those of the server's data.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class OverzichtTests
    {
        /// <summary>
        /// Formats numbers the way the screen shows them, e.g. N0 turns 1234 into "1.234" and N3
        /// turns 9.4 into "9,400".
        /// </summary>
        static readonly CultureInfo Nl = CultureInfo.GetCultureInfo("nl-NL");
        /// <summary>
        /// Nu is the scenario's reference date. EindVorigJaar is the reference date used once 2023
        /// is chosen.
        /// </summary>
        static readonly DateTime Nu = FamilyPhone.Peildatum, EindVorigJaar = new DateTime(2023, 12, 31);

        /// <summary>
        /// The yearly amount of an allowance as the server's klantbeeld (KBD) gives it on the reference date.
        /// </summary>
        static async Task<int> Jaarbedrag(FamilyPhone family, string pad, DateTime peildatum)
        {
            // The date goes into the query as yyyy-MM-dd, e.g. peildatum=2023-12-31.
            var klantbeeld = await family.Read($"{pad}?peildatum={peildatum:yyyy-MM-dd}");
            // The $.. path searches the whole JSON for a beschikking's jaarbedrag, wherever it
            // sits under the top-level object.
            return (int)klantbeeld.SelectToken("$..beschikking.jaarbedrag");
        }

        static async Task AssertListed(FamilyPhone family, string screen, DateTime peildatum)
        {
            // Pairs each title on the list with its klantbeeld endpoint; childcare's endpoint is
            // "kot".
            foreach (var (titel, pad) in new[] { ("Zorgtoeslag", "zorgtoeslag"), ("Kindgebonden budget", "kindgebondenbudget"), ("Huurtoeslag", "huurtoeslag"), ("Kinderopvangtoeslag", "kot") })
            {
                // Each row must read tap "Title / €amount", with the amount the server gives for
                // that same reference date.
                Assert.Contains($"tap \"{titel} / {(await Jaarbedrag(family, pad, peildatum)).ToEuroString()}\"", screen);
            }
        }

        /// <summary>
        /// A pull on the list, as the platform's refresh view reports one.
        /// </summary>
        static Task Pull() => FamilyPhone.On(() =>
        {
            // Setting IsRefreshing to true starts the refresh view's reload, the same way a finger
            // pull does.
            Find<RefreshView>(NavigationHelper.GetCurrentPage()).IsRefreshing = true;
            return Task.CompletedTask;
        });

        /// <summary>
        /// Depth-first search: returns the element itself when it is a T, otherwise the first match
        /// among its logical children (recursively), or null when nothing matches.
        /// </summary>
        static T Find<T>(Element element) where T : Element =>
            element as T ?? ((IElementController)element).LogicalChildren.Select(Find<T>).FirstOrDefault(e => e != null);

        /// <summary>
        /// Income for one person (by BSN) in one year, formatted as a euro amount the way the
        /// screen shows it.
        /// </summary>
        static string Income(FamilyPhone family, int jaar, string bsn) => family.Data.Inkomens[jaar][bsn].ToEuroString();

        [Fact]
        public async Task The_tab_lists_each_allowance_with_its_yearly_amount_for_both_years_and_a_pull_reloads_it()
        {
            await using var family = await FamilyPhone.StartAsync(tabs: true);

            var screen = family.Screen;
            Assert.Contains("tab \"Toeslagen\" *", screen);
            await AssertListed(family, screen, Nu);

            // On a payment day after midnight the banner still names that day.
            await FamilyPhone.On(() => Task.FromResult(DateTimeService.Instance.Now = new DateTime(2025, 3, 20, 10, 0, 0)));
            // The pull comes after the clock change, so the reload sees the new time; "wait 1"
            // returns the screen afterwards.
            await Pull();
            Assert.Contains("20-03-2025", family.Execute("wait 1"));

            // The year button switches the list to 2023, with LA108 naming that year's last day
            // and amounts as of that day.
            screen = family.Tap("button \"2023\"");
            Assert.Contains(string.Format(Resources.LA108, "31-12-2023"), screen);
            await AssertListed(family, screen, EindVorigJaar);

            // 250 per month on the server becomes 3000 (250 × 12) in the list only after the pull,
            // which shows that the pull reloads from the server.
            family.Data.Zorgtoeslag.Single(p => p.Van.Year == 2023).Maandbedrag = 250;
            await Pull();
            Assert.Contains($"tap \"Zorgtoeslag / {3000.ToEuroString()}\"", family.Execute("wait 1"));

            Assert.Contains("tap \"Welkom in de app", family.Tap("tab \"Berichten\""));
        }

        [Fact]
        public async Task Health_care_and_child_budget_show_amount_incomes_children_and_the_monthly_schedule_with_its_popup()
        {
            await using var family = await FamilyPhone.StartAsync(tabs: true);

            // The tap text stops before the closing quote, so it matches the row whatever its
            // amount is.
            var zorg = family.Tap("tap \"Zorgtoeslag");
            Assert.Contains("Zorgtoeslag 2025", zorg);
            Assert.Contains((await Jaarbedrag(family, "zorgtoeslag", Nu)).ToEuroString() + "\n", zorg);
            Assert.Contains($"Koos De Vries\n   {Income(family, 2025, FamilyPhone.Koos)}\n   Sanne De Vries-Jansen\n   {Income(family, 2025, FamilyPhone.Sanne)}", zorg);

            // LA077 opens an explanation with LA067; "Begrepen" closes it onto the schedule, whose
            // first tappable item [1] is the monthly amount.
            Assert.Contains(Resources.LA067, family.Tap($"tap \"{Resources.LA077}\""));
            var maandbedrag = family.Data.Zorgtoeslag.Single(p => p.Van.Year == 2025).Maandbedrag;
            Assert.Contains($"[1] tap \"{maandbedrag}\"", family.Tap("button \"Begrepen\""));
            var popup = family.Tap($"tap \"{maandbedrag}\"");
            // The popup gives the period covering all of 2025 and the amount per month.
            Assert.Contains("-- popup --\n   01-01-2025 t/m 31-12-2025\n   € " + maandbedrag + " per maand", popup);
            family.Tap("button \"Sluiten\"");
            // Two backs lead out of the schedule and the overview, back to the list.
            family.Execute("back");
            family.Execute("back");

            var kgb = family.Tap("tap \"Kindgebonden budget");
            Assert.Contains((await Jaarbedrag(family, "kindgebondenbudget", Nu)).ToEuroString() + "\n", kgb);
            // The youngest child first.
            Assert.Contains("Daan De Vries\n   ******225\n   [4] tap \"\"\n   Emma De Vries\n   ******237", kgb);
        }

        [Fact]
        public async Task Rent_allowance_of_the_other_year_shows_the_dwelling_and_its_service_costs_counted()
        {
            await using var family = await FamilyPhone.StartAsync(tabs: true);
            // The year is chosen before the allowance is opened, so the overview shows 2023.
            family.Tap("button \"2023\"");

            var huur = family.Tap("tap \"Huurtoeslag");
            var periode = family.Data.Huurtoeslag.Single(p => p.Van.Year == 2023);
            Assert.Contains((await Jaarbedrag(family, "huurtoeslag", EindVorigJaar)).ToEuroString() + "\n", huur);
            // The address lines come straight from the server's data for the 2023 period.
            Assert.Contains($"{periode.Adres["straatEnHuisnrEnToevoeging"]}\n   {periode.Adres["postcodeEnWoonplaats"]}", huur);
            var toegepast = (JObject)periode.Huurlasten["toegepasteServicekosten"];
            // The service-costs row shows the total that was counted, not the total that was
            // given.
            Assert.Contains($"tap \"{Resources.LA363} / {((decimal)toegepast["totaal"]).ToEuroString()}\"", huur);

            var servicekosten = family.Tap($"tap \"{Resources.LA363}");
            var opgegeven = (JObject)periode.Huurlasten["opgegevenServicekosten"];
            // For each kind of cost, the page shows the amount given and the amount counted.
            foreach (var (soort, naam) in new[] { ("energie", "Energiekosten"), ("huismeester", "Huismeesterkosten") })
            {
                Assert.Contains($"{naam}\n   Opgegeven bedrag\n   {((decimal)opgegeven[soort]).ToEuroString()}\n   Meegeteld bedrag\n   {((decimal)toegepast[soort]).ToEuroString()}", servicekosten);
            }

            Assert.Contains("Huurtoeslag 2023", family.Tap("toolbar"));
        }

        [Fact]
        public async Task Childcare_shows_amount_children_providers_and_incomes_with_the_schedules_info_and_photo_pages()
        {
            await using var family = await FamilyPhone.StartAsync(tabs: true);

            var kot = family.Tap("tap \"Kinderopvangtoeslag");
            // Read directly so the test can also use the deeljaren part of the JSON.
            var klantbeeld = await family.Read($"kot?peildatum={Nu:yyyy-MM-dd}");
            Assert.Contains(((int)klantbeeld["burger"]["beschikking"]["jaarbedrag"]).ToEuroString() + "\n", kot);
            // The bracketed numbers are positions of tappable items on the screen: each child
            // lists its provider and its month overview.
            Assert.Contains("Daan De Vries\n   ******225\n   [3] tap \"Kinderdagverblijf De Boomhut\"\n   [4] tap \"Maandoverzicht 2025\"", kot);
            Assert.Contains("Emma De Vries\n   ******237\n   [7] tap \"BSO Het Speelkwartier\"", kot);
            Assert.Contains($"Koos De Vries\n   {Income(family, 2025, FamilyPhone.Koos)}\n   Sanne De Vries-Jansen\n   {Income(family, 2025, FamilyPhone.Sanne)}", kot);

            // The month amounts of the year, from the allowance's parts.
            var maandbedrag = (int)klantbeeld["burger"]["beschikking"]["deeljaren"].Single()["maandbedrag"];
            family.Tap($"tap \"{Resources.LA077}\"");
            // N0 in Dutch formatting, e.g. 1250 is shown as "1.250".
            Assert.Contains($"[1] tap \"{maandbedrag.ToString("N0", Nl)}\"", family.Tap("button \"Begrepen\""));
            family.Execute("back");

            // One child's schedule: hours and hourly rate of its care, the popup with the period.
            var opvang = family.Data.Opvang.Single(o => o.Kind == FamilyPhone.Daan && o.Op(Nu));
            var schema = family.TapAfter("Daan De Vries", "Maandoverzicht 2025");
            Assert.Contains(string.Format(Resources.LA022, "Daan De Vries"), schema);
            // The hourly rate is shown with three decimals, e.g. 9.4 as "9,400".
            Assert.Contains($"tap \"{opvang.Uurprijs.ToString("N3", Nl)}\"", schema);
            Assert.Contains($"01-01-2025 t/m 31-12-2025\n   {opvang.Uren} uur per maand, € {opvang.Uurprijs.ToString("N3", Nl)} per uur",
                family.Tap($"tap \"{opvang.Uren}\""));
            family.Tap("button \"Sluiten\"");
            family.Execute("back");

            var info = family.Tap("tap \"Kinderdagverblijf De Boomhut\"");
            Assert.Contains("-- popup --\n   Kinderdagverblijf De Boomhut\n   Dorpsstraat 12\n   Utrecht", info);
            // The popup also shows the provider's registry number after the label LA033.
            Assert.Contains($"{Resources.LA033} 123456789", info);
            family.Tap("button \"Sluiten\"");

            // The item with an empty label opens the page that shows KN026.
            Assert.Contains(Resources.KN026, family.Tap("tap \"\""));
        }
    }
}
