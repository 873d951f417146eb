/*
 * Loads the child budget data for a fixed reference date through the shared KgbKlantbeeldService
 * and maps it onto the base overview's bindings plus a list of children. OnAppearing and
 * RefreshCommand both lead to GetKgbKlantbeeld, which awaits the service, maps the model the
 * service then holds and clears the busy flag. The monthly schedule command also reads that
 * service model, so it depends on a load having happened. Other commands open an info popup, the
 * photo flow for one child and the income change flow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Security;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.Toeslagen;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.FotoUpload;
using SELRANEX.Net.View.ViewModels.Inkomen;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KGB
{
    /// <summary>
    /// View model for one year's child budget overview, loaded for the reference date given at
    /// construction: the yearly amount, the children it is paid for and the incomes counted.
    /// </summary>
    public class KgbOverzichtViewModel : BaseToeslagenOverzichtViewModel
    {
        /// <summary>
        /// Used for every load and for the income flow. Its year also decides whether the
        /// different-year message is shown.
        /// </summary>
        private readonly DateTime _peilDatum;
        private List<KindViewModel> _kinderen;

        public KgbOverzichtViewModel(DateTime peildatum)
        {
            _peilDatum = peildatum;
            Toeslagjaar = GlobalAppSettings.Settings.ChosenYear;
            // The title is the enum member's name in sentence case followed by the chosen year.
            PageTitle = $"{Toeslag.KindgebondenBudget.ToString().CamelCaseToSentenceCase()} {Toeslagjaar}";
        }

        public List<KindViewModel> Kinderen
        {
            get => _kinderen;
            set
            {
                // This compares references. Each mapping builds a new list, so every successful
                // load raises the change.
                if (Equals(_kinderen, value)) return;

                _kinderen = value;
                OnPropertyChanged(nameof(Kinderen));
            }
        }

        public ICommand MaandoverzichtCommand =>
            new Command(() =>
            {
                // Takes the monthly amounts from the model the service currently holds, which is
                // the last one it loaded.
                Navigation.PushAsync(
                    new ToeslagenSchemaPage(new MaandOverviewSchemaViewModel(KgbKlantbeeldService.Instance.KgbKlantbeeld.Maandbedragen, $"{Resources.Resources.LA077} {Toeslag.KindgebondenBudget.ToString().CamelCaseToSentenceCase().ToLower()}")));
            });

        /// <summary>
        /// Awaits the full load. Because GetKgbKlantbeeld clears IsBusy at its end, the refresh
        /// indicator stops once the data is mapped.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await GetKgbKlantbeeld());

        public ICommand KinderenInfoCommand => new Command(async () =>
        {
            Analytics.TrackPage(AnalyticsCategories.DetailsKgbKinderen);
            var viewModel = new GenericPopupViewModel
            {
                Title = Resources.Resources.LA361,
                Image = null,
                Text = "Dit zijn de kinderen voor wie u kindgebonden budget krijgt.",
                CloseCommand = new Command(async () => await PopupNavigation.Instance.PopAllAsync()),
                CloseButtonText = Resources.Resources.KN010
            };
            // The popup's own close command pops every open popup, not just this one.
            await PopupNavigation.Instance.PushAsync(new GenericPopupPage(viewModel));
        });

        public ICommand FotoCommand => new Command<KindViewModel>(async (kind) =>
        {
            var fotoUploadController = new FotoUploadController();
            // The controller builds the page for this one child. It is pushed on the normal stack,
            // not modally.
            Page page = await fotoUploadController.Start(kind, Toeslag.KindgebondenBudget);
            await Navigation.PushAsync(page);
        });

        public ICommand WijzigInkomen => new Command(async (p) =>
        {
            var controller = new InkomenWijzigenController();
            // Passes the reference date, so the income flow starts from this year's child budget.
            await controller.StartFromSpecificToeslagOverzicht(Toeslag.KindgebondenBudget, _peilDatum);
        });

        public override async void OnAppearing()
        {
            base.OnAppearing();
            // As on the other overviews: the first appearance raises the busy flag, which makes
            // the refresh view load; later appearances reload directly.
            if (HasLoadedForFirstTime)
            {
                await GetKgbKlantbeeld();
            }
            else
            {
                IsBusy = true;
            }
        }

        /// <summary>
        /// IsBusy is cleared and HasLoadedForFirstTime set whether the load or the mapping failed
        /// or not. Later appearances therefore always reload directly.
        /// </summary>
        private async Task GetKgbKlantbeeld()
        {
            await KgbKlantbeeldService.Instance.GetKgbKlantbeeld(_peilDatum);

            // The service keeps the last model it loaded, so a failed call shows that one.
            try
            {
                if (KgbKlantbeeldService.Instance.KgbKlantbeeld != null)
                {
                    MapToViewModel(KgbKlantbeeldService.Instance.KgbKlantbeeld);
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

        private void MapToViewModel(KgbKlantbeeldModel kgbKlantbeeld)
        {
            Totaalbedrag = kgbKlantbeeld.Jaarbedrag;
            HasOpenstaandeMeldingen = kgbKlantbeeld.MeldingenInBehandeling;
            // Example: a reference date in 2022 seen in 2023 sets the flag. The message is
            // formatted with that date either way.
            ShowDifferentYearMessage = _peilDatum.Year != DateTimeService.Instance.Now.Year;
            DifferentYearMessage = string.Format(Resources.Resources.LA108, _peilDatum.ToAppDateFormat());

            // Youngest first, as on the childcare overview.
            Kinderen = kgbKlantbeeld.KinderenOpPeildatum.OrderByDescending(x => x.Geboortedatum).Select((kind, index) => MapKind(kind, index)).ToList();

            // The applicant always comes first and the partner is added only when present. Unlike
            // the rent allowance, no co-residents are counted here.
            var personen = new ObservableCollection<PersoonModel> { kgbKlantbeeld.Aanvrager };
            if (kgbKlantbeeld.ToeslagPartnerOpPeildatum != null)
            {
                personen.Add(kgbKlantbeeld.ToeslagPartnerOpPeildatum);
            }

            Personen = personen;
        }

        /// <summary>
        /// The child's photo is the one the photo flow keeps under the hash of the BSN, as on the
        /// childcare overview; a photo that cannot be read counts as absent.
        /// </summary>
        private static KindViewModel MapKind(KindModel kind, int index)
        {
            // The file name is the SHA-256 hash of the BSN plus ".png". A missing file leaves foto
            // null and HasFoto false.
            string fileName = HashingService.ComputeSha256Hash(kind.BSN) + ".png";
            ImageSource foto = null;
            if (LocalStorage.FileExists(fileName))
            {
                try
                {
                    byte[] bytes = LocalStorage.ReadEncryptedImage(fileName);
                    // The lambda keeps the decrypted bytes and returns a fresh stream each time
                    // the image source is read.
                    foto = ImageSource.FromStream(() => new System.IO.MemoryStream(bytes));
                }
                catch (Exception ex)
                {
                    Analytics.TrackHandledException(ex, new Dictionary<string, string> { { "Method", "MapKind" }, { "ExceptionMessage", ex.Message ?? "" } });
                }
            }

            // Index is the position after sorting, so 0 is the youngest child.
            return new KindViewModel
            {
                BSN = kind.BSN,
                VolledigeNaam = kind.VolledigeNaam,
                Index = index,
                Foto = foto,
                HasFoto = foto != null
            };
        }
    }
}
