/*
 * Turns one ServiceKosten record into display rows for a modal page. The constructor calls Add
 * once per kind of cost in a fixed order: energy, cleaning, caretaker, then service and recreation
 * rooms. Add drops the empty kinds and formats the rest as euro strings, so the list holds between
 * zero and four rows. The page is opened modally inside a NavigationPage and closes itself with
 * ClosePageCommand.
 */
using System.Collections.Generic;
using System.Windows.Input;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.Huurtoeslag
{
    /// <summary>
    /// The service costs of the dwelling: per kind of cost the amount given and the amount
    /// counted in the rent allowance.
    /// </summary>
    public class ServiceKostenInfoViewModel : AbstractViewModel
    {
        public ServiceKostenInfoViewModel(ServiceKosten serviceKosten)
        {
            // The list must exist before the four Add calls below, because each of them appends to
            // it.
            Servicekosten = new List<ServiceKostenItemViewModel>();
            Add(ServiceKostenType.Energiekosten, serviceKosten.EnergiekostenOpgegeven, serviceKosten.EnergiekostenToegepast);
            Add(ServiceKostenType.Schoonmaakkosten, serviceKosten.SchoonmaakkostenOpgegeven, serviceKosten.SchoonmaakkostenToegepast);
            Add(ServiceKostenType.Huismeesterkosten, serviceKosten.HuismeesterkostenOpgegeven, serviceKosten.HuismeesterkostenToegepast);
            Add(ServiceKostenType.DienstEnRecreatieruimtenKosten, serviceKosten.DienstEnRecreatieruimtenkostenOpgegeven, serviceKosten.DienstEnRecreatieruimtenkostenToegepast);
        }

        public List<ServiceKostenItemViewModel> Servicekosten { get; }

        /// <summary>
        /// Pops the modal that the rent allowance overview pushed, which leaves the overview
        /// underneath it.
        /// </summary>
        public ICommand ClosePageCommand => new Command(async () => await Navigation.PopModalAsync());

        /// <summary>
        /// A kind of cost with neither amount is left out.
        /// </summary>
        private void Add(ServiceKostenType type, decimal? opgegeven, decimal? toegepast)
        {
            // Only both amounts being null drops a row. With opgegeven null and toegepast 12.50, a
            // row is still made: it shows the given amount from 0 and also the applied 12.50.
            if (opgegeven == null && toegepast == null) return;

            // TypeName is the enum member's name put into sentence case. The applied amount is
            // shown only when toegepast has a value.
            Servicekosten.Add(new ServiceKostenItemViewModel
            {
                TypeName = type.ToString().CamelCaseToSentenceCase(),
                OpgegevenText = "Opgegeven bedrag",
                OpgegevenBedrag = (opgegeven ?? 0).ToEuroString(),
                ShowToegepastBedrag = toegepast.HasValue,
                ToegepastBedrag = toegepast?.ToEuroString()
            });
        }
    }

    public class ServiceKostenItemViewModel
    {
        public string TypeName { get; set; }
        public string OpgegevenText { get; set; }
        public string OpgegevenBedrag { get; set; }
        public bool ShowToegepastBedrag { get; set; }
        public string ToegepastBedrag { get; set; }
    }
}
