/*
 * Shows the health-care allowance overview for one reference date. On load it fetches the customer
 * view through the shared service instance and copies its yearly amount, open-notification flag
 * and persons into bindable properties, then clears the busy state. Before the first completed
 * load, appearing only sets IsBusy; after it, each appearance reloads. Commands open a monthly
 * schedule from the service's held monthly amounts, rerun the load, or start an income change for
 * this allowance and date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Toeslagen;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.Zorgtoeslag
{
    public class ZorgtoeslagOverzichtViewModel : BaseToeslagenOverzichtViewModel
    {
        /// <summary>
        /// Fixed at construction; used for the fetch, the income change start and the
        /// different-year message.
        /// </summary>
        private readonly DateTime _peilDatum;

        public ZorgtoeslagOverzichtViewModel(DateTime peildatum)
        {
            _peilDatum = peildatum;
            Toeslagjaar = GlobalAppSettings.Settings.ChosenYear;
            PageTitle = $"{Resources.Resources.LA354} {Toeslagjaar}";
        }

        /// <summary>
        /// Uses whatever klantbeeld the service currently holds; nothing is reloaded before
        /// navigating.
        /// </summary>
        public ICommand MaandoverzichtCommand =>
            new Command(() =>
            {
                Navigation.PushAsync(
                    new ToeslagenSchemaPage(new MaandOverviewSchemaViewModel(ZorgtoeslagKlantbeeldService.Instance.ZorgtoeslagKlantbeeld.Maandbedragen, Resources.Resources.LA366)));
            });

        public ICommand RefreshCommand =>
            new Command(async () =>
            {
                await GetZorgKlantbeeld();
            });

        public ICommand WijzigInkomen => new Command(async (p) =>
        {
            var controller = new Inkomen.InkomenWijzigenController();
            await controller.StartFromSpecificToeslagOverzicht(Data.Enums.Toeslag.Zorgtoeslag, _peilDatum);
        });

        public override async void OnAppearing()
        {
            base.OnAppearing();
            if (HasLoadedForFirstTime)
            {
                await GetZorgKlantbeeld();
            }
            else
            {
                IsBusy = true;
            }
        }

        private async System.Threading.Tasks.Task GetZorgKlantbeeld()
        {
            try
            {
                // A KlantbeeldException goes to the business layer and the method carries on,
                // mapping whatever klantbeeld the service then holds.
                await ZorgtoeslagKlantbeeldService.Instance.GetZorgtoeslagKlantbeeld(_peilDatum);
            }
            catch (KlantbeeldException e)
            {
                ((App) Application.Current).BusinessLayer.HandleKlantbeeldException(e);
            }

            try
            {
                MapToViewModel(ZorgtoeslagKlantbeeldService.Instance.ZorgtoeslagKlantbeeld);
            }
            catch (Exception e)
            {
                // Null message and stack trace values become empty strings so the dictionary gets
                // no null values.
                Analytics.TrackHandledException(e, new Dictionary<string, string>
                {
                    { "Method", "MapToViewModel" }, { "ExceptionMessage", e.Message ?? "" },
                    { "StackTrace", e.StackTrace ?? "" }, { "InnerException", $"{e.InnerException}" },
                    { "InnerException StackTrace", e.InnerException?.StackTrace ?? "" }
                });
            }

            // Reached after either handled failure, so the busy indicator clears and later
            // appearances reload.
            IsBusy = false;
            HasLoadedForFirstTime = true;
        }
        

        private void MapToViewModel(ZorgtoeslagKlantbeeldModel zorgKlantbeeld)
        {
            Totaalbedrag = zorgKlantbeeld.Jaarbedrag;
            HasOpenstaandeMeldingen = zorgKlantbeeld.MeldingenInBehandeling;
            // Example: a reference date in 2023 while the current date is in 2024 shows the
            // message.
            ShowDifferentYearMessage = !(_peilDatum.Year == DateTimeService.Instance.Now.Year);
            DifferentYearMessage = string.Format(Resources.Resources.LA108, _peilDatum.ToAppDateFormat());
            
            // The applicant comes first, and the partner is added only when present, so the list
            // holds one or two persons.
            Personen = new ObservableCollection<PersoonModel>
            {
                zorgKlantbeeld.Aanvrager,
            };
            if (zorgKlantbeeld.ToeslagPartnerOpPeildatum != null)
            {
                Personen.Add(zorgKlantbeeld.ToeslagPartnerOpPeildatum);
            }
        }
    }
}
