/*
 * Walks the family phone through the childcare allowance for 2023, comparing the contract hours
 * with the hours the providers reported. It then takes over the reported hours for the one month
 * that differs. Expected texts are built from the phone's own scenario data (family.Data), and
 * Lane renders a column as the screen prints it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT;
using SELRANEX.Tests.BraroNix;
using SELRANEX.Tests.View;
using Xunit;

namespace SELRANEX.Tests.Toeslagen
{
    /// <summary>
    /// The hours the childcare providers reported (MPO) beside those of the childcare allowance, and the
    /// advice on a month where they differ, on the phone with the family scenario (MPO pilot year 2023).
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class AfgenomenOpvangTests
    {
        const string Boomhut = "Kinderdagverblijf De Boomhut", Speelkwartier = "BSO Het Speelkwartier";

        /// <summary>
        /// Example: Lane("X", m =&gt; 5, 2) gives "X\n   5\n   5\n", the title followed by one
        /// indented line for each month from 1 to maanden.
        /// </summary>
        static string Lane(string title, Func<int, int> uren, int maanden) =>
            title + "\n" + string.Concat(Enumerable.Range(1, maanden).Select(m => $"   {uren(m)}\n"));

        /// <summary>
        /// Reads the view model on top of the phone's navigation; Single fails unless exactly one
        /// current provider has that name.
        /// </summary>
        static InstellingViewModel Instelling(string naam) =>
            ((KotOverzichtViewModel)FamilyPhone.Top()).Kinderen.SelectMany(k => k.ActueleInstellingen).Single(i => i.Naam == naam);

        [Fact]
        public async Task A_month_the_provider_reported_other_hours_is_shown_and_taking_its_hours_over_sends_the_change_for_that_month()
        {
            await using var family = await FamilyPhone.StartAsync(tabs: true);
            family.Tap("button \"2023\"");

            var kot = family.Tap("tap \"Kinderopvangtoeslag");
            // Both providers are listed with the LA278 suffix and are flagged as having new
            // reported hours.
            Assert.Contains($"tap \"{Boomhut} / {Resources.LA278}\"", kot);
            Assert.Contains($"tap \"{Speelkwartier} / {Resources.LA278}\"", kot);
            Assert.True(Instelling(Boomhut).HasNewKooAfgenomenOpvang && Instelling(Speelkwartier).HasNewKooAfgenomenOpvang);

            // Daan's single deviation, the contract in force on the first of that month, and the
            // last reported month of 2023 drive every expected value below.
            var afwijking = family.Data.Mpo.Afwijkingen.Single(a => a.Kind == FamilyPhone.Daan);
            var contract = family.Data.Opvang.Single(o => o.Kind == FamilyPhone.Daan && o.Op(new DateTime(2023, afwijking.Maand, 1)));
            var laatsteMaand = family.Data.Mpo.LaatsteMaand[2023];
            family.Tap(Boomhut);
            var jaar = family.Tap("button \"Begrepen\"");
            Assert.Contains(string.Format(Resources.LA022, "Daan De Vries"), jaar);
            Assert.Contains(Lane(Resources.LA276, m => contract.Uren, 12), jaar);
            // The reported column runs only up to laatsteMaand and differs from the contract only
            // in the deviation month; the difference column is zero elsewhere.
            Assert.Contains(Lane(Resources.LA277, m => m == afwijking.Maand ? afwijking.Uren : contract.Uren, laatsteMaand), jaar);
            Assert.Contains(Lane(Resources.LA278, m => m == afwijking.Maand ? afwijking.Uren - contract.Uren : 0, laatsteMaand), jaar);
            Assert.Contains(string.Format(Resources.LA297, "november"), jaar);

            // Only the month with a difference is offered; Next needs a choice.
            var maanden = family.Tap($"button \"{Resources.KN042}\"");
            // Only one month is offered before the button: March, with the difference in hours.
            Assert.Contains($"[1] tap \"Maart / {Resources.LA278} {afwijking.Uren - contract.Uren}\"\n   [2] button", maanden);
            Assert.Contains("Kies een antwoord.", family.Tap("button \"Volgende\""));
            family.Tap("Maart");
            var uren = family.Tap("button \"Volgende\"");
            Assert.Contains($"tap \"{Resources.LA276}: {contract.Uren}\"", uren);
            Assert.Contains($"tap \"{Resources.LA277}: {afwijking.Uren}\"", uren);

            // Choosing the reported hours and confirming with LA310 leads to the summary.
            family.Tap(Resources.LA277);
            Assert.Contains("voor maart overnemen?", family.Tap("button \"Volgende\""));
            family.Tap(Resources.LA310);
            var summary = family.Tap("button \"Volgende\"");
            Assert.Contains(string.Format(Resources.LA149, "Daan De Vries"), summary);
            // The summary covers March alone, from the 1st to the 31st, with the reported hours.
            Assert.Contains($"01-03-2023\n   Einddatum\n   31-03-2023\n   Uren per maand\n   {afwijking.Uren}", summary);

            Assert.Contains(Resources.LA262, family.Tap("button \"Versturen\""));
            // Sending adds a March-only contract for Daan with the reported hours and keeps the
            // contract's hourly rate.
            var maart = family.Data.Opvang.Single(o => o.Kind == FamilyPhone.Daan && o.Van == new DateTime(2023, 3, 1));
            Assert.Equal((new DateTime(2023, 3, 31), afwijking.Uren, contract.Uurprijs), (maart.Tot, maart.Uren, maart.Uurprijs));

            family.Tap("button \"Nee\"");
            // Waits for the overview with IN030 to show again after the dialog is closed.
            kot = family.WaitFor(Resources.IN030, 5);
            // The March hours now agree; the yearly overview that was seen is marked read.
            Assert.Contains($"tap \"{Boomhut}\"", kot);
            Assert.Contains($"tap \"{Speelkwartier} / {Resources.LA278}\"", kot);
            // Only Boomhut loses its flag and its LA278 suffix; Speelkwartier keeps both.
            Assert.True(!Instelling(Boomhut).HasNewKooAfgenomenOpvang && Instelling(Speelkwartier).HasNewKooAfgenomenOpvang);
        }
    }
}
