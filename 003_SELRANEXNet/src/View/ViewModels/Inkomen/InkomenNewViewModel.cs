/*
 * Collects a new income amount for one person and year, then hands a summary of the change to the
 * next step. The constructor fills the question text and any existing amount from the given
 * Selector. Text typed into InkomenAsString is parsed into Inkomen, and a non-null Inkomen enables
 * Volgende. Volgende writes the amount back onto the same Selector and passes on a
 * DeelWijzigingViewModel that shows name, masked BSN and amount; its SubmitAction sends the update
 * only when the next step calls it.
 */
using System;
using System.Net.Http;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen;
using Xamarin.Essentials;
using Xamarin.Forms;
using static System.String;

namespace SELRANEX.Net.View.ViewModels.Inkomen
{
    using Resources = SELRANEX.Net.Resources.Resources;

    public class InkomenNewViewModel : AbstractViewModel
    {
        private readonly Action<DeelWijzigingViewModel> _nextAction;
        private readonly Action _cancelAction;

        private Selector _persoonMetInkomen;
        private string _jaarVraag;
        private int? _inkomen;
        private string _inkomenAsString;
        private string _pageTitle;

        public InkomenNewViewModel(Selector chosenPerson, Action<DeelWijzigingViewModel> nextAction, Action cancelAction) : base(null)
        {
            PageTitle = Resources.LA069;
            _nextAction = nextAction;
            _cancelAction = cancelAction;

            // The logged-in citizen gets a question that needs only the year; anyone else also
            // gets their name in the text.
            if (chosenPerson.BSN == InkomenService.Instance.Inkomens.IngelogdeBurger.BSN)
                JaarVraag = string.Format(Resources.LA100, chosenPerson.Jaar);
            else
                JaarVraag = string.Format(Resources.LA008, chosenPerson.Naam, chosenPerson.Jaar);
            MetInkomen = chosenPerson;

            // An income of 0 is treated as nothing entered, so InkomenAsString and Inkomen stay
            // null and Volgende starts disabled.
            if (chosenPerson.Inkomen != 0)
                InkomenAsString = chosenPerson.Inkomen.ToString();
        }

        public Selector MetInkomen
        {
            get => _persoonMetInkomen;
            set
            {
                if (Equals(_persoonMetInkomen, value))
                    return;
                RefreshView(ref _persoonMetInkomen, value, nameof(Volgende));
                RefreshView(ref _persoonMetInkomen, value, nameof(MetInkomen));
            }
        }

        public string JaarVraag
        {
            get => _jaarVraag;
            set
            {
                if (string.Equals(_jaarVraag, value, StringComparison.Ordinal))
                    return;
                RefreshView(ref _jaarVraag, value, nameof(JaarVraag));
            }
        }

        public int? Inkomen
        {
            get => _inkomen;
            set
            {
                if (Equals(_inkomen, value))
                    return;
                // Volgende builds a new Command on every read, so passing its name to RefreshView
                // makes a bound control fetch a command whose canExecute sees the new Inkomen.
                RefreshView(ref _inkomen, value, nameof(Volgende));
                RefreshView(ref _inkomen, value, nameof(Inkomen));
            }
        }

        public string PageTitle
        {
            get => _pageTitle;
            set
            {
                if (string.Equals(_pageTitle, value, StringComparison.Ordinal))
                    return;
                RefreshView(ref _pageTitle, value, nameof(PageTitle));
            }
        }

        public string InkomenAsString
        {
            get => _inkomenAsString;
            set
            {
                if (string.Equals(_inkomenAsString, value, StringComparison.Ordinal))
                    return;
                RefreshView(ref _inkomenAsString, value, nameof(Volgende));
                RefreshView(ref _inkomenAsString, value, nameof(InkomenAsString));
                // Separators are stripped before parsing, so "45.000" becomes 45000. Empty,
                // non-numeric or out-of-int-range text gives null, which disables Volgende.
                Inkomen = int.TryParse(value.Replace(",", Empty).Replace(".", Empty).Trim(), out var inkomen) ? (int?) inkomen : null;
            }
        }

        /// <summary>
        /// Opens the configured estimate page outside the app. Only a platform that cannot launch
        /// it is caught, and that case gets an alert instead.
        /// </summary>
        public ICommand Schatten => new Command(async () =>
        {
            try
            {
                Analytics.TrackEvent("ExterneLink", "RekenhulpInkomen");
                await Launcher.OpenAsync(new Uri(Configuration.GlobalAppSettings.Settings.SchattenURL));
            }
            catch (FeatureNotSupportedException)
            {
                await Dialogs.AlertAsync(Resources.IN052, Resources.FO043, Resources.KN005, null);
            }
        });

        public ICommand Annuleren => new Command(() => { _cancelAction.Invoke(); });

        public ICommand Volgende => new Command(obj =>
        {
            // Inkomen.Value is read without a check; the canExecute predicate Inkomen != null is
            // what enables this command. SubmitAction reads MetInkomen and Inkomen when it runs,
            // not when the rows are built.
            var nieuw = new DeelWijzigingViewModel
            {
                Regels = new System.Collections.Generic.List<WijzigingsRegel>
                {
                    new WijzigingsRegel
                    {
                        // For the logged-in citizen, the full name comes from the income service
                        // rather than from the Selector.
                        Label = Resources.LA010, Waarde = MetInkomen.BSN == InkomenService.Instance.Inkomens.IngelogdeBurger.BSN ?
                            InkomenService.Instance.Inkomens.IngelogdeBurger.VolledigeNaam : MetInkomen.Naam,
                    },
                    new WijzigingsRegel {Label = Resources.LA011, Waarde = StringHelper.StarredBSN(MetInkomen.BSN)},
                    new WijzigingsRegel {Label = string.Format(Resources.LA013, MetInkomen.Jaar), Waarde = StringHelper.ToEuroString(Inkomen.Value)}
                },
                SubmitAction = async () => await PoortInMapperService.Instance.UpdateInkomen(MetInkomen.BSN, MetInkomen.Jaar, Inkomen.Value)
            };
            // The amount is written onto the caller's Selector before anything is submitted, so it
            // changes even if the next step never runs SubmitAction.
            MetInkomen.Inkomen = Inkomen.Value;
            _nextAction.Invoke(nieuw);
        }, arg => Inkomen != null);
    }
}
