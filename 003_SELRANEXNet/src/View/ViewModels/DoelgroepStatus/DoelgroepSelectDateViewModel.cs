/*
 * Asks one date in the target-group flow and passes it to the completion callback. The
 * Ingangsdatum step is the stop question; every other step asks when work starts. The question
 * text depends on the step and, for the work question, on whether the selected person is the
 * citizen, which is checked by comparing BSNs. On the stop question a proposed end date from the
 * selected person can be shown and copied into the field. Setting IngangsDatum re-announces
 * NextCommand, so the button re-checks the date against MinDate and MaxDate.
 */
using System;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.HelpPages;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.DoelgroepStatus
{
    /// <summary>
    /// Asks a date of the target-group change: the end date of the activity, within ChosenYear, or
    /// the date work starts, from ChosenYear up to the year after the last year the app reports.
    /// An action message may propose the end date.
    /// </summary>
    public class DoelgroepSelectDateViewModel : AbstractViewModel
    {
        private readonly DoelgroeperSelector _doelgroeper;
        private readonly Action<DateTime> _completedAction;
        private readonly Action _cancelAction;
        /// <summary>
        /// Stays null until the user picks a date or copies the proposal, which keeps Next disabled
        /// until then.
        /// </summary>
        private DateTime? _ingangsDatum;

        public DoelgroepSelectDateViewModel(DoelgroeperSelector doelgroeper, DoelgroepStep step, Action<DateTime> completedAction, Action cancelAction) : base(null)
        {
            _doelgroeper = doelgroeper;
            _completedAction = completedAction;
            _cancelAction = cancelAction;

            // The step named Ingangsdatum is the one that asks for the end date, and every
            // dependent property follows this flag.
            IsDoelgroepStopVraag = step == DoelgroepStep.Ingangsdatum;
            // For the partner, LA177 is formatted with the partner's name. The citizen gets LA176
            // without a name.
            var isBurger = doelgroeper.BSN.Equals(KotKlantbeeldService.Instance.KotKlantbeeld.Burger.BSN);
            VraagTekst = IsDoelgroepStopVraag
                ? Resources.Resources.LA028
                : isBurger ? Resources.Resources.LA176 : string.Format(Resources.Resources.LA177, doelgroeper.Naam);
            // Both questions share the same lower bound, 1 January of ChosenYear. For example, if
            // SelranexEndYear is N, the work question accepts dates up to 31 December of year N +
            // 1.
            MinDate = new DateTime(GlobalAppSettings.Settings.ChosenYear, 1, 1);
            MaxDate = IsDoelgroepStopVraag
                ? new DateTime(GlobalAppSettings.Settings.ChosenYear, 12, 31)
                : new DateTime(GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear + 1, 12, 31);
            // The proposal is shown only on the stop question and only when the selected person
            // carries a proposed stop date. Otherwise VoorstelText stays null.
            ShowVoorstelDatum = IsDoelgroepStopVraag && doelgroeper.VoorstelStopdatumDoelgroep.HasValue;
            if (ShowVoorstelDatum)
            {
                VoorstelText = $"Volgens onze gegevens is de activiteit gestopt op {doelgroeper.VoorstelStopdatumDoelgroep.Value.ToAppDateFormat()}.";
            }
        }

        public string Title => Resources.Resources.LA040;

        public string VraagTekst { get; }

        public bool IsDoelgroepStopVraag { get; }

        public bool ShowVoorstelDatum { get; }

        public string VoorstelTitel => Resources.Resources.LA127;

        public string VoorstelText { get; }

        public DateTime MinDate { get; }

        public DateTime MaxDate { get; }

        public DateTime? IngangsDatum
        {
            get => _ingangsDatum;
            set
            {
                // Setting the same value raises no change, so NextCommand is not rebuilt
                // needlessly.
                if (_ingangsDatum == value)
                {
                    return;
                }

                _ingangsDatum = value;
                // The binding re-reads NextCommand and gets a new Command whose CanExecute checks
                // the new date.
                OnPropertyChanged(nameof(NextCommand));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The proposal is assigned through the IngangsDatum setter, so Next is re-evaluated as if
        /// the user had picked that date.
        /// </summary>
        public ICommand VoorstelOvernemenCommand => new Command(() => IngangsDatum = _doelgroeper.VoorstelStopdatumDoelgroep);

        /// <summary>
        /// The help page is pushed modally inside its own NavigationPage through the INavigation
        /// that the page hands in, and it reuses the question text as its title.
        /// </summary>
        public ICommand StopDateHelpCommand => new Command(async () =>
        {
            Analytics.TrackEvent("HelpInfo", "Einddatum");
            await Navigation.PushModalAsync(new NavigationPage(new DoelgroepStopDatumHelpPage
            {
                BindingContext = new HelpViewModel(VraagTekst, "De einddatum is de laatste dag van de activiteit.")
            }));
        });

        public ICommand CancelCommand => new Command(() => _cancelAction());

        /// <summary>
        /// A date outside MinDate..MaxDate is refused.
        /// </summary>
        public ICommand NextCommand => new Command(obj => _completedAction(IngangsDatum.Value),
            arg => IngangsDatum.HasValue && IngangsDatum >= MinDate && IngangsDatum <= MaxDate);
    }
}
