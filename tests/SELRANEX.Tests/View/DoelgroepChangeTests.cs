/*
 * Drives one partner change from start to end on the scripted phone through FamilyPhone. The
 * partner's course ends, she starts day tasks as an employee, and her new income is entered. The
 * test then checks the summary, the Meldingen the server received in order, and the partner data
 * the server stored.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Tests.BraroNix;
using Xunit;

namespace SELRANEX.Tests.View
{
    /// <summary>
    /// The partner's course stops and she starts working, with a new income.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class DoelgroepChangeTests
    {
        [Fact]
        public async Task The_partner_stops_her_course_and_starts_working_with_a_new_income()
        {
            await using var family = await FamilyPhone.StartAsync();
            // TapAfter taps the first change button below the Resources.LA040 heading, so a change
            // button higher up on the screen is not hit.
            family.TapAfter(Resources.LA040, "button \"Wijzigen\"");

            // The end date lies in the chosen year: an earlier date is not taken.
            Assert.Contains("date 01-01-2025", family.PickDate("date", new DateTime(2024, 4, 30)));
            // The earlier pick was raised to the first day of the chosen year, so the real end
            // date is picked again.
            family.PickDate("date", new DateTime(2025, 4, 30));
            family.Tap("button \"Volgende\"");
            family.Tap("\"Ja\"");
            // The next question is formatted with the partner's full name, which shows the flow
            // has moved on to the start of work.
            Assert.Contains(string.Format(Resources.LA177, "Sanne De Vries-Jansen"), family.Tap("button \"Volgende\""));
            // Work starts the day after the course ends, and the stored DagtakenVan checks this
            // below.
            family.PickDate("date", new DateTime(2025, 5, 1));
            family.Tap("button \"Volgende\"");
            family.Tap(string.Format(Resources.LA155, "Sanne De Vries-Jansen"));
            Assert.Contains(string.Format(Resources.LA008, "Sanne De Vries-Jansen", 2025), family.Tap("button \"Volgende\""));
            family.Type("entry", "25000");

            // The summary has to show the end date, the day-task text for the partner and the
            // 25000 amount formatted as euros.
            var summary = family.Tap("button \"Volgende\"");
            Assert.Contains(Resources.LA198, summary);
            Assert.Contains("30-04-2025", summary);
            Assert.Contains(string.Format(Resources.LA182, "Sanne De Vries-Jansen"), summary);
            Assert.Contains(25000.ToEuroString(), summary);

            Assert.Contains(Resources.LA262, family.Tap("button \"Versturen\""));
            // The server must get exactly three Meldingen, in this order: the stop, the start of
            // day tasks, the income.
            Assert.Equal(new[] { "doelgroep stoppen", "dagtaken starten", "inkomen" }, family.Data.Meldingen.Select(m => m.Soort));
            var sanne = family.Data.Partner;
            Assert.Equal((new DateTime(2025, 4, 30), new DateTime(2025, 5, 1)), (sanne.DoelgroepTot, sanne.DagtakenVan));
            Assert.Equal(new[] { (int)DagtaakType.Loondienst }, sanne.DagtaakTypes);
            // Incomes are stored by year and then by BSN, so the new amount must be under 2025 for
            // the partner.
            Assert.Equal(25000, family.Data.Inkomens[2025][FamilyPhone.Sanne]);

            // After Nee, Resources.IN030 must appear within at most five one-second waits.
            family.Tap("button \"Nee\"");
            family.WaitFor(Resources.IN030, 5);
        }
    }
}
