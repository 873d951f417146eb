/*
 * Deserialises KBD JSON into DTOs and passes them straight to the static mappers, with no backend.
 * The constructor sets the mock settings before each test. HuurDeeljaar and Huur build a
 * huurtoeslag klantbeeld with two dwellings and a gap between them.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Mappers;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using SELRANEX.Tests.BraroNix;
using Xunit;
using Resources = SELRANEX.Net.Resources.Resources;

namespace SELRANEX.Tests.Core
{
    /// <summary>
    /// The huur-, zorg-, kindgebonden budget and income klantbeelden as the backend sends them (KBD), mapped to
    /// the models the pages show.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class ToeslagMapperTests
    {
        public ToeslagMapperTests()
        {
            // Dates are shown in the settings' date format.
            GlobalAppSettings.Settings = new AppSettingsMock();
        }

        /// <summary>
        /// Each part year sends the declared service costs but no applied ones.
        /// </summary>
        static string HuurDeeljaar(string van, string tot, string straat) => $$"""
            { "datumIngang": "{{van}}", "datumEinde": "{{tot}}", "maandbedrag": 200, "adres": { "straatEnHuisnrEnToevoeging": "{{straat}}", "postcodeEnWoonplaats": "1234 AB Stad" },
              "huurlasten": { "rekenhuur": 700, "opgegevenServicekosten": { "energie": 10 } } }
            """;

        /// <summary>
        /// Laan 1 runs from March 1 to June 30 and Dijk 2 from September 1 to December 31, leaving
        /// July and August without a dwelling.
        /// </summary>
        static HuurtoeslagKlantbeeldDto Huur() => JsonConvert.DeserializeObject<HuurtoeslagKlantbeeldDto>($$"""
            { "klantbeeldHuurtoeslag": { "heeftMeldingenInBehandeling": false, "beschikking": { "jaarbedrag": 2400,
                "aanvrager": { "bsn": "100", "volledigeNaam": "JAN JANSEN" },
                "deeljaren": [ {{HuurDeeljaar("2024-03-01", "2024-06-30", "Laan 1")}}, {{HuurDeeljaar("2024-09-01", "2024-12-31", "Dijk 2")}} ] } } }
            """);

        [Fact]
        public void The_dwelling_shown_is_the_one_on_the_reference_date_else_the_next_else_the_last()
        {
            // June 30 is the last day of the first part year and still counts as inside it, so its
            // dwelling is shown with the title LA340.
            var op = HuurtoeslagKlantbeeldMapper.MapHuurtoeslagKlantbeeldModel(Huur(), new DateTime(2024, 6, 30)).HuurObject;
            Assert.Equal(("Laan 1", Resources.LA340), (op.StraatEnHuisnrEnToevoeging, op.HuurObjectTitle));

            // July 15 falls in the gap, so the next part year is shown, titled LA370 with its
            // start date in the app's date format.
            var ervoor = HuurtoeslagKlantbeeldMapper.MapHuurtoeslagKlantbeeldModel(Huur(), new DateTime(2024, 7, 15)).HuurObject;
            Assert.Equal(("Dijk 2", string.Format(Resources.LA370, new DateTime(2024, 9, 1).ToAppDateFormat())), (ervoor.StraatEnHuisnrEnToevoeging, ervoor.HuurObjectTitle));

            // After the last part year, the last dwelling is shown, titled LA369 with its end
            // date.
            var erna = HuurtoeslagKlantbeeldMapper.MapHuurtoeslagKlantbeeldModel(Huur(), new DateTime(2025, 1, 1)).HuurObject;
            Assert.Equal(("Dijk 2", string.Format(Resources.LA369, new DateTime(2024, 12, 31).ToAppDateFormat())), (erna.StraatEnHuisnrEnToevoeging, erna.HuurObjectTitle));

            // Service costs are shown only when both the declared and the applied ones came.
            Assert.Null(op.ServiceKosten);
        }

        [Fact]
        public void Monthly_amounts_of_following_part_years_merge_while_the_amount_stays_the_same()
        {
            // The first two part years adjoin at March 31 and April 1 with the same 120, so they
            // merge. The third starts on September 2, leaving September 1 uncovered, so it stays
            // separate despite the same amount. The fourth has 130.
            var zorg = ZorgtoeslagKlantbeeldMapper.MapZorgtoeslagKlantbeeldModel(JsonConvert.DeserializeObject<ZorgtoeslagKlantbeeldDto>("""
                { "klantbeeldZorgtoeslag": { "heeftMeldingenInBehandeling": true, "beschikking": { "jaarbedrag": 1500,
                    "aanvrager": { "bsn": "100", "volledigeNaam": "JAN JANSEN" },
                    "deeljaren": [ { "datumIngang": "2024-01-01", "datumEinde": "2024-03-31", "maandbedrag": 120 },
                                   { "datumIngang": "2024-04-01", "datumEinde": "2024-08-31", "maandbedrag": 120 },
                                   { "datumIngang": "2024-09-02", "datumEinde": "2024-10-31", "maandbedrag": 120 },
                                   { "datumIngang": "2024-11-01", "datumEinde": "2024-12-31", "maandbedrag": 130 } ] } } }
                """));

            Assert.Equal(new[]
                {
                    (new DateTime(2024, 1, 1), new DateTime(2024, 8, 31), 120),
                    (new DateTime(2024, 9, 2), new DateTime(2024, 10, 31), 120),
                    (new DateTime(2024, 11, 1), new DateTime(2024, 12, 31), 130),
                },
                zorg.Maandbedragen.Select(m => (m.StartDatum, m.EindDatum, m.Bedrag)));
            Assert.True(zorg.MeldingenInBehandeling);
            // No partner is sent, so none is set.
            Assert.Null(zorg.ToeslagPartnerOpPeildatum);
            // The applicant comes without an income, which is shown as the text LA104 instead of
            // an amount.
            Assert.Equal(Resources.LA104, zorg.Aanvrager.Inkomen);
        }

        [Fact]
        public void The_child_budget_lists_the_children_on_the_reference_date_with_their_birth_dates()
        {
            var kgb = KgbKlantbeeldMapper.MapKgbKlantbeeldModel(JsonConvert.DeserializeObject<KgbKlantbeeldDto>("""
                { "klantbeeldKindgebondenBudget": { "beschikking": { "jaarbedrag": 3000,
                    "aanvrager": { "bsn": "100", "volledigeNaam": "JAN JANSEN", "inkomen": 30000 },
                    "toeslagpartnerOpPeildatum": { "bsn": "101", "volledigeNaam": "PIET JANSEN" },
                    "kinderenOpPeildatum": [ { "bsn": "200", "volledigeNaam": "ANNA JANSEN", "geboortedatum": "2021-03-04" } ],
                    "deeljaren": [ { "datumIngang": "2024-01-01", "datumEinde": "2024-12-31", "maandbedrag": 250 } ] } } }
                """));

            var kind = Assert.Single(kgb.KinderenOpPeildatum);
            // The child's name is turned from capitals into capitalised words, and the birth date
            // is parsed from the ISO date.
            Assert.Equal(("200", "Anna Jansen", new DateTime(2021, 3, 4)), (kind.BSN, kind.VolledigeNaam, kind.Geboortedatum));
            // An income that is sent is shown as a euro string.
            Assert.Equal(30000.0.ToEuroString(), kgb.Aanvrager.Inkomen);
            Assert.Equal("Piet Jansen", kgb.ToeslagPartnerOpPeildatum.VolledigeNaam);
            Assert.Equal(250, Assert.Single(kgb.Maandbedragen).Bedrag);
        }

        [Fact]
        public void The_logged_in_citizen_is_taken_out_of_the_people_whose_income_is_shown()
        {
            // The logged-in bsn 100 comes from the parameters. The person with that bsn is taken
            // out of betrokkenenNietOpPeildatum, leaving only 102 there.
            var inkomens = InkomensMapper.MapInkomens(JsonConvert.DeserializeObject<InkomensModelDto>("""
                { "inkomens": { "parameters": { "bsn": "100" }, "heeftMeldingenInBehandeling": false,
                    "betrokkenenOpPeildatum": [ { "bsn": "101", "volledigeNaam": "PIET JANSEN", "inkomen": 20000 } ],
                    "betrokkenenNietOpPeildatum": [ { "bsn": "100", "volledigeNaam": "JAN JANSEN" }, { "bsn": "102", "volledigeNaam": "KEES DE VRIES" } ],
                    "jaarbedragen": { "zorgtoeslag": 1500 } } }
                """));

            Assert.Equal("100", inkomens.IngelogdeBurger.BSN);
            // That person came without an income, so the text LA104 is shown.
            Assert.Equal(Resources.LA104, inkomens.IngelogdeBurger.Inkomen);
            Assert.Equal(new[] { "101" }, inkomens.BetrokkenenOpPeildatum.Select(p => p.BSN));
            Assert.Equal(new[] { "102" }, inkomens.BetrokkenenNietOpPeildatum.Select(p => p.BSN));
            // Only zorgtoeslag has a yearly amount; the absent huurtoeslag stays null rather than
            // 0.
            Assert.Equal((1500, (int?)null), (inkomens.JaarbedragenToeslagen.Zorgtoeslag, inkomens.JaarbedragenToeslagen.Huurtoeslag));
        }
    }
}
