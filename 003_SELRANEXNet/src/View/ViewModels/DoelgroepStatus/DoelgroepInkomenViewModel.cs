/*
 * Drives one income step of a target-group flow. The question text is built once, depending on
 * whether the person is the logged-in citizen, and the typed text is parsed into a nullable income
 * on every change. Next hands that income to the completion callback supplied by the caller, and
 * Cancel calls the cancel callback. A separate command opens the external income estimate page.
 */
using System;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.DoelgroepStatus
{
    /// <summary>
    /// The new yearly income of the person in the year of the date, as on the income page: commas
    /// and dots are dropped, and text that is no whole number keeps Next disabled.
    /// </summary>
    public class DoelgroepInkomenViewModel : AbstractViewModel
    {
        private readonly Action<int> _completedAction;
        private readonly Action _cancelAction;
        private string _inkomenAsString;
        private int? _inkomen;

        public DoelgroepInkomenViewModel(DoelgroeperSelector doelgroeper, DateTime datum, DoelgroepStep step, Action<int> completedAction, Action cancelAction) : base(null)
        {
            _completedAction = completedAction;
            _cancelAction = cancelAction;
            // Comparing the BSN with the citizen's BSN picks the second-person wording for the
            // user and the third-person wording with the name for anyone else, both with the year
            // of the date.
            JaarVraag = doelgroeper.BSN.Equals(KotKlantbeeldService.Instance.KotKlantbeeld.Burger.BSN)
                ? string.Format(Resources.Resources.LA100, datum.Year)
                : string.Format(Resources.Resources.LA008, doelgroeper.Naam, datum.Year);
        }

        public string PageTitle => Resources.Resources.LA069;

        public string JaarVraag { get; }

        public string InkomenAsString
        {
            get => _inkomenAsString;
            set
            {
                if (string.Equals(_inkomenAsString, value, StringComparison.Ordinal))
                    return;
                _inkomenAsString = value;
                OnPropertyChanged();
                // Separators are stripped before parsing, so '32.500' or '32,500' becomes 32500;
                // text such as '12a', empty input or a value above int.MaxValue gives null.
                _inkomen = int.TryParse((value ?? string.Empty).Replace(",", string.Empty).Replace(".", string.Empty).Trim(), out var inkomen) ? (int?)inkomen : null;
                // Raising Volgende makes the binding fetch a new command, whose CanExecute sees
                // the updated income.
                OnPropertyChanged(nameof(Volgende));
            }
        }

        public ICommand Schatten => new Command(async () =>
        {
            try
            {
                Analytics.TrackEvent("ExterneLink", "RekenhulpInkomen");
                await Launcher.OpenAsync(new Uri(GlobalAppSettings.Settings.SchattenURL));
            }
            catch (FeatureNotSupportedException)
            {
                await Dialogs.AlertAsync(Resources.Resources.IN052, Resources.Resources.FO043, Resources.Resources.KN005, null);
            }
        });

        public ICommand Annuleren => new Command(() => _cancelAction());

        public ICommand Volgende => new Command(obj => _completedAction(_inkomen.Value), arg => _inkomen != null);
    }
}
