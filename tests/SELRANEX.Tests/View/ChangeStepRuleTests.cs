/*
 * Tests the change steps' input rules directly on the view models, without the phone. Each view
 * model is built from klantbeeld models, fields are set as typing would set them, and the
 * validation results are read back. Before each test the constructor sets global settings with the
 * age limits (3 for out-of-school care, 5 for day care) that the school question uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Services.Backend.ApiModel.PVA;
using SELRANEX.Net.View.ViewModels.Inkomen;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Edit;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Stop;
using Xunit;

namespace SELRANEX.Tests.View
{
    /// <summary>
    /// The input rules of the change steps: hours and hourly rate, the end date against the
    /// provider's deregistration, the school question by age, and choosing one person.
    /// </summary>
    public class ChangeStepRuleTests
    {
        /// <summary>
        /// Start date of the change; end dates may not fall before it.
        /// </summary>
        private static readonly DateTime Ingangsdatum = new DateTime(2021, 3, 1);

        public ChangeStepRuleTests()
        {
            GlobalAppSettings.Settings = new AppSettingsTst { ParametersVoorApp = new NamedParametersVoorApp { MinimumLeeftijdKindBSO = 3, MaximumLeeftijdKindDagopvang = 5 } };
        }

        /// <summary>
        /// Defaults: a day-care centre that deregisters far after the start, and a child born 1
        /// June 2019. The queue holds one provider change, matching ChangeCount 1 and Index 1, and
        /// the callbacks do nothing.
        /// </summary>
        private static EditStep2ViewModel Step2(InstellingSoort soort = InstellingSoort.Kindercentrum, DateTime? geboortedatum = null, DateTime? uitschrijving = null)
        {
            var instelling = new KotKlantbeeldInstellingModel
            {
                Id = "123456789",
                Naam = "De Boomhut",
                InstellingSoort = soort,
                KinderopvangType = KinderopvangType.Dagopvang,
                DatumInschrijving = new DateTime(2015, 1, 1),
                DatumUitschrijving = uitschrijving ?? new DateTime(2030, 1, 1)
            };
            var kind = new KotKlantbeeldKindModel
            {
                BSN = "111222333",
                VolledigeNaam = "Kim",
                Geboortedatum = geboortedatum ?? new DateTime(2019, 6, 1),
                Instellingen = new List<KotKlantbeeldInstellingModel> { instelling }
            };
            var parameters = new WijzigingParameters
            {
                Kind = kind,
                ChangeCount = 1,
                ChangeQueue = new Queue<KeyValuePair<string, string>>(new[] { new KeyValuePair<string, string>(instelling.Id, instelling.Naam) }),
                DatumIngang = Ingangsdatum,
                Index = 1,
                CancelAction = () => { },
                CompletedAction = (index, changes) => { },
                Flow = EditFlow.ActieberichtOpvanglasten
            };
            return new EditStep2ViewModel(parameters);
        }

        /// <summary>
        /// Traced: 120 hours at €7.50 or at €0.50 is valid. €0.00, 0 hours, 1000 hours, €100.00 and
        /// an empty euro part are each refused.
        /// </summary>
        [Theory]
        [InlineData("120", "7", "50", true)]
        [InlineData("120", "0", "50", true)]
        [InlineData("120", "0", "0", false)]
        [InlineData("0", "7", "50", false)]
        [InlineData("1000", "7", "50", false)]
        [InlineData("120", "100", "0", false)]
        [InlineData("120", "", "50", false)]
        public void Hours_and_hourly_rate_must_lie_in_range(string uren, string euros, string centen, bool valid)
        {
            var step = Step2();

            step.UrenPerMaandAsString = uren;
            step.UurtariefAsString = euros;
            step.UurtariefDecimalAsString = centen;

            Assert.Equal(valid, step.ValidateInput());
        }

        [Fact]
        public void Typed_rate_keeps_only_its_digits()
        {
            var step = Step2();

            // The comma and dash are dropped, which leaves "7" and the value 7.
            step.UurtariefAsString = "7,-";

            Assert.Equal("7", step.UurtariefAsString);
            Assert.Equal(7, step.Uurtarief);
        }

        [Theory]
        [InlineData(2021, 6, 30, true)]
        [InlineData(2021, 7, 1, false)]
        [InlineData(2021, 2, 1, false)]
        public void End_date_must_fall_before_deregistration_and_not_before_the_start(int year, int month, int day, bool valid)
        {
            // With deregistration on 1 July 2021: 30 June is valid, 1 July is not, and 1 February
            // lies before the 1 March start.
            var step = Step2(uitschrijving: new DateTime(2021, 7, 1));

            step.EindDatum = new DateTime(year, month, day);

            Assert.Equal(valid, step.EinddatumIsValid());
        }

        [Theory]
        [InlineData(2021, 3, 1, true, false)]
        [InlineData(2021, 7, 1, true, false)]
        [InlineData(2021, 2, 28, false, false)] // before the start of the change: the picker does not offer it
        [InlineData(2021, 7, 2, false, true)]   // after the provider's deregistration: said so
        public void Care_stops_from_the_start_of_the_change_at_the_earliest_and_while_the_provider_is_registered(int year, int month, int day, bool valid, bool error)
        {
            var instelling = new KotKlantbeeldInstellingModel { Id = "123456789", DatumUitschrijving = new DateTime(2021, 7, 1) };
            // Unlike the edit step, this stop step accepts the deregistration day itself (1 July).
            // It shows error text only for dates after that day, not for dates before the start.
            var step = new StopStep2ViewModel(new KotKlantbeeldKindModel(), new List<KotKlantbeeldInstellingModel> { instelling }, Ingangsdatum, datum => { }, () => { });

            step.EindDatum = new DateTime(year, month, day);

            Assert.Equal(valid, step.ValidateInput());
            Assert.Equal(error, step.ShowErrorText);
        }

        /// <summary>
        /// Ages at 1 March 2021: born June 2017 is 3, June 2018 is 2, February 2016 is 5.
        /// </summary>
        [Theory]
        [InlineData(2017, 6, 1, true)]  // 3 at the start date: day care or out-of-school care
        [InlineData(2018, 6, 1, false)] // 2: too young for out-of-school care
        [InlineData(2016, 2, 1, false)] // 5: too old for day care
        public void School_question_is_open_only_at_an_age_where_both_kinds_of_care_fit(int year, int month, int day, bool open)
        {
            // With a childminder agency the question is always shown; only whether it can be
            // answered depends on the age.
            var step = Step2(InstellingSoort.Gastouderopvang, new DateTime(year, month, day));

            Assert.True(step.ShowBasisschoolVraag);
            Assert.Equal(open, step.BasisschoolVraagIsEnabled);
        }

        [Fact]
        public void Choosing_a_person_keeps_exactly_one_chosen_and_enables_next()
        {
            var inkomens = new InkomensModel
            {
                IngelogdeBurger = new PersoonModel { BSN = "111222333", VolledigeNaam = "Jan" },
                BetrokkenenOpPeildatum = new List<PersoonModel> { new PersoonModel { BSN = "444555666", VolledigeNaam = "Els" } }
            };
            // Captures the person that Volgende hands to the callback.
            Selector chosen = null;
            var viewModel = new InkomenWijzigenViewModel(2021, inkomens, person => chosen = person, () => { });

            // With no one chosen, Volgende cannot run.
            Assert.False(viewModel.Volgende.CanExecute(null));

            // Choosing the second person after the first must leave only the second chosen.
            viewModel.SelectionChangedCommand.Execute(viewModel.PersoonSelector[0]);
            viewModel.SelectionChangedCommand.Execute(viewModel.PersoonSelector[1]);
            viewModel.Volgende.Execute(null);

            Assert.Single(viewModel.PersoonSelector, p => p.Selected);
            Assert.Equal("444555666", chosen.BSN);
            // The chosen person carries the year the view model was made for.
            Assert.Equal(2021, chosen.Jaar);
        }
    }
}
