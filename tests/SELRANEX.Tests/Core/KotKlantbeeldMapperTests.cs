using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Mappers;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using SELRANEX.Net.Services.Data;
using SELRANEX.Tests.BraroNix;
using Xunit;

namespace SELRANEX.Tests.Core
{
    /// <summary>
    /// The KOT klantbeeld as the backend sends it (KBD /kot), mapped to the model the overview shows. Each new
    /// institution is looked up once at KOO for its registration dates.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class KotKlantbeeldMapperTests
    {
        static KotKlantbeeldDto Dto(string json) => JsonConvert.DeserializeObject<KotKlantbeeldDto>(json);

        static string Instelling(int uren) =>
            $$"""{ "idKoi": "111", "naam": "De Boomhut", "aantalUrenOpvang": {{uren}}, "uurprijs": 8.5, "soort": "Kindercentrum", "kinderopvangType": "Dagopvang" }""";

        static string Deeljaar(string van, string tot, int maandbedrag, int uren) => $$"""
            { "datumIngang": "{{van}}", "datumEinde": "{{tot}}", "maandbedrag": {{maandbedrag}},
              "lasten": [ { "kind": { "bsn": "200", "volledigeNaam": "ANNA JANSEN", "geboortedatum": "2021-03-04" }, "instellingen": [ {{Instelling(uren)}} ] } ] }
            """;

        static CoreSetup Koo() => new CoreSetup(new AppSettingsMock(), request =>
            CoreSetup.Json("""{ "idKoi": "111", "naam": "De Boomhut", "datumInschrijving": "2019-02-01" }"""));

        [Fact]
        public async Task Part_years_that_follow_each_other_unchanged_make_one_period_and_one_monthly_amount()
        {
            using var setup = Koo();
            // The first two part years adjoin and carry the same monthly amount of 500 and the
            // same 100 hours, so they merge into January to June. The third, with 600 and 120,
            // stays apart, both in the institution's part years and in the monthly amounts.
            var model = await KotKlantbeeldMapper.CreateKotKlantbeeldModel(Dto($$"""
                { "burger": { "bsn": "100", "volledigeNaam": "JAN JANSEN", "dagtaakTypes": [],
                  "kinderen": [ { "bsn": "200", "volledigeNaam": "ANNA JANSEN", "geboortedatum": "2021-03-04" } ],
                  "beschikking": { "jaarbedrag": 6600, "deeljaren": [
                    {{Deeljaar("2024-01-01", "2024-03-31", 500, 100)}},
                    {{Deeljaar("2024-04-01", "2024-06-30", 500, 100)}},
                    {{Deeljaar("2024-07-01", "2024-12-31", 600, 120)}} ] } } }
                """));

            // Child 200 appears both in kinderen and in every part year's lasten, yet ends up as
            // one child with one institution.
            var instelling = Assert.Single(Assert.Single(model.Burger.Beschikking.Kinderen).Instellingen);
            Assert.Equal(new[] { (new DateTime(2024, 1, 1), new DateTime(2024, 6, 30), 100), (new DateTime(2024, 7, 1), new DateTime(2024, 12, 31), 120) },
                instelling.Deeljaren.Select(d => (d.IngangsDatum, d.EindDatum, d.AantalUren)));
            Assert.Equal(new[] { (new DateTime(2024, 1, 1), new DateTime(2024, 6, 30), 500), (new DateTime(2024, 7, 1), new DateTime(2024, 12, 31), 600) },
                model.Burger.Beschikking.Maandbedragen.Select(m => (m.StartDatum, m.EindDatum, m.Bedrag)));

            // One KOO lookup for the institution; its registration dates come from there, an open end as MaxValue.
            Assert.Single(setup.Requests, r => r.Contains("/instellingen/111"));
            Assert.Equal(new DateTime(2019, 2, 1), instelling.DatumInschrijving);
            Assert.Equal(DateTime.MaxValue, instelling.DatumUitschrijving);
            // The kind of institution is read from the klantbeeld's soort field; the KOO reply
            // carries none.
            Assert.Equal(InstellingSoort.Kindercentrum, instelling.InstellingSoort);
        }

        [Fact]
        public async Task Partners_of_every_part_year_are_listed_once_with_their_target_group_and_day_tasks()
        {
            using var setup = Koo();
            var model = await KotKlantbeeldMapper.CreateKotKlantbeeldModel(Dto("""
                { "burger": { "bsn": "100", "volledigeNaam": "JAN JANSEN", "doelgroepType": 10, "dagtaakTypes": [ 1, 4 ],
                  "toeslagpartner": { "bsn": "101", "volledigeNaam": "PIET JANSEN", "dagtaakTypes": [ 2 ] },
                  "beschikking": { "jaarbedrag": 0, "deeljaren": [
                    { "datumIngang": "2024-01-01", "datumEinde": "2024-05-31", "maandbedrag": 0, "lasten": [],
                      "toeslagpartner": { "bsn": "101", "volledigeNaam": "PIET JANSEN", "dagtaakTypes": [] } },
                    { "datumIngang": "2024-06-01", "datumEinde": "2024-12-31", "maandbedrag": 0, "lasten": [],
                      "toeslagpartner": { "bsn": "102", "volledigeNaam": "KEES DE VRIES", "doelgroepType": 6, "dagtaakTypes": [ 5 ] } } ] } } }
                """));

            var burger = model.Burger;
            // Only one of the burger's two day-task codes comes through as a DagtaakType.
            Assert.Equal(DoelgroepType.TrajectNaarWerkViaUwv, burger.DoelgroepType);
            Assert.Equal(new[] { DagtaakType.Loondienst }, burger.DagtaakTypes);
            Assert.Equal(new[] { DagtaakType.Onderneming }, burger.ToeslagPartner.DagtaakTypes);

            // Partners are gathered after the burger, from the top-level partner and from each
            // part year's partner. 101 appears twice but is listed once, and the entry at index 1
            // is the very object held in burger.ToeslagPartner.
            Assert.Equal(new[] { "100", "101", "102" }, burger.Beschikking.ToeslagPartners.Select(p => p.BSN));
            Assert.Same(burger.ToeslagPartner, burger.Beschikking.ToeslagPartners[1]);
            var partnerInDeeljaar = burger.Beschikking.ToeslagPartners[2];
            // Names arrive in capitals and are shown with each word capitalised, including "De".
            Assert.Equal("Kees De Vries", partnerInDeeljaar.VolledigeNaam);
            Assert.Equal(DoelgroepType.Opleiding, partnerInDeeljaar.DoelgroepType);
            Assert.Equal(new[] { DagtaakType.OverigWerk }, partnerInDeeljaar.DagtaakTypes);
        }

        [Fact]
        public async Task A_child_found_only_in_the_lasten_is_added_with_its_care()
        {
            using var setup = Koo();
            // The burger lists only child 300, while the part year's lasten hold child 200 with
            // care at institution 111.
            var model = await KotKlantbeeldMapper.CreateKotKlantbeeldModel(Dto($$"""
                { "burger": { "bsn": "100", "volledigeNaam": "JAN JANSEN", "dagtaakTypes": [],
                  "kinderen": [ { "bsn": "300", "volledigeNaam": "BOB JANSEN", "geboortedatum": "2023-08-09" } ],
                  "beschikking": { "jaarbedrag": 0, "deeljaren": [ {{Deeljaar("2024-01-01", "2024-12-31", 300, 80)}} ] } } }
                """));

            var kinderen = model.Burger.Beschikking.Kinderen;
            // Children from kinderen come first, without institutions. The child found only in the
            // lasten is appended with its birth date and its institution's part year of 80 hours.
            Assert.Equal(new[] { "300", "200" }, kinderen.Select(k => k.BSN));
            Assert.Empty(kinderen[0].Instellingen);
            Assert.Equal(new DateTime(2021, 3, 4), kinderen[1].Geboortedatum);
            Assert.Equal(80, Assert.Single(Assert.Single(kinderen[1].Instellingen).Deeljaren).AantalUren);
        }

        [Fact]
        public async Task An_unreadable_birth_date_makes_the_klantbeeld_incomplete()
        {
            using var setup = Koo();
            // A birth date that does not parse as a date throws IncompleteKlantbeeldException
            // instead of giving a model.
            await Assert.ThrowsAsync<IncompleteKlantbeeldException>(() => KotKlantbeeldMapper.CreateKotKlantbeeldModel(Dto("""
                { "burger": { "bsn": "100", "volledigeNaam": "JAN JANSEN", "dagtaakTypes": [],
                  "kinderen": [ { "bsn": "300", "volledigeNaam": "BOB JANSEN", "geboortedatum": "onbekend" } ],
                  "beschikking": { "jaarbedrag": 0, "deeljaren": [] } } }
                """)));
            // The same holds for a child found only in the lasten; the Replace empties that
            // child's birth date in the template.
            await Assert.ThrowsAsync<IncompleteKlantbeeldException>(() => KotKlantbeeldMapper.CreateKotKlantbeeldModel(Dto($$"""
                { "burger": { "bsn": "100", "volledigeNaam": "JAN JANSEN", "dagtaakTypes": [],
                  "beschikking": { "jaarbedrag": 0, "deeljaren": [ {{Deeljaar("2024-01-01", "2024-12-31", 300, 80).Replace("2021-03-04", "")}} ] } } }
                """)));
        }
    }
}
