using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Samenvatting;
using SELRANEX.Net.View.ViewModels.Framework;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Samenvatting
{
    /// <summary>
    /// Chooses the path after the summary: finish directly in the pre-MAC year, otherwise ask
    /// whether the user wants to wait for the recalculated amount.
    /// </summary>
    public class SamenvattingController : BaseController
    {
        public Page Start(string title, string subtitle, int jaar, EditFlow flow,
            List<DeelWijzigingViewModel> wijzigingen, Action cancel = null)
        {
            Action finish;
            // Same condition as PreMacPeriodActive in the summary view model; both must change
            // together.
            if (GlobalAppSettings.Settings.PreMacPeriodActive && jaar == GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear + 1)
            {
                finish = Finish;
            }
            else
            {
                finish = WiltUWachten;
            }

            if(cancel == null)
            {
                cancel = Cancel;
            }         

            return new WijzigingsSamenvattingPage
            {
                BindingContext = new WijzigingsSamenvattingViewModel(title, subtitle, jaar, wijzigingen, flow, cancel, finish)
            };
        }
        

        /// <summary>
        /// Overload for multi-page flows: the caller supplies finish, and cancel is always this
        /// controller's Cancel.
        /// </summary>
        public Page Start(string title, string subtitle, int jaar, List<DeelWijzigingViewModel> wijzigingen, EditFlow flow, Action finish, bool isLastPage)
        {
            return new WijzigingsSamenvattingPage()
            {
                BindingContext = new WijzigingsSamenvattingViewModel(title, subtitle, jaar, wijzigingen, flow,  Cancel, finish, isLastPage)
            };
        }

        /// <summary>
        /// async void: navigation errors are not observable by callers.
        /// </summary>
        public async void WiltUWachten()
        {
            WiltUWachtenPage page = new WiltUWachtenPage
            {
                BindingContext = new WiltUWachtenViewModel(BijwerkenGegevens, Finish)
            };

            await GetCurrentPage().Navigation.PushAsync(page);
        }

        public async void BijwerkenGegevens()
        {
            BijwerkenGegevensPage page = new BijwerkenGegevensPage()
            {
                BindingContext = new BijwerkenGegevensViewModel(CheckToeslagWijziging)
            };

            await GetCurrentPage().Navigation.PushAsync(page);
        }

        /// <summary>
        /// Receives the yearly amount captured before the refresh and shows it next to the
        /// refreshed one.
        /// </summary>
        public async void CheckToeslagWijziging(int oudJaarbedrag)
        {
            WijzigingBevestigingPage page = new WijzigingBevestigingPage()
            {
                BindingContext = new WijzigingBevestigingViewModel(oudJaarbedrag, Finish)
            };

            await GetCurrentPage().Navigation.PushAsync(page);
        }
    }
}
