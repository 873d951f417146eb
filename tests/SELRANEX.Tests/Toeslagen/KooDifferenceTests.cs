/*
 * Builds a KooDifferenceYearTable from the hours a provider reported per month and the hours in
 * the klantbeeld per month, then checks each month's difference and flags and which months
 * KooDifferenceLogic treats as valid differences. Before each test the constructor sets a global
 * settings object (year 2023) and a klantbeeld singleton holding one child with one provider. The
 * fixture constants link that child and provider to the table's arguments. The shared collection
 * keeps xUnit from running these tests in parallel with other tests that change the same
 * singletons.
 */
using System.Collections.Generic;
using System.Linq;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Klantbeeld;
using SELRANEX.Tests.BraroNix;
using Xunit;

namespace SELRANEX.Tests.Toeslagen
{
    /// <summary>
    /// Which months show a difference between the hours in the childcare allowance (klantbeeld) and
    /// the hours the childcare reported (KooDifferenceYearTable, KooDifferenceLogic).
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class KooDifferenceTests
    {
        /// <summary>
        /// The child's BSN; it is also the table's last constructor argument, so the table and the
        /// klantbeeld refer to the same child.
        /// </summary>
        const string Bsn = "123456782";
        /// <summary>
        /// Used both as the klantbeeld provider's Id and as the reported provider's IdKoi, which
        /// ties the two sources together.
        /// </summary>
        const string KooId = "111222333";

        public KooDifferenceTests()
        {
            GlobalAppSettings.Settings = new AppSettingsMock { ChosenYear = 2023 };
            // The provider is a day-care centre in the child's klantbeeld.
            var instelling = new KotKlantbeeldInstellingModel { Id = KooId, Naam = "De Opvang", InstellingSoort = InstellingSoort.Kindercentrum };
            KotKlantbeeldService.Instance.KotKlantbeeld = new KotKlantbeeldModel
            {
                Burger = new KotKlantbeeldBurgerModel
                {
                    Beschikking = new KotKlantbeeldBeschikkingModel
                    {
                        Kinderen = { new KotKlantbeeldKindModel { BSN = Bsn, Instellingen = { instelling } } }
                    }
                }
            };
        }

        /// <summary>
        /// Only the listed months end up in Jaaroverzicht, so leaving out a month makes the
        /// provider's hours for it missing (February in the second test). The hourly rate is the
        /// same for every month.
        /// </summary>
        static KOInstelling Koo(params (int maand, double uren)[] maanden) => new KOInstelling
        {
            IdKoi = KooId,
            Jaaroverzicht = maanden.Select(m => new MaandGegevens { Maandnummer = m.maand, AfgenomenOpvanguren = m.uren, GemiddeldUurtarief = 8.5 }).ToList()
        };

        /// <summary>
        /// ToDictionary throws on a repeated month, so each month may appear once.
        /// </summary>
        static Dictionary<Month, double> Klantbeeld(params (Month maand, double uren)[] maanden) => maanden.ToDictionary(m => m.maand, m => m.uren);

        [Fact]
        public void Only_received_months_are_compared_and_a_difference_counts_from_one_hour()
        {
            // Traced: February 100.5 against 100 gives 0.5, below the threshold; March 90 against
            // 100 gives 10; April 50 against 100 lies after reported month 3, so it has no
            // difference. Only March remains.
            var table = new KooDifferenceYearTable(
                Koo((1, 100), (2, 100.5), (3, 90), (4, 50)),
                Klantbeeld((Month.Januari, 100), (Month.Februari, 100), (Month.Maart, 100), (Month.April, 100)),
                laatstOntvangenMaandnummer: 3, Bsn);

            Assert.Equal(0.5, table.Months.Single(m => m.Month == Month.Februari).RoundedDifference);
            Assert.False(table.Months.Single(m => m.Month == Month.Februari).IsDifferenceAboveThreshold);
            Assert.Equal(10, table.Months.Single(m => m.Month == Month.Maart).RoundedDifference);
            // April lies after the last month the childcare reported.
            Assert.False(table.Months.Single(m => m.Month == Month.April).HasDifference);
            Assert.Equal(new[] { Month.Maart }, KooDifferenceLogic.GetMonthsWithValidDifferences(table).Select(m => m.Month));
            Assert.True(KooDifferenceLogic.TableContainsValidDifferences(table));
            Assert.False(table.HasMissingKooHoursInOneOfTheMonths || table.HasOutOfBoundsKooHoursInOneOfTheMonths);
        }

        [Fact]
        public void Missing_or_impossible_hours_from_the_childcare_count_as_zero_against_the_klantbeeld()
        {
            // Traced: January's 1000 hours are out of bounds and count as 0, so the difference is
            // the klantbeeld's 80. February is absent, so it is missing and gives 60. March is 40
            // against 40, with no difference.
            var table = new KooDifferenceYearTable(
                Koo((1, 1000), (3, 40)),
                Klantbeeld((Month.Januari, 80), (Month.Februari, 60), (Month.Maart, 40)),
                laatstOntvangenMaandnummer: 3, Bsn);

            var januari = table.Months.Single(m => m.Month == Month.Januari);
            var februari = table.Months.Single(m => m.Month == Month.Februari);
            Assert.True(januari.IsKooHoursOutOfBounds);
            Assert.Equal(80, januari.RoundedDifference);
            Assert.True(februari.IsKooHoursMissing);
            Assert.Equal(60, februari.RoundedDifference);
            Assert.True(table.HasMissingKooHoursInOneOfTheMonths && table.HasOutOfBoundsKooHoursInOneOfTheMonths);
            Assert.Equal(new[] { Month.Januari, Month.Februari }, KooDifferenceLogic.GetMonthsWithValidDifferences(table).Select(m => m.Month));
        }
    }
}
