/*
 * Drives the income-change flow as a chain of pushed pages. It keeps the flow kind, the peildatum,
 * the year and the finish and cancel callbacks in fields that later steps read. Each entry point
 * sets these fields first. StartInkomenFlow then loads incomes and either pushes a person picker
 * or calls PersonSelected directly for the logged-in citizen. PersonSelected pushes the new-income
 * page. NieuwInkomenBevestigd hands the single change to SamenvattingController, which builds the
 * summary page that is then pushed. StartFromActieBericht skips loading and picking and opens the
 * new-income page for the given person.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Inkomen;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Inkomen
{
    public class InkomenWijzigenController : BaseController
    {
        private EditFlow _flow;
        private Selector _selectedPerson;
        private int _preMacYearSelected;
        private System.DateTime _peildatum;
        private int _year;
        private Action _cancelAction;
        private Action _finishAction;

        /// <summary>
        /// Returns the overview page instead of pushing it. That page's Volgende later runs
        /// StartInkomenFlow, which relies on the fields set here.
        /// </summary>
        public Page StartFromToeslagenOverzicht(System.DateTime peildatum)
        {
            _flow = EditFlow.InkomenWijzigen;
            _peildatum = peildatum;
            // The summary year comes from the reference date, and the person list uses
            // the same year.
            _year = peildatum.Year;
            _cancelAction = CancelInkomenWijzigingFromToeslagenOverzicht;
            _finishAction = FinishInkomenWijzigingFromToeslagenOverzicht;
            return new InkomenOverzichtPage
            {
                BindingContext = new InkomenOverzichtViewModel(_peildatum, StartInkomenFlow)
            };
        }

        /// <summary>
        /// Takes the year from the selector and leaves _peildatum as it was, because this path does
        /// not pass through StartInkomenFlow.
        /// </summary>
        public async Task StartFromActieBericht(Selector selectedPerson)
        {
            _flow = EditFlow.ActieberichtInkomenWijzigen;
            _year = selectedPerson.Jaar;

            _cancelAction = CancelActieberichtWijziging;
            _finishAction = FinishActieberichtWijziging;
            var inkomenNewPage = new InkomenNewPage
            {
                BindingContext = new InkomenNewViewModel(selectedPerson, NieuwInkomenBevestigd, _cancelAction)
            };
            await GetCurrentPage().Navigation.PushAsync(inkomenNewPage);
        }

        /// <summary>
        /// The finish and cancel actions come from the toeslag switch; for a value the switch does
        /// not list, they keep whatever an earlier start set.
        /// </summary>
        public async Task StartFromSpecificToeslagOverzicht(Toeslag toeslag, System.DateTime peildatum)
        {
            _flow = EditFlow.InkomenWijzigen;
            _peildatum = peildatum;
            _year = peildatum.Year;
            DetermineActions(toeslag);
            StartInkomenFlow();
        }

        public async void StartInkomenFlow()
        {
            // Incomes for _peildatum are reloaded first, because both branches below read
            // InkomenService.Instance.Inkomens.
            await InkomenService.Instance.GetInkomens(_peildatum);

            // Example: a citizen with neither list filled skips the picker; a single selector
            // carrying the citizen's BSN and _year goes straight to PersonSelected.
            if (MultiplePeopleInvolved())
            {
                InkomenWijzigenPage inkomenWijzigenPage = new InkomenWijzigenPage
                {
                    BindingContext = new InkomenWijzigenViewModel(_year, InkomenService.Instance.Inkomens, PersonSelected, _cancelAction)
                };
                await GetCurrentPage().Navigation.PushAsync(inkomenWijzigenPage);
            }
            else
            {
                Selector person = new Selector
                {
                    Naam = Resources.Resources.LA099,
                    BSN = InkomenService.Instance.Inkomens.IngelogdeBurger.BSN,
                    Jaar = _year
                };
                PersonSelected(person);
            }
        }

        public async void PersonSelected(Selector selectedPerson)
        {
            // Stored so the chosen person is kept in this controller after the picker closes.
            _selectedPerson = selectedPerson;
            var inkomenNewPage = new InkomenNewPage
            {
                BindingContext = new InkomenNewViewModel(selectedPerson, NieuwInkomenBevestigd, _cancelAction)
            };
            await GetCurrentPage().Navigation.PushAsync(inkomenNewPage);
        }

        /// <summary>
        /// The summary receives a one-element change list and the finish and cancel actions chosen
        /// by the entry point, so confirming or cancelling there runs those callbacks.
        /// </summary>
        public async void NieuwInkomenBevestigd(DeelWijzigingViewModel wijziging)
        {
            var controller = new SamenvattingController();
            var page = controller.StartInkomenSamenvatting(Resources.Resources.LA009, Resources.Resources.LA069, _year, _flow, new List<DeelWijzigingViewModel>() { wijziging }, _finishAction, _cancelAction);
            await GetCurrentPage().Navigation.PushAsync(page);
        }

        private void DetermineActions(Toeslag toeslag)
        {
            switch (toeslag)
            {
                case Toeslag.Zorgtoeslag:
                    _finishAction = FinishZorgWijziging;
                    _cancelAction = CancelZorgWijziging;
                    break;
                case Toeslag.Huurtoeslag:
                    _finishAction = FinishHuurWijziging;
                    _cancelAction = CancelHuurWijziging;
                    break;
                case Toeslag.Kinderopvangtoeslag:
                    _finishAction = FinishKotWijziging;
                    _cancelAction = CancelKotWijziging;
                    break;
                case Toeslag.KindgebondenBudget:
                    _finishAction = FinishKgbWijziging;
                    _cancelAction = CancelKgbWijziging;
                    break;
            }
        }

        #region Help Methods
        /// <summary>
        /// Returns true when either people list is non-null and non-empty; the logged-in citizen
        /// alone does not count as multiple people.
        /// </summary>
        private bool MultiplePeopleInvolved()
        {
            var inkomen = InkomenService.Instance.Inkomens;
            if ((inkomen.BetrokkenenOpPeildatum != null && inkomen.BetrokkenenOpPeildatum.Any()) ||
                (inkomen.BetrokkenenNietOpPeildatum != null && inkomen.BetrokkenenNietOpPeildatum.Any()))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
