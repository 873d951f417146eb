/*
 * Calls the calculation statics directly on models built by two helpers. Deeljaar makes a part
 * year with 62 hours and a rate of 8.5 unless other values are given. Instelling puts the given
 * part years into one institution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Services.Klantbeeld;
using Xunit;

namespace SELRANEX.Tests.Core
{
    /// <summary>
    /// How the hours of the klantbeeld are spread over the months (DeeljaarCalculator), and which months the
    /// comparison with the hours the childcare reported may change (KooDifferenceLogic).
    /// </summary>
    public class KooCalculationTests
    {
        static KotKlantbeeldInstellingDeeljaarModel Deeljaar(DateTime van, DateTime tot, int uren = 62, double uurtarief = 8.5) =>
            new KotKlantbeeldInstellingDeeljaarModel { IngangsDatum = van, EindDatum = tot, AantalUren = uren, Uurtarief = uurtarief };

        static KotKlantbeeldInstellingModel Instelling(params KotKlantbeeldInstellingDeeljaarModel[] deeljaren)
        {
            var instelling = new KotKlantbeeldInstellingModel();
            instelling.Deeljaren.AddRange(deeljaren);
            return instelling;
        }

        [Fact]
        public void A_part_year_spreads_its_hours_over_the_months_by_the_share_of_days_it_covers()
        {
            // January 16 to 31 is 16 of January's 31 days, so January gets 62 × 16 / 31 = 32
            // hours, while the full months February and March each get the whole 62.
            var deeljaar = Deeljaar(new DateTime(2024, 1, 16), new DateTime(2024, 3, 31));

            var uren = DeeljaarCalculator.GetEffectiveHoursInMonthsFromDeeljaar(deeljaar, 2024);

            Assert.Equal(new[] { Month.Januari, Month.Februari, Month.Maart }, uren.Keys.OrderBy(m => m));
            Assert.Equal(32, uren[Month.Januari], 6);
            Assert.Equal(62, uren[Month.Februari], 6);
            // The conversion runs the other way: 32 effective hours divided by 16/31 of January
            // give back the nominal 62.
            Assert.Equal(62, DeeljaarCalculator.ConvertEffectiveHoursToNominalHours(32, deeljaar, 1, 2024), 6);
        }

        [Fact]
        public void Part_years_that_share_a_month_add_up_in_it()
        {
            var uren = DeeljaarCalculator.GetEffectiveHoursInMonthsFromDeeljaren(new List<KotKlantbeeldInstellingDeeljaarModel>
            {
                Deeljaar(new DateTime(2024, 1, 1), new DateTime(2024, 1, 15), uren: 31),
                Deeljaar(new DateTime(2024, 1, 16), new DateTime(2024, 2, 29)),
            }, 2024);

            Assert.Equal(new[] { Month.Januari, Month.Februari }, uren.Keys.OrderBy(m => m));
            // January sums 31 × 15 / 31 = 15 from the first part year and 62 × 16 / 31 = 32 from
            // the second. February, which lies wholly in the second part year, gets 62.
            Assert.Equal(15 + 32, uren[Month.Januari], 6);
        }

        [Fact]
        public void A_month_is_full_only_when_every_day_lies_in_a_part_year_with_hours_and_a_rate()
        {
            var aaneengesloten = Instelling(Deeljaar(new DateTime(2024, 1, 1), new DateTime(2024, 1, 15)), Deeljaar(new DateTime(2024, 1, 16), new DateTime(2024, 12, 31)));
            var gat = Instelling(Deeljaar(new DateTime(2024, 1, 1), new DateTime(2024, 1, 15)), Deeljaar(new DateTime(2024, 1, 17), new DateTime(2024, 12, 31)));
            var zonderUren = Instelling(Deeljaar(new DateTime(2024, 1, 1), new DateTime(2024, 1, 15)), Deeljaar(new DateTime(2024, 1, 16), new DateTime(2024, 12, 31), uren: 0));

            // Only the first institution covers every January day. The second misses January 16,
            // the third has 0 hours from that day on, and passing no institution at all also gives
            // false.
            Assert.True(KooDifferenceLogic.IsFullMonthInKlantbeeld(1, 2024, aaneengesloten));
            Assert.False(KooDifferenceLogic.IsFullMonthInKlantbeeld(1, 2024, gat));
            Assert.False(KooDifferenceLogic.IsFullMonthInKlantbeeld(1, 2024, zonderUren));
            Assert.False(KooDifferenceLogic.IsFullMonthInKlantbeeld(1, 2024, null));
        }

        [Fact]
        public void A_gap_inside_the_span_of_the_part_years_is_a_temporary_stop()
        {
            var instelling = Instelling(Deeljaar(new DateTime(2024, 1, 1), new DateTime(2024, 3, 10)), Deeljaar(new DateTime(2024, 3, 20), new DateTime(2024, 12, 31)));
            var vanafApril = Instelling(Deeljaar(new DateTime(2024, 4, 1), new DateTime(2024, 12, 31)));

            // March 11 to 19 lies between the start of the first part year and the end of the
            // last, so March has a stop. June lies wholly inside a part year. For vanafApril,
            // March comes before its first part year and so lies outside the span.
            Assert.True(KooDifferenceLogic.BevatKlantbeeldTijdelijkeStopVoorMaand(3, 2024, instelling));
            Assert.False(KooDifferenceLogic.BevatKlantbeeldTijdelijkeStopVoorMaand(6, 2024, instelling));
            Assert.False(KooDifferenceLogic.BevatKlantbeeldTijdelijkeStopVoorMaand(3, 2024, vanafApril));
        }

        [Fact]
        public void An_hourly_rate_from_the_childcare_counts_from_above_zero_up_to_below_one_hundred_zero_only_for_a_definitive_stop()
        {
            // Both checks take a nullable rate. Null is not valid, and the upper bound 100 is
            // excluded in both, while 0 is accepted only for a definitive stop.
            Assert.Equal(new[] { false, true, true, false, false },
                new double?[] { 0, 0.01, 99.99, 100, null }.Select(KooDifferenceLogic.IsUurTariefValid));
            Assert.Equal(new[] { true, true, false },
                new double?[] { 0, 99.99, 100 }.Select(KooDifferenceLogic.IsUurTariefValidForDefinitieveStop));
        }
    }
}
