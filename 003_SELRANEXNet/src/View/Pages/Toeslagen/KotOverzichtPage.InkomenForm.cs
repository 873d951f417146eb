/*
 * Loads client-specific income data from a service when the page opens and hands the first entry's
 * income list both to an on-screen mapping extension and to a shared provider instance. Switch
 * handlers show, hide, enable or rebuild parts of the layout. The navigation buttons disable the
 * call-to-action button while a modal push or pop is awaited.
 */
using SELRANEX.Net.i18n;
using SELRANEX.Net.View.Pages.Framework;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELRANEX.Net.Services.KOT.Interfaces;
using System.Threading.Tasks;
using SELRANEX.Net.Helpers.KOT.Extensions;
using SELRANEX.Net.Services.KOT.Data.Models;
using SELRANEX.Net.Services.Data.Enums;
using System.Collections.Generic;
using SELRANEX.Net.Helpers.KOT;
using SELRANEX.Net.Services.Flows.Interfaces;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    [XamlFilePath("View/Pages/Toeslagen/KOT/KotOverzichtPage.xaml")]
    public partial class KotOverzichtPage : MasterPage
    {
        #region [ctor + Dependencies]
        /// <summary>
        /// Resolved through DependencyService when the field initializers run, which is before
        /// either constructor body.
        /// </summary>
        private IKOTToeslagenRendementenService _kotinkomenService = DependencyService.Get<IKOTToeslagenRendementenService>();
        /// <summary>
        /// A single instance shared by any code that reads KOTInkomenObjectenProvider.Instance, so
        /// mapped values outlive this page.
        /// </summary>
        private KOTInkomenObjectenProvider _kotInkomenObjecten = KOTInkomenObjectenProvider.Instance;
        #endregion

        /// <summary>
        /// Fixed child index where the IsHuidig view is removed or reinserted; no shown code
        /// changes it.
        /// </summary>
        private int _firstStackLayoutElementCounter = 4;
        /// <summary>
        /// Fixed child index removed from BetaalwijzeContainer when the Else switch turns off.
        /// </summary>
        private int _secondStackLayoutElementCounter = 4;
        /// <summary>
        /// Stays 0 when the parameterless constructor is used, so the request then sends KLANTID 0.
        /// </summary>
        private int _klantenIndex;
        private List<KOTInkomen> _kootToeslagenInkomens;

        public KotOverzichtPage()
        {
            InitializeComponent();
        }

        public KotOverzichtPage(int index)
        {
            InitializeComponent();
            _klantenIndex = index;
        }

        public override async Task OpenPage()
        {
            await base.OpenPage();

            // VSTID is always sent as 1; only KLANTID varies by page.
            KOTInkomenResponse response = await _kotinkomenService.GetKlantSpecifiekeInformatie(new KOTInkomenRequest
            {
                VSTID = 1,
                KLANTID = _klantenIndex
            });

            if (response != null)
            {
                // Only the first nested entry is used; a non-null response is expected to contain
                // at least one.
                _kootToeslagenInkomens = response.KOTInkomens.KOTInkomens[0].KOTInkomens;

                MappingKotResponseToInkomenLayout(_kootToeslagenInkomens);
            }
        }

        private void MappingKotResponseToInkomenLayout(List<KOTInkomen> KOTInkomen)
        {
            // Mapping values on the screen
            KOTInkomen.MappingBetalingsWijze(this, AdresBetalingsVerzoeken, VerschilTekst);

            // Fill back values to check if there are any changes
            _kotInkomenObjecten.MappingKotResponseToInkomenLayout(KOTInkomen);
        }

        #region [Button calltoActions]
        private async void OnNextButtonclicked(object sender, EventArgs e)
        {
            // Blocks repeat taps until the modal push has been awaited.
            CallToActionButton.IsEnabled = false;
            await Navigation.PushModalAsync(new KopiEnScanPage());
            CallToActionButton.IsEnabled = true;
        }

        private async void OnBackButtonClicked(object sender, EventArgs e)
        {
            // Disables the same call-to-action button as the next handler, not a separate back
            // button.
            CallToActionButton.IsEnabled = false;
            // Returns to the previous page on the modal stack.
            await Navigation.PopModalAsync();
            CallToActionButton.IsEnabled = true;
        }
        #endregion

        #region [Layout manipulation blocks]
        private void Bedrag_Switched(object sender, ToggledEventArgs e)
        {
            // Switch on disables the amount form; switch off enables it.
            FillOutFormPart.IsEnabled = !e.Value; // Via deze formuliertje kan het bedrag worden opgegeven.
        }

        private void Aflossingsvrij_Switched(object sender, ToggledEventArgs e)
        {
            // Rendementen is niet aflossingsvrij of Rendementen is aflossingsvrij
            AflossingsVrijContainer.IsVisible = e.Value;
            // The two containers are always shown opposite each other.
            AflossingsContainer.IsVisible = !e.Value;
        }

        private void Else_Switched(object sender, ToggledEventArgs e)
        {
            IBANContainer.IsEnabled = e.Value;
            Sperrekening.IsEnabled = e.Value;

            // Turning the switch off removes the child at index 4; turning it on does not restore
            // it.
            if (e.Value == false)
            {
                BetaalwijzeContainer.Remove(_secondStackLayoutElementCounter);
            }
        }

        /// <summary>
        /// Removes a StackLayout element on Switched true value.
        /// </summary>
        private void IsHuidig_Switched(object sender, ToggledEventArgs e)
        {
            // Remove the child element if the callback value equals true
            if (e.Value)
            {
                IsHuidigContainer.Remove(_firstStackLayoutElementCounter);
            }
            else
            {
                var childView = new IsHuidig();
                // Each switch-off inserts a new IsHuidig instance instead of reusing the removed
                // one.
                IsHuidigContainer.Insert(_firstStackLayoutElementCounter, childView);
            }
        }
        #endregion

    }
}
