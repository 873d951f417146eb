/*
 * Runs two income changes on the scripted phone and reads the server's KBD income endpoint before
 * and after submitting to check what was stored. The first change starts from the childcare
 * overview, rejects an amount that is not a number, submits, waits for processing and checks the
 * confirmation and the refreshed overview. The second test sets the feedback counters first, then
 * runs one change from the allowances tab and one from an action-message selector, and checks that
 * only the second change shows Resources.LA115.
 */
using System.Linq;
using System.Threading.Tasks;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.ViewModels.Inkomen;
using SELRANEX.Tests.BraroNix;
using Xamarin.Essentials;
using Xunit;

namespace SELRANEX.Tests.View
{
    /// <summary>
    /// Changing an income, through the summary, the submit to PIM, the wait and the confirmation.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class IncomeChangeTests
    {
        [Fact]
        public async Task Partner_income_changed_from_the_childcare_overview_is_sent_confirmed_and_shown_pending()
        {
            await using var family = await FamilyPhone.StartAsync();

            // The change button is the first one below the Resources.LA336 heading, and the page
            // it opens must show Resources.LA007.
            Assert.Contains(Resources.LA007, family.TapAfter(Resources.LA336, "button \"Wijzigen\""));
            family.Tap("Sanne");
            var amount = family.Tap("button \"Volgende\"");
            Assert.Contains(string.Format(Resources.LA008, "Sanne De Vries-Jansen", 2025), amount);
            // While the entry is empty the next button is disabled, and typing letters keeps it
            // disabled.
            Assert.Contains("button \"Volgende\" (disabled)", amount);
            Assert.Contains("button \"Volgende\" (disabled)", family.Type("entry", "abc"));

            // The amount is typed with a dot as thousands separator and must show in the summary
            // as 30000 formatted as euros.
            var summary = family.Type("entry", "30.000") + family.Tap("button \"Volgende\"");
            Assert.Contains(Resources.LA009, summary);
            Assert.Contains("Sanne De Vries-Jansen", summary);
            Assert.Contains(30000.ToEuroString(), summary);

            // The yearly childcare amount is read before submitting, so the confirmation can be
            // checked against both the old and the new value.
            var oud = (int)(await family.Read("inkomens?peildatum=2025-03-01"))["inkomens"]["jaarbedragen"]["kinderopvangtoeslag"];
            Assert.Contains(Resources.LA262, family.Tap("button \"Versturen\""));
            var inkomens = (await family.Read("inkomens?peildatum=2025-03-01"))["inkomens"];
            // Right after submitting, the server reports a change in progress and already holds
            // the partner's new income.
            Assert.True((bool)inkomens["heeftMeldingenInBehandeling"]);
            Assert.Equal(30000, (int)inkomens["betrokkenenOpPeildatum"].Single(p => (string)p["bsn"] == FamilyPhone.Sanne)["inkomen"]);
            var nieuw = (int)inkomens["jaarbedragen"]["kinderopvangtoeslag"];
            // The stored income changes the server's yearly amount, so the amount before and after
            // must differ.
            Assert.NotEqual(oud, nieuw);

            // Waiting, the change is processed meanwhile: the confirmation shows the old and the new yearly amount.
            Assert.Contains(Resources.LA259, family.Tap("button \"Ja\""));
            // The newline after the label matches only the plain button line, not one marked
            // disabled; the test waits at most twenty times one second.
            family.WaitFor("button \"Volgende\"\n", 20);
            var bevestiging = family.Tap("button \"Volgende\"");
            // The confirmation shows the year heading, the old amount, Resources.LA257 and the new
            // amount, each on its own indented line and in that order.
            Assert.Contains(string.Format(Resources.LA256, 2025) + "\n   " + oud.ToEuroString() + "\n   " + Resources.LA257 + "\n   " + nieuw.ToEuroString(), bevestiging);
            Assert.DoesNotContain(Resources.IN108, bevestiging);
            family.Tap("button \"Sluiten\"");
            // Closing returns to the same overview view model instance that StartAsync created.
            Assert.Same(family.Overzicht, FamilyPhone.Top());
            // The overview refreshes until it shows the new yearly amount, next to the new income.
            Assert.Contains(30000.ToEuroString(), family.WaitFor(nieuw.ToEuroString(), 5));
            Assert.DoesNotContain(Resources.IN030, family.Screen);
        }

        [Fact]
        public async Task Income_from_the_allowances_tab_and_from_a_message_and_the_second_change_asks_for_feedback()
        {
            await using var family = await FamilyPhone.StartAsync();
            // Opened three times on two days: the second successful change asks what the user thinks of the app.
            await FamilyPhone.On(() =>
            {
                // The counters are set on the main thread before either flow starts. With three
                // opens on two days, the second successful change asks for feedback.
                Preferences.Set("AppOpenedCounter", 3);
                Preferences.Set("UniqueDaysCounter", 2);
                return Task.CompletedTask;
            });

            await family.Open(() => new InkomenWijzigenController().StartFromToeslagenOverzicht(FamilyPhone.Peildatum));
            family.Tap("button \"Wijzigen\"");
            family.Tap("Uzelf");
            family.Tap("button \"Volgende\"");
            family.Type("entry", "36000");
            family.Tap("button \"Volgende\"");
            family.Tap("button \"Versturen\"");
            // The first successful change must not ask for feedback yet.
            Assert.DoesNotContain(Resources.LA115, family.Tap("button \"Nee\""));

            // The selector carries the partner, the year and an amount of 9000, which the amount
            // page shows already filled in as 9.000.
            await FamilyPhone.On(() => new InkomenWijzigenController().StartFromActieBericht(
                new Selector { BSN = FamilyPhone.Sanne, Naam = "Sanne De Vries-Jansen", Jaar = 2025, Inkomen = 9000 }));
            // One wait lets the pushed page appear before the screen is read.
            family.Execute("wait 1");
            Assert.Contains("\"9.000\"", family.Screen);
            family.Tap("button \"Volgende\"");
            Assert.Contains(Resources.LA115, family.Tap("button \"Versturen\""));

            // Reading at the last day of the year shows that both changed incomes are stored.
            var inkomens = (await family.Read("inkomens?peildatum=2025-12-31"))["inkomens"]["betrokkenenOpPeildatum"];
            Assert.Equal(36000, (int)inkomens.Single(p => (string)p["bsn"] == FamilyPhone.Koos)["inkomen"]);
            Assert.Equal(9000, (int)inkomens.Single(p => (string)p["bsn"] == FamilyPhone.Sanne)["inkomen"]);
        }
    }
}
