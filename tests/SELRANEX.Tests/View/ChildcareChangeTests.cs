/*
 * Runs each childcare change on the phone from start to finish, then checks the care entries the
 * server stores in family.Data. A change starts either from the overview's Wijzigen button
 * (StartChange) or from a controller or message opened directly. When care changes or stops, the
 * expected result is that the old entry ends on the day before the change's date and any new entry
 * starts on that date. Children's names and providers are read from the app's klantbeeld
 * singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Berichten;
using SELRANEX.Net.View.ViewModels.Berichten;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Edit;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Stop;
using SELRANEX.Stubs.Servers;
using SELRANEX.Tests.BraroNix;
using Xunit;

namespace SELRANEX.Tests.View
{
    /// <summary>
    /// The childcare changes, each started as the childcare overview or a message starts it, through to
    /// the change the server receives and keeps pending.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class ChildcareChangeTests
    {
        /// <summary>
        /// Provider numbers in the scenario data. 123456782 is used as a number no provider has.
        /// </summary>
        const string Boomhut = "123456789", Vlieger = "555666773", Speelkwartier = "987654329";
        static readonly DateTime Juni = new DateTime(2025, 6, 1), Augustus = new DateTime(2025, 8, 1);

        /// <summary>
        /// Single fails unless exactly one child has this BSN.
        /// </summary>
        static KotKlantbeeldKindModel Kind(string bsn) => KotKlantbeeldService.Instance.KotKlantbeeld.Burger.Beschikking.Kinderen.Single(k => k.BSN == bsn);

        /// <summary>
        /// The overview's "Wijzigen" at the child: the start date, then the kind of change.
        /// </summary>
        static async Task<FamilyPhone> StartChange(string kind, DateTime ingangsdatum, string changeType)
        {
            var family = await FamilyPhone.StartAsync();
            // TapAfter taps the Wijzigen button that follows this child's name, not another
            // child's.
            family.TapAfter(Kind(kind).VolledigeNaam, "button \"Wijzigen\"");
            family.PickDate("date", ingangsdatum);
            Assert.Contains(Resources.LA018, family.Tap("button \"Volgende\""));
            family.Tap(changeType);
            family.Tap("button \"Volgende\"");
            return family;
        }

        /// <summary>
        /// Sorted by start date, so Last gives the most recent entry per provider.
        /// </summary>
        static List<Opvang> Opvang(FamilyPhone family, string kind) => family.Data.Opvang.Where(o => o.Kind == kind).OrderBy(o => o.Van).ToList();

        [Fact]
        public async Task Hours_at_the_day_care_change_from_the_start_date()
        {
            await using var family = await StartChange(FamilyPhone.Daan, Juni, "Opvang wijzigen");
            Assert.Contains(Resources.LA049, family.Screen);
            family.Tap("button \"Volgende\"");

            // Replaces the current 120 hours with 130.
            family.Type("\"120\"", "130");
            family.Tap("\"Nee\"");
            var summary = family.Tap("button \"Volgende\"");
            Assert.Contains(string.Format(Resources.LA149, "Daan De Vries"), summary);
            Assert.Contains("Kinderdagverblijf De Boomhut", summary);
            Assert.Contains("130", summary);

            Assert.Contains(Resources.LA262, family.Tap("button \"Versturen\""));
            var boomhut = Opvang(family, FamilyPhone.Daan).Last(o => o.IdKoi == Boomhut);
            // A new entry from 1 June with 130 hours, keeping the rate of 9.4.
            Assert.Equal((Juni, 130, 9.4), (boomhut.Van, boomhut.Uren, boomhut.Uurprijs));
            family.Tap("button \"Nee\"");
            family.WaitFor(Resources.IN030, 5);
        }

        [Fact]
        public async Task A_new_location_refuses_an_unknown_number_and_an_end_date_before_the_start_and_stops_the_day_care()
        {
            await using var family = await StartChange(FamilyPhone.Daan, Juni, "Opvang starten");

            // An unknown number shows FO001 and keeps Volgende disabled; a known number shows the
            // provider's name.
            Assert.Contains(Resources.FO001, family.Type("entry", "123456782"));
            Assert.Contains("button \"Volgende\" (disabled)", family.Screen);
            Assert.Contains("BSO De Vlieger", family.Type("entry", Vlieger));
            family.Tap("button \"Volgende\"");

            // The three empty entries take hours, euros and cents in turn: 40 hours at €8.50.
            family.Type("entry \"\": \"\"", "40");
            family.Type("entry \"\": \"\"", "8");
            family.Type("entry \"\": \"\"", "50");
            Assert.Contains("button \"Volgende\"\n", family.Screen);
            // The end date picker starts at the start date: an earlier date is not taken.
            Assert.Contains("date 01-06-2025", family.PickDate("date", new DateTime(2025, 5, 1)));
            family.PickDate("date", new DateTime(2025, 12, 31));

            // Daan has day care on the start date: does it stop? Yes, and it is his only day care.
            Assert.Contains(Resources.LA145, family.Tap("button \"Volgende\""));
            family.Tap("\"Ja\"");
            var summary = family.Tap("button \"Volgende\"");
            Assert.Contains("BSO De Vlieger", summary);
            Assert.Contains(string.Format(Resources.LA035, "01-06-2025"), summary);

            Assert.Contains(Resources.LA262, family.Tap("button \"Versturen\""));
            var opvang = Opvang(family, FamilyPhone.Daan);
            // The old day care ends on 31 May, the day before the 1 June start.
            Assert.Equal(new DateTime(2025, 5, 31), opvang.Last(o => o.IdKoi == Boomhut).Tot);
            var vlieger = opvang.Single(o => o.IdKoi == Vlieger);
            // A childcare centre keeps the register's type (the app asks no school question here).
            Assert.Equal((Juni, (DateTime?)new DateTime(2025, 12, 31), 40, 8.5, "BuitenschoolseOpvang"), (vlieger.Van, vlieger.Tot, vlieger.Uren, vlieger.Uurprijs, vlieger.Type));
        }

        [Fact]
        public async Task Day_care_stops_from_the_chosen_date()
        {
            await using var family = await StartChange(FamilyPhone.Daan, Juni, "Opvang stoppen");
            family.Tap("button \"Volgende\"");
            // The stop date picker starts at the change's start date.
            Assert.Contains("date 01-06-2025", family.Screen);

            var summary = family.Tap("button \"Volgende\"");
            Assert.Contains(string.Format(Resources.LA035, "01-06-2025"), summary);
            Assert.Contains(Resources.LA262, family.Tap("button \"Versturen\""));
            Assert.Equal(new DateTime(2025, 5, 31), Opvang(family, FamilyPhone.Daan).Last(o => o.IdKoi == Boomhut).Tot);
        }

        [Fact]
        public async Task A_message_that_the_care_stopped_takes_over_the_proposed_date()
        {
            await using var family = await FamilyPhone.StartAsync();
            var stop = new DateTime(2025, 9, 1);
            // Starts the stop as a message would, with 1 September as the proposed date; Emma has
            // a single provider.
            await family.Open(() =>
            {
                var emma = Kind(FamilyPhone.Emma);
                return new OpvangStoppenController().StartFromActieBericht(emma, stop, emma.Instellingen.Single());
            });
            Assert.Contains(string.Format(Resources.LA126, "01-09-2025"), family.Screen);

            family.Tap("button \"Voorstel overnemen\"");
            var summary = family.Tap("button \"Volgende\"");
            Assert.Contains(string.Format(Resources.LA035, "01-09-2025"), summary);
            Assert.Contains(Resources.LA262, family.Tap("button \"Versturen\""));
            // The care ends on 31 August, the day before the proposed date.
            Assert.Equal(new DateTime(2025, 8, 31), Opvang(family, FamilyPhone.Emma).Last().Tot);
        }

        [Fact]
        public async Task A_message_that_the_child_moves_to_another_provider_ends_the_old_care_where_the_new_begins()
        {
            await using var family = await FamilyPhone.StartAsync();
            await family.Open(() => new InboxPage());
            family.Tap("Emma gaat naar een andere BSO / ");
            // Opens the message, then starts its change with the KN014 button.
            family.Tap($"button \"{Resources.KN014}\"");

            // The stop date, the start date and the provider the message proposes.
            family.Tap("button \"Voorstel overnemen\"");
            // The proposed stop date, 1 February, is taken over.
            Assert.Contains("date 01-02-2025", family.Screen);
            family.Tap("button \"Volgende\"");
            family.Tap("button \"Voorstel overnemen\"");
            family.Tap("button \"Volgende\"");
            Assert.Contains("BSO De Vlieger", family.Tap("button \"Voorstel overnemen\""));
            family.Tap("button \"Volgende\"");
            family.Type("entry \"\": \"\"", "70");
            family.Type("entry \"\": \"\"", "8");
            // 70 hours at €8.25.
            family.Type("entry \"\": \"\"", "25");

            var summary = family.Tap("button \"Volgende\"");
            Assert.Contains("BSO De Vlieger", summary);
            Assert.Contains(string.Format(Resources.LA035, "01-02-2025"), summary);
            Assert.Contains(Resources.LA262, family.Tap("button \"Versturen\""));
            var opvang = Opvang(family, FamilyPhone.Emma);
            // Speelkwartier ends on 31 January, the day before De Vlieger begins.
            Assert.Equal(new DateTime(2025, 1, 31), opvang.Last(o => o.IdKoi == Speelkwartier).Tot);
            var vlieger = opvang.Single(o => o.IdKoi == Vlieger);
            Assert.Equal((new DateTime(2025, 2, 1), 70, 8.25), (vlieger.Van, vlieger.Uren, vlieger.Uurprijs));

            family.Tap("button \"Nee\"");
            // Answering Nee leads back to the message detail.
            Assert.IsType<DetailViewModel>(FamilyPhone.Top());
        }

        [Fact]
        public async Task A_message_proposing_other_hours_changes_them()
        {
            await using var family = await FamilyPhone.StartAsync();
            // Starts with a proposal of 110 hours for De Boomhut as the only queued provider.
            await family.Open(() => new OpvangWijzigenController().Start(Kind(FamilyPhone.Daan), Juni, null,
                new Queue<KeyValuePair<string, string>>(new[] { new KeyValuePair<string, string>(Boomhut, "Kinderdagverblijf De Boomhut") }), 1, "110"));
            // LA120 names the current 120 and the proposed 110 hours; Volgende stays disabled
            // until the proposal is taken over.
            Assert.Contains(string.Format(Resources.LA120, 120, 110), family.Screen);
            Assert.Contains("button \"Volgende\" (disabled)", family.Screen);

            family.Tap("button \"Voorstel overnemen\"");
            family.Tap("button \"Volgende\"");
            Assert.Contains(Resources.LA262, family.Tap("button \"Versturen\""));
            Assert.Equal(110, Opvang(family, FamilyPhone.Daan).Last(o => o.IdKoi == Boomhut).Uren);
        }

        [Fact]
        public async Task At_primary_school_the_day_care_becomes_out_of_school_care_elsewhere()
        {
            // The change starts on 1 August.
            await using var family = await StartChange(FamilyPhone.Daan, Augustus, "Gaat naar basisschool");
            Assert.Contains(Resources.LA148, family.Screen);
            family.Tap("Opvang wijzigen\"");
            family.Tap("\"Nee\"");
            family.Tap("button \"Volgende\"");

            Assert.Contains("BSO De Vlieger", family.Type("entry", Vlieger));
            family.Tap("button \"Volgende\"");
            family.Type("entry \"\": \"\"", "60");
            family.Type("entry \"\": \"\"", "9");
            // €9.00: the cents field takes 0.
            family.Type("entry \"\": \"\"", "0");
            var summary = family.Tap("button \"Volgende\"");
            Assert.Contains("BSO De Vlieger", summary);

            Assert.Contains(Resources.LA262, family.Tap("button \"Versturen\""));
            var opvang = Opvang(family, FamilyPhone.Daan);
            // The day care ends on 31 July, the day before 1 August.
            Assert.Equal(new DateTime(2025, 7, 31), opvang.Last(o => o.IdKoi == Boomhut).Tot);
            var vlieger = opvang.Single(o => o.IdKoi == Vlieger);
            // The new provider's care is stored as out-of-school care, starting 1 August with 60
            // hours.
            Assert.Equal((Augustus, 60, "BuitenschoolseOpvang"), (vlieger.Van, vlieger.Uren, vlieger.Type));
        }
    }
}
