using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Backend.ApiModel.PVA;
using SELRANEX.Net.View.ViewModels.Toeslagen;
using SELRANEX.Net.View.ViewModels.Toeslagen.Huurtoeslag;
using SELRANEX.Net.View.ViewModels.Toeslagen.KGB;
using SELRANEX.Tests.BraroNix;
using SELRANEX.Tests.Core;
using Xunit;

namespace SELRANEX.Tests.Toeslagen
{
    /// <summary>
    /// The allowance overviews show the figures the backend's klantbeelden (KBD) hold: the list of all
    /// allowances with their yearly amounts and the year switch, the rent allowance and the child budget.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class OverzichtTests
    {
        static readonly int Jaar = DateTimeService.Instance.Now.Year;

        static string Persoon(string bsn, string naam, int? inkomen = null) =>
            $$"""{ "bsn": "{{bsn}}", "volledigeNaam": "{{naam}}" {{(inkomen == null ? "" : $", \"inkomen\": {inkomen}")}} }""";

        static HttpResponseMessage Answer(HttpRequestMessage request, int zorgtoeslagVorigJaar = 1200)
        {
            var path = request.RequestUri.AbsolutePath;
            var vorigJaar = request.RequestUri.Query.Contains($"{Jaar - 1}-12-31");
            if (path.EndsWith("/ontvangentoeslagen"))
                return CoreSetup.Json($$"""
                    { "burgerToeslagenInfo": { "heeftMeldingenInBehandeling": false, "isMedebewonerBijHuurtoeslag": false,
                      "afgenomenToeslagen": { "heeftZorgtoeslag": true, "heeftHuurtoeslag": {{(vorigJaar ? "false" : "true")}},
                                              "heeftKinderopvangtoeslag": false, "heeftKindgebondenBudget": false } } }
                    """);
            if (path.EndsWith("/zorgtoeslag"))
                return CoreSetup.Json($$"""
                    { "klantbeeldZorgtoeslag": { "heeftMeldingenInBehandeling": false, "beschikking": { "jaarbedrag": {{(vorigJaar ? zorgtoeslagVorigJaar : 1500)}},
                      "aanvrager": {{Persoon("100", "JAN JANSEN", 30000)}},
                      "deeljaren": [ { "datumIngang": "{{Jaar}}-01-01", "datumEinde": "{{Jaar}}-12-31", "maandbedrag": 125 } ] } } }
                    """);
            if (path.EndsWith("/huurtoeslag"))
                return CoreSetup.Json($$"""
                    { "klantbeeldHuurtoeslag": { "heeftMeldingenInBehandeling": true, "beschikking": { "jaarbedrag": 2400,
                      "aanvrager": {{Persoon("100", "JAN JANSEN", 30000)}},
                      "medebewonersOpPeildatum": [ {{Persoon("300", "KEES BAKKER", 12000)}} ],
                      "deeljaren": [ { "datumIngang": "{{Jaar}}-01-01", "datumEinde": "{{Jaar}}-12-31", "maandbedrag": 200,
                        "adres": { "straatEnHuisnrEnToevoeging": "Laan 1", "postcodeEnWoonplaats": "1234 AB Stad" },
                        "huurlasten": { "rekenhuur": 700, "kaleHuur": 650,
                          "opgegevenServicekosten": { "energie": 40, "schoonmaak": 20 },
                          "toegepasteServicekosten": { "energie": 0, "schoonmaak": 15, "totaal": 15 } } } ] } } }
                    """);
            if (path.EndsWith("/kindgebondenbudget"))
                return CoreSetup.Json($$"""
                    { "klantbeeldKindgebondenBudget": { "beschikking": { "jaarbedrag": 3000,
                      "aanvrager": {{Persoon("100", "JAN JANSEN", 30000)}},
                      "kinderenOpPeildatum": [ { "bsn": "200000001", "volledigeNaam": "ANNA JANSEN", "geboortedatum": "2020-03-04" },
                                               { "bsn": "200000002", "volledigeNaam": "BOB JANSEN", "geboortedatum": "2022-05-06" } ],
                      "deeljaren": [ { "datumIngang": "{{Jaar}}-01-01", "datumEinde": "{{Jaar}}-12-31", "maandbedrag": 250 } ] } } }
                    """);
            return new HttpResponseMessage(HttpStatusCode.NotFound);
        }

        static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++) await Task.Delay(25);
            Assert.True(done());
        }

        [Fact]
        public async Task All_allowances_of_the_chosen_year_are_listed_with_their_yearly_amount()
        {
            using var setup = new CoreSetup(new AppSettingsMock
            {
                ParametersVoorApp = new NamedParametersVoorApp { SelranexStartYear = Jaar - 1, SelranexEndYear = Jaar }
            }, request => Answer(request));
            var vm = new ToeslagenOverzichtViewModel();

            vm.RefreshCommand.Execute(null);
            await Until(() => vm.HasLoadedForFirstTime);

            Assert.True(vm.ShowYearSelector);
            Assert.Equal((Jaar - 1, Jaar, 1), (vm.FirstYear, vm.LastYear, vm.SelectedSegment));
            Assert.Equal(new[] { ("Zorgtoeslag", 1500.ToEuroString()), ("Huurtoeslag", 2400.ToEuroString()) },
                vm.OntvangenToeslagen.Select(t => (t.Title, t.SubTitle)));
            Assert.Contains($"peildatum={DateTimeService.Instance.Now:yyyy-MM-dd}", setup.Requests.First(r => r.Contains("ontvangentoeslagen")));

            // The other year: its reference date is 31 December, and its allowances are listed.
            vm.SelectSegmentCommand.Execute(Jaar - 1);
            Assert.Equal(0, vm.SelectedSegment);
            vm.RefreshCommand.Execute(null);
            await Until(() => !vm.IsBusy && vm.OntvangenToeslagen.Count == 1);
            Assert.Equal(("Zorgtoeslag", 1200.ToEuroString()), (vm.OntvangenToeslagen[0].Title, vm.OntvangenToeslagen[0].SubTitle));
            Assert.Equal(Jaar - 1, GlobalAppSettings.Settings.ChosenYear);
            Assert.True(vm.ShowDifferentYearMessage);
        }

        [Fact]
        public async Task The_rent_allowance_shows_its_amount_the_incomes_counted_the_dwelling_and_its_service_costs()
        {
            using var setup = new CoreSetup(new AppSettingsMock { ChosenYear = Jaar }, request => Answer(request));
            var vm = new HuurtoeslagOverzichtViewModel(DateTimeService.Instance.Now);

            vm.OnAppearing();
            await Until(() => vm.HasLoadedForFirstTime);

            Assert.Equal((2400, true), (vm.Totaalbedrag, vm.HasOpenstaandeMeldingen));
            Assert.Equal(new[] { ("JAN JANSEN".ToNameCase(), 30000.0.ToEuroString()), ("KEES BAKKER".ToNameCase(), 12000.0.ToEuroString()) },
                vm.Personen.Select(p => (p.VolledigeNaam, p.Inkomen)));
            Assert.Equal(("Laan 1", "1234 AB Stad"), (vm.HuurObject.StraatEnHuisnrEnToevoeging, vm.HuurObject.PostcodeEnWoonplaats));
            Assert.Equal(15m.ToEuroString(), vm.ServiceKosten);

            var servicekosten = new ServiceKostenInfoViewModel(vm.HuurObject.ServiceKosten).Servicekosten;
            Assert.Equal(new[] { ("Energiekosten", 40m.ToEuroString(), 0m.ToEuroString()), ("Schoonmaakkosten", 20m.ToEuroString(), 15m.ToEuroString()) },
                servicekosten.Select(s => (s.TypeName, s.OpgegevenBedrag, s.ToegepastBedrag)));
        }

        [Fact]
        public async Task The_child_budget_shows_its_amount_and_the_children_youngest_first()
        {
            using var setup = new CoreSetup(new AppSettingsMock { ChosenYear = Jaar }, request => Answer(request));
            var vm = new KgbOverzichtViewModel(DateTimeService.Instance.Now);

            vm.RefreshCommand.Execute(null);
            await Until(() => vm.HasLoadedForFirstTime);

            Assert.Equal(3000, vm.Totaalbedrag);
            Assert.Equal(new[] { ("BOB JANSEN".ToNameCase(), "******002"), ("ANNA JANSEN".ToNameCase(), "******001") }, vm.Kinderen.Select(k => (k.VolledigeNaam, k.StarredBSN)));
            Assert.Equal(new[] { "JAN JANSEN".ToNameCase() }, vm.Personen.Select(p => p.VolledigeNaam));
            Assert.Equal($"{Toeslag.KindgebondenBudget.ToString().CamelCaseToSentenceCase()} {Jaar}", vm.PageTitle);
        }
    }
}
