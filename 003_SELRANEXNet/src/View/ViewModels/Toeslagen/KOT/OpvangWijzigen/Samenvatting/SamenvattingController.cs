/*
 * Builds change-summary pages and chains the screens that follow a submit. The summary's finish
 * either calls the stored finish action directly or goes through a wait question, a refresh screen
 * and a confirmation screen. StartInkomenSamenvatting stores the flow and the finish action in
 * fields. WiltUWachten, BijwerkenGegevens and CheckToeslagWijziging read those fields only when
 * they run, so without a Start call first the constructor defaults apply. Each step pushes its
 * page onto the navigation of the current page.
 */
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Samenvatting;
using SELRANEX.Net.View.ViewModels.Framework;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting
{
    public class SamenvattingController : BaseController
    {
        // A fresh controller (WiltUWachtenBasisschool) ends the childcare way.
        private EditFlow _flow = EditFlow.GaatNaarBasisschool;
        /// <summary>
        /// Holds this controller's Finish until a Start method replaces it. The chained steps read
        /// it later.
        /// </summary>
        private Action _finish;

        public SamenvattingController()
        {
            _finish = Finish;
        }

        /// <summary>
        /// The action-message flows end at their message, the other childcare flows at the
        /// childcare overview.
        /// </summary>
        public Page StartKotSamenvatting(string title, string subtitle, int jaar, EditFlow flow,
            List<DeelWijzigingViewModel> wijzigingen, Action cancel = null)
        {
            var actiebericht = flow == EditFlow.ActieberichtOpvanglasten || flow == EditFlow.ActieberichtOpvanglocatie ||
                               flow == EditFlow.ActieberichtOpvangStoppen || flow == EditFlow.ActieberichtDoelgroepStoppen;
            // The (Action) cast gives the conditional a delegate type, because two bare method
            // groups have no type of their own.
            return StartInkomenSamenvatting(title, subtitle, jaar, flow, wijzigingen, actiebericht ? FinishActieberichtWijziging : (Action)Finish, cancel);
        }

        public Page StartInkomenSamenvatting(string title, string subtitle, int jaar, EditFlow flow,
            List<DeelWijzigingViewModel> wijzigingen, Action finishAction, Action cancel = null)
        {
            _flow = flow;
            _finish = finishAction;
            Action finish;
            // Only when PreMacPeriodActive holds and jaar equals SelranexEndYear + 1 does the
            // summary end straight away. Any other year or setting goes to the wait question.
            if (GlobalAppSettings.Settings.PreMacPeriodActive && jaar == GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear + 1)
            {
                // Copies the delegate now, whereas WiltUWachten reads _finish when it runs, so a
                // later Start call affects only that other path.
                finish = _finish;
            }
            else
            {
                finish = WiltUWachten;
            }

            if(cancel == null)
            {
                // Falls back to the base controller's Cancel when the caller passes none.
                cancel = Cancel;
            }         

            return new WijzigingsSamenvattingPage
            {
                BindingContext = new WijzigingsSamenvattingViewModel(title, subtitle, jaar, wijzigingen, flow, cancel, finish)
            };
        }
        

        public Page StartBasisschoolFlowSamenvatting(string title, string subtitle, int jaar, List<DeelWijzigingViewModel> wijzigingen, EditFlow flow, Action finish, bool isLastPage)
        {
            // Leaves _flow and _finish untouched and passes the given finish straight through. Any
            // wait or refresh step reached from here uses whatever those fields already hold.
            return new WijzigingsSamenvattingPage()
            {
                BindingContext = new WijzigingsSamenvattingViewModel(title, subtitle, jaar, wijzigingen, flow,  Cancel, finish, isLastPage)
            };
        }

        /// <summary>
        /// async void so the method fits the Action parameters it is passed as. Callers cannot
        /// await the push or catch its exceptions.
        /// </summary>
        public async void WiltUWachten()
        {
            // The wait page receives BijwerkenGegevens as its continuation and _finish as its
            // alternative, read at this moment.
            WiltUWachtenPage page = new WiltUWachtenPage
            {
                BindingContext = new WiltUWachtenViewModel(BijwerkenGegevens, _finish)
            };

            await GetCurrentPage().Navigation.PushAsync(page);
        }

        public void WiltUWachtenBasisschool() => WiltUWachten();

        public async void BijwerkenGegevens()
        {
            // The refresh screen gets the stored flow and reports back through
            // CheckToeslagWijziging with the amounts it captured.
            BijwerkenGegevensPage page = new BijwerkenGegevensPage()
            {
                BindingContext = new BijwerkenGegevensViewModel(CheckToeslagWijziging, _flow)
            };

            await GetCurrentPage().Navigation.PushAsync(page);
        }

        /// <summary>
        /// Receives the yearly amounts captured before the refresh and shows them next to the
        /// refreshed ones.
        /// </summary>
        public async void CheckToeslagWijziging(List<JaarbedragViewModel> oudeJaarbedragen)
        {
            // Passes on the stored finish and flow, so the confirmation screen closes the flow the
            // same way the summary would have.
            WijzigingBevestigingPage page = new WijzigingBevestigingPage()
            {
                BindingContext = new WijzigingBevestigingViewModel(oudeJaarbedragen, _finish, _flow)
            };

            await GetCurrentPage().Navigation.PushAsync(page);
        }
    }
}
