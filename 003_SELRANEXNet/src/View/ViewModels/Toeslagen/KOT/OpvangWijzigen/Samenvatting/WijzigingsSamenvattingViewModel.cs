/*
 * Shows a summary of pending changes and sends them one by one. The constructor copies the send
 * list before it filters the displayed list and trims each part's rows. Submit awaits each part's
 * SubmitAction in order. The first result other than OK or Created stops the loop and goes to
 * ShowDialog, and parts already sent are remembered so that a retry skips them. When all parts
 * succeed, ShowDialog(Created) leads to Finish, which during the pre-MAC period shows a notice
 * before the feedback and finish calls. The _submitting flag disables the submit button while a
 * send is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting
{
    public class WijzigingsSamenvattingViewModel : AbstractViewModel
    {
        private readonly FeedbackService _feedbackService;
        private Action _cancel;
        private Action _finish;
        private bool _submitting;
        private int _jaar;
        private EditFlow _flow;
        private string _title;
        private string _subtitle;
        private string _primaryButtonText;
        private bool _preMacPeriodActive;
        private string _preMacInfo;
        private string _cancelButtonText;
        /// <summary>
        /// Parts still to be sent. This is a copy taken before filtering, so parts dropped from the
        /// display for having no rows are still sent.
        /// </summary>
        private List<DeelWijzigingViewModel> _wijzigingenTeVersturen;
        /// <summary>
        /// Parts whose send returned OK or Created; a retry uses this list to prune the send list.
        /// </summary>
        private List<DeelWijzigingViewModel> _wijzigingenSuccesvolVerstuurd;
        /// <summary>
        /// Set after a failed or thrown send; it makes the next Submit remove already-sent parts
        /// first.
        /// </summary>
        private bool _versturenMislukt;
        private List<DeelWijzigingViewModel> _wijzigingen;

        public WijzigingsSamenvattingViewModel(string title, string subtitle, int jaar, List<DeelWijzigingViewModel> wijzigingen, EditFlow flow, Action cancel, Action finish, bool isLastPage = true) : base(null)
        {
            Title = title;
            Subtitle = subtitle;
            // isLastPage chooses between two button texts.
            PrimaryButtonText = isLastPage ? Resources.Resources.KN004 : Resources.Resources.KN007;

            _wijzigingenSuccesvolVerstuurd = new List<DeelWijzigingViewModel>();

            _cancel = cancel;
            _finish = finish;
            _flow = flow;
            _feedbackService = ServiceContainer.Resolve<FeedbackService>();
            _jaar = jaar;
            // The pre-MAC notice applies only to the year right after SelranexEndYear, e.g. end year
            // 2023 and jaar 2024.
            PreMacPeriodActive = GlobalAppSettings.Settings.PreMacPeriodActive && jaar == GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear + 1;
            PreMacInfo = string.Format(Resources.Resources.LA252, jaar);
            // The cancel text differs only for AdviserenOverKoiLeveringFlow.
            CancelButtonText = flow == EditFlow.AdviserenOverKoiLeveringFlow
                ? Resources.Resources.LA207
                : Resources.Resources.KN003;

            _wijzigingenTeVersturen = new List<DeelWijzigingViewModel>(wijzigingen);

            Wijzigingen = wijzigingen;
            // Wijzigingen is the caller's list, so this removal also changes that list; the send
            // list copied just above keeps every part.
            Wijzigingen.RemoveAll(x => x.Regels == null || !x.Regels.Any());
            for (var i = 0; i < Wijzigingen.Count; i++)
            {
                // Rows with neither a value nor an info title are removed; if all are removed,
                // no row is marked as the last one.
                if (Wijzigingen[i].Regels != null && Wijzigingen[i].Regels.Any())
                    Wijzigingen[i].Regels = Wijzigingen[i].Regels.Where(x => (!string.IsNullOrEmpty(x.Waarde) || !string.IsNullOrEmpty(x.InfoBlokTitle))).ToList();
                // After filtering, Regels can be empty, which is why LastOrDefault is used and the
                // result is checked for null.
                var laatsteRegel = Wijzigingen[i].Regels.LastOrDefault();
                if (laatsteRegel != null)
                    laatsteRegel.IsLastListItem = true;
            }
        }

        public string Title
        {
            get { return _title; }
            private set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                OnPropertyChanged();
            }
        }

        public string Subtitle
        {
            get { return _subtitle; }
            private set
            {
                if (string.Equals(_subtitle, value, StringComparison.Ordinal)) return;
                _subtitle = value;
                OnPropertyChanged();
            }
        }

        public string PrimaryButtonText
        {
            get { return _primaryButtonText; }
            private set
            {
                if (string.Equals(_primaryButtonText, value, StringComparison.Ordinal)) return;
                _primaryButtonText = value;
                OnPropertyChanged();
            }
        }

        public bool PreMacPeriodActive
        {
            get { return _preMacPeriodActive; }
            set
            {
                if (_preMacPeriodActive == value) return;
                _preMacPeriodActive = value;
                OnPropertyChanged();
            }
        }

        public string PreMacInfo
        {
            get { return _preMacInfo; }
            set
            {
                if (string.Equals(_preMacInfo, value, StringComparison.Ordinal)) return;
                _preMacInfo = value;
                OnPropertyChanged();
            }
        }

        public string CancelButtonText
        {
            get { return _cancelButtonText; }
            private set
            {
                if (string.Equals(_cancelButtonText, value, StringComparison.Ordinal)) return;
                _cancelButtonText = value;
                OnPropertyChanged();
            }
        }

        public List<DeelWijzigingViewModel> Wijzigingen
        {
            get { return _wijzigingen; }
            private set
            {
                if (Equals(_wijzigingen, value)) return;
                _wijzigingen = value;
                OnPropertyChanged();
            }
        }

        public ICommand CancelCommand => new Command(_cancel);

        /// <summary>
        /// The getter builds a new command on each read, with CanSubmit as its check. Raising
        /// PropertyChanged for SubmitCommand therefore gives the binding a command that sees the
        /// current _submitting.
        /// </summary>
        public ICommand SubmitCommand =>
            AnalyticsCommandFromTask("SubmitCommand", Submit, CanSubmit, "Button");

        public async Task ShowDialog(HttpStatusCode statusCode)
        {
            // The pilot lookup is awaited before any analytics event or dialog, so the dialog
            // appears only after it completes.
            var isPilotOrganisatie = await AfgenomenOpvangService.Instance.GetIsPilotDeelnemerAsync(true);
            var isPilotOrganisatieLabel = $"IsPilotGebruiker: {StringHelper.ConvertToJaNee(isPilotOrganisatie)}";

            Analytics.TrackEvent("Wijzigingen", _flow.ToString(), statusCode.ToString());
            Analytics.TrackEvent("Wijzigingen", _flow.ToString(), isPilotOrganisatieLabel);

            // Created and OK lead to Finish. PartialContent gets its own message, and every other
            // status gets a generic error with a different button text.
            switch (statusCode)
            {
                case HttpStatusCode.Created:
                case HttpStatusCode.OK:
                    Analytics.TrackEvent("WijzigingVerstuurd", "VersturenGelukt");
                    await Finish();
                    break;
                case HttpStatusCode.PartialContent:
                    Analytics.TrackEvent("WijzigingVerstuurd", "VersturenMislukt");
                    await Dialogs.AlertAsync(Resources.Resources.FO025, Resources.Resources.FO006, Resources.Resources.KN010);
                    break;
                default:
                    Analytics.TrackEvent("WijzigingVerstuurd", "VersturenMislukt");
                    await Dialogs.AlertAsync(Resources.Resources.FO008, Resources.Resources.FO006, Resources.Resources.KN005);
                    break;
            }
        }

        private async Task Finish()
        {
            if (PreMacPeriodActive)
            {
                // During the pre-MAC period, the feedback call and finish action are passed to the
                // alert as its callback instead of running directly.
                await Dialogs.AlertAsync(string.Format(Resources.Resources.IN001, _jaar), Resources.Resources.IN002, Resources.Resources.KN010, () =>
                {
                    _feedbackService.SuccesfulChange();
                    _finish();
                });
            }
            else
            {
                _feedbackService.SuccesfulChange();
                _finish();
            }
        }

        private bool CanSubmit(object arg)
        {
            return !_submitting;
        }

        private async Task Submit()
        {
            // The GaatNaarBasisschool flow sends nothing and finishes at once.
            if (_flow == EditFlow.GaatNaarBasisschool)
            {
                _finish();
                return;
            }

            // Without a connection, the method returns without sending or changing any state.
            if (!ConnectivityHelper.IsConnectedToInternet())
                return;

            IDisposable lro = null;
            try
            {
                lro = await LongRunningOperation.Start();
                _submitting = true;
                OnPropertyChanged(nameof(SubmitCommand));
                // On a retry, parts already sent are removed first. For example, with parts A, B
                // and C, where A succeeded and B failed, the retry sends B and then C.
                if (_versturenMislukt)
                    _wijzigingenTeVersturen.RemoveAll(x => _wijzigingenSuccesvolVerstuurd.Contains(x));

                foreach (var wijziging in _wijzigingenTeVersturen)
                {
                    // Parts already marked with a true Result are skipped.
                    if (wijziging.Result)
                        continue;

                    var result = await wijziging.SubmitAction();
                    // Only Created or OK count as success; any other status, such as
                    // PartialContent, stops the loop.
                    wijziging.Result = result == HttpStatusCode.Created || result == HttpStatusCode.OK;

                    if (!wijziging.Result)
                    {
                        // The long-running operation is released before the error dialog is
                        // awaited. After the dialog, the button is enabled again for a retry.
                        lro.Dispose();
                        await ShowDialog(result);
                        _submitting = false;
                        _versturenMislukt = true;
                        OnPropertyChanged(nameof(SubmitCommand));
                        return;
                    }
                    else
                    {
                        _wijzigingenSuccesvolVerstuurd.Add(wijziging);
                    }
                }


                lro.Dispose();
                // Reached when every remaining part succeeded or was skipped, including when the
                // send list is empty. Passing Created routes to Finish.
                await ShowDialog(HttpStatusCode.Created);
            }
            catch (Exception ex)
            {
                // An exception releases the progress operation, shows an error and enables the
                // button again for a retry of the remaining parts.
                Analytics.TrackHandledException(ex);
                // The null-conditional call covers an exception thrown by
                // LongRunningOperation.Start before lro was assigned.
                lro?.Dispose();
                _submitting = false;
                _versturenMislukt = true;
                OnPropertyChanged(nameof(SubmitCommand));
                await Dialogs.AlertAsync(Resources.Resources.FO008, Resources.Resources.FO006, Resources.Resources.KN005);
            }
        }
    }
}
