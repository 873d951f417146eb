using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Toeslagen;
using SELRANEX.Net.View.Pages.Toeslagen.Huurtoeslag;
using SELRANEX.Net.View.ViewModels.Inkomen;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.Huurtoeslag
{
    /// <summary>
    /// View model for one year's rent allowance overview, loaded for the reference date given at
    /// construction: the yearly amount, the incomes of the people counted, the dwelling and its
    /// service costs.
    /// </summary>
    public class HuurtoeslagOverzichtViewModel : BaseToeslagenOverzichtViewModel
    {
        private readonly DateTime _peilDatum;
        private HuurObject _huurObject;

        public HuurtoeslagOverzichtViewModel(DateTime peildatum)
        {
            _peilDatum = peildatum;
            Toeslagjaar = GlobalAppSettings.Settings.ChosenYear;
            PageTitle = $"{Toeslag.Huurtoeslag} {Toeslagjaar}";
        }

        public HuurObject HuurObject
        {
            get => _huurObject;
            set
            {
                if (Equals(_huurObject, value)) return;

                _huurObject = value;
                OnPropertyChanged(nameof(HuurObject));
                OnPropertyChanged(nameof(HasServiceKosten));
                OnPropertyChanged(nameof(ServiceKosten));
            }
        }

        public bool HasServiceKosten => HuurObject?.ServiceKosten != null;

        /// <summary>
        /// The service costs counted in the allowance.
        /// </summary>
        public string ServiceKosten => HuurObject?.TotaalToegepasteServiceKosten?.ToEuroString();

        public ICommand MaandoverzichtCommand =>
            new Command(() =>
            {
                Navigation.PushAsync(
                    new ToeslagenSchemaPage(new MaandOverviewSchemaViewModel(HuurtoeslagKlantbeeldService.Instance.HuurtoeslagKlantbeeld.Maandbedragen, $"{Resources.Resources.LA077} {Toeslag.Huurtoeslag.ToString().ToLower()}")));
            });

        public ICommand ServiceKostenInfoCommand =>
            new Command(async () =>
            {
                var page = new ServiceKostenInfoPage { BindingContext = new ServiceKostenInfoViewModel(HuurObject.ServiceKosten) };
                await Navigation.PushModalAsync(new NavigationPage(page));
            });

        public ICommand WijzigInkomen => new Command(async (p) =>
        {
            var controller = new InkomenWijzigenController();
            await controller.StartFromSpecificToeslagOverzicht(Toeslag.Huurtoeslag, _peilDatum);
        });

        /// <summary>
        /// The page has no pull-to-refresh, so every appearance loads the data.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            IsBusy = true;
            await HuurtoeslagKlantbeeldService.Instance.GetHuurtoeslagKlantbeeld(_peilDatum);

            // The service keeps the last model it loaded, so a failed call shows that one.
            try
            {
                if (HuurtoeslagKlantbeeldService.Instance.HuurtoeslagKlantbeeld != null)
                {
                    MapToViewModel(HuurtoeslagKlantbeeldService.Instance.HuurtoeslagKlantbeeld);
                }
            }
            catch (Exception e)
            {
                Analytics.TrackHandledException(e, new Dictionary<string, string>
                {
                    { "Method", "MapToViewModel" }, { "ExceptionMessage", e.Message ?? "" },
                    { "StackTrace", e.StackTrace ?? "" }
                });
            }

            IsBusy = false;
            HasLoadedForFirstTime = true;
        }

        private void MapToViewModel(HuurtoeslagKlantbeeldModel huurKlantbeeld)
        {
            Totaalbedrag = huurKlantbeeld.Jaarbedrag;
            HasOpenstaandeMeldingen = huurKlantbeeld.MeldingenInBehandeling;
            HuurObject = huurKlantbeeld.HuurObject;

            // The applicant, the partner on the reference date and the co-residents: everyone
            // whose income counts for the rent allowance.
            var personen = new ObservableCollection<PersoonModel> { huurKlantbeeld.Aanvrager };
            if (huurKlantbeeld.ToeslagPartnerOpPeildatum != null)
            {
                personen.Add(huurKlantbeeld.ToeslagPartnerOpPeildatum);
            }

            foreach (var medebewoner in huurKlantbeeld.MedebewonersOpPeildatum)
            {
                personen.Add(medebewoner);
            }

            Personen = personen;
        }
    }
}
