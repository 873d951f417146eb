/*
 * Shows a cleaned-up list of change items and sends them one by one on submit, stopping at the
 * first failure. Each item carries its own SubmitAction and Result. The view model keeps a send
 * list, a list of items already sent and a failure flag, so a retry skips what already went
 * through. The resulting HTTP status decides between finishing and an error alert. Finishing may
 * first show a pre-MAC notice, then reports feedback. Each status is also sent to analytics
 * together with the user's pilot flag.
 */
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Samenvatting
{
    public class WijzigingsSamenvattingViewModel : AbstractViewModel
    {
        #region variables

        /// <summary>
        /// Resolved once from the service container. It is used only to report a successful change
        /// before finishing.
        /// </summary>
        private readonly FeedbackService _feedbackService;
        Action _cancel;
        Action _finish;
        /// <summary>
        /// True while a send run is active. CanSubmit disables the button through it.
        /// </summary>
        bool _submitting;
        private int _jaar;

        public WijzigingsSamenvattingViewModel(string title, string subtitle, int jaar, List<DeelWijzigingViewModel> wijzigingen,
            EditFlow flow, Action cancel, Action finish, bool isLastPage = true)
        {
            Title = title;
            Subtitle = subtitle;
            // isLastPage picks between two button texts. It is true unless the caller passes
            // false.
            PrimaryButtonText = isLastPage ? Resources.Resources.KN004 : Resources.Resources.KN007;
            _wijzigingenSuccesvolVerstuurd = new List<DeelWijzigingViewModel>();
            _cancel = cancel;
            _finish = finish;
            _flow = flow;
            _feedbackService = ServiceContainer.Resolve<FeedbackService>();
            _jaar = jaar;
            // The same condition the controller uses to skip the wait step: pre-MAC is active and
            // the year is the one right after SelranexEndYear.
            PreMacPeriodActive = GlobalAppSettings.Settings.PreMacPeriodActive
                                  && jaar == GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear + 1;
            PreMacInfo = string.Format(Resources.Resources.LA252, jaar);

            if (flow == EditFlow.AdviserenOverKoiLeveringFlow)
            {
                CancelButtonText = Resources.Resources.LA207;
            }
            else
            {
                CancelButtonText = Resources.Resources.KN003;
            }  

            // Copied before filtering, so items dropped from the display below are still sent. The
            // copy shares the item objects, so the line filtering applies to both lists.
            _wijzigingenTeVersturen = new List<DeelWijzigingViewModel>(wijzigingen);
            // This is the caller's own list instance, so the RemoveAll below also changes the
            // caller's list.
            Wijzigingen = wijzigingen;
            //Verwijder items waarvan regels count 0 is
            Wijzigingen.RemoveAll(x => x.Regels == null || !x.Regels.Any());

            //verwijder 'lege' regels die geen waarde EN geen titel hebben
            for (int i = 0; i < Wijzigingen.Count; i++)
            {
                if (Wijzigingen[i].Regels != null && Wijzigingen[i].Regels.Any())
                {
                    // A line with only a title or only a value stays, and a line with neither is
                    // dropped. An item that loses all its lines here stays in Wijzigingen with an
                    // empty Regels.
                    Wijzigingen[i].Regels = Wijzigingen[i].Regels.Where(x => !string.IsNullOrEmpty(x.Waarde) || !string.IsNullOrEmpty(x.InfoBlokTitle)).ToList();
                }

                // Items that filtering left without lines get no last list item.
                var laatsteRegel = Wijzigingen[i].Regels?.LastOrDefault();
                if (laatsteRegel != null)
                    laatsteRegel.IsLastListItem = true;
            }
        }

        #endregion

        #region properties

        private string _title;

        public string Title
        {
            get { return _title; }
            private set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private string _subtitle;

        public string Subtitle
        {
            get { return _subtitle; }
            private set
            {
                if (string.Equals(_subtitle, value, StringComparison.Ordinal))
                    return;
                _subtitle = value;
                OnPropertyChanged("Subtitle");
            }
        }

        private string _primaryButtonText;

        public string PrimaryButtonText
        {
            get { return _primaryButtonText; }
            private set
            {
                if (string.Equals(_primaryButtonText, value, StringComparison.Ordinal))
                    return;
                _primaryButtonText = value;
                OnPropertyChanged("PrimaryButtonText");
            }
        }

        bool _preMacPeriodActive;

        public bool PreMacPeriodActive
        {
            get { return _preMacPeriodActive; }
            set
            {
                if (_preMacPeriodActive == value)
                    return;
                _preMacPeriodActive = value;
                OnPropertyChanged("PreMacPeriodActive");
            }
        }

        private string _preMacInfo;

        public string PreMacInfo
        {
            get { return _preMacInfo; }
            set
            {
                if (string.Equals(_preMacInfo, value, StringComparison.Ordinal))
                    return;
                _preMacInfo = value;
                OnPropertyChanged("PreMacInfo");
            }
        }

        private string _cancelButtonText;

        public string CancelButtonText
        {
            get { return _cancelButtonText; }
            private set
            {
                if (string.Equals(_cancelButtonText, value, StringComparison.Ordinal))
                    return;
                _cancelButtonText = value;
                OnPropertyChanged("CancelButtonText");
            }
        }

        private List<DeelWijzigingViewModel> _wijzigingen;

        public List<DeelWijzigingViewModel> Wijzigingen
        {
            get { return _wijzigingen; }
            private set
            {
                // Reference comparison for lists, so assigning the same instance raises no change.
                if (Equals(_wijzigingen, value))
                    return;
                _wijzigingen = value;
                OnPropertyChanged("Wijzigingen");
            }
        }

        #endregion

        #region commands

        public ICommand CancelCommand
        {
            // A new Command on each read, wrapping the cancel action chosen by the caller.
            get => new Command(_cancel);
        }

        public ICommand SubmitCommand
        {
            // Read again whenever a SubmitCommand change is raised, which is how a new _submitting
            // value reaches CanSubmit on the button.
            get => AnalyticsCommandFromTask("SubmitCommand", Submit,
                CanSubmit, "Button");
        }

        #endregion

        #region functions

        private readonly EditFlow _flow;
        /// <summary>
        /// Items still to send. It shrinks on a retry.
        /// </summary>
        List<DeelWijzigingViewModel> _wijzigingenTeVersturen;
        /// <summary>
        /// Items a run sent successfully. After a failure they are used to prune the send list.
        /// </summary>
        List<DeelWijzigingViewModel> _wijzigingenSuccesvolVerstuurd;
        /// <summary>
        /// Set after a failed run, so the next Submit removes already-sent items first.
        /// </summary>
        private bool _versturenMislukt;

        /// <summary>
        /// Public, and also called with Created after a full run, so the success path goes through
        /// the same tracking and Finish.
        /// </summary>
        public async Task ShowDialog(HttpStatusCode statusCode)
        {
            // Fetched only for the analytics event below, converted with ConvertToJaNee.
            bool? isPilotDeelnemer = await AfgenomenOpvangService.Instance.GetIsPilotDeelnemerAsync(true);

            string aangemeldVoorKOI = $"IsPilotGebruiker: {isPilotDeelnemer.ConvertToJaNee()}";

            Analytics.TrackEvent("Wijzigingen", _flow.ToString(), statusCode.ToString());
            Analytics.TrackEvent("Wijzigingen", _flow.ToString(), aangemeldVoorKOI);

            // OK and Created finish the flow. PartialContent gets its own alert text and button,
            // and any other status gets the general failure alert. Only the success case leaves
            // the screen.
            switch (statusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.Created:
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

        async Task Finish()
        {
            if (PreMacPeriodActive)
            {
                // In the pre-MAC case, feedback and finish run in the alert's callback, after the
                // user closes the notice.
                await Dialogs.AlertAsync(string.Format(Resources.Resources.IN001, _jaar), Resources.Resources.IN002, Resources.Resources.KN010, () =>
                    {
                        _feedbackService.SuccesfulChange();
                        _finish.Invoke();
                    });
            }
            else
            {
                _feedbackService.SuccesfulChange();
                _finish.Invoke();
            }
        }

        bool CanSubmit(object arg) => !_submitting;

        async Task Submit()
        {
            // This flow sends nothing from here and goes straight to the finish action. When there
            // is no connection, neither branch runs and Submit returns without any message.
            if (_flow == EditFlow.GaatNaarBasisschool)
            {
                _finish.Invoke();
            }
            else if (ConnectivityHelper.IsConnectedToInternet())
            {
                // Declared outside the try so the catch can close the busy indicator if it was
                // opened.
                IDisposable lro = null;
                try
                {
                    lro = await LongRunningOperation.Start();
                    // Set after the busy indicator opens. After a fully successful run it stays
                    // true, so the button remains disabled while finishing.
                    _submitting = true;
                    OnPropertyChanged("SubmitCommand");

                    if (_versturenMislukt)
                    {
                        // Retry example: with A, B and C, where A was sent and B failed, this
                        // removes A, and the loop below resends B and then C.
                        _wijzigingenTeVersturen.RemoveAll(x => _wijzigingenSuccesvolVerstuurd.Contains(x));
                    }


                    foreach (var wijziging in _wijzigingenTeVersturen)
                    {
                        // Items that already succeeded are skipped here too, even without the
                        // retry pruning.
                        if (!wijziging.Result)
                        {
                            var result = await wijziging.SubmitAction();
                            //Als de NewStatusCode.Created is dan is succesvol aangepast
                            wijziging.Result = result == HttpStatusCode.Created || result == HttpStatusCode.OK;

                            if (!wijziging.Result)
                            {
                                // The busy indicator closes before the error alert appears. The
                                // remaining items are left for the next Submit.
                                lro.Dispose();
                                await ShowDialog(result);
                                _submitting = false;
                                _versturenMislukt = true;
                                OnPropertyChanged("SubmitCommand");
                                return;
                            }

                            _wijzigingenSuccesvolVerstuurd.Add(wijziging);
                        }
                    }

                    // Reached only when every item succeeded. It is reported as Created so that
                    // ShowDialog takes the success path.
                    lro.Dispose();
                    await ShowDialog(HttpStatusCode.Created);
                }
                catch (Exception ex)
                {
                    // After an exception the busy indicator is closed and the submit button is
                    // enabled again.
                    Analytics.TrackHandledException(ex);
                    // Null-conditional because LongRunningOperation.Start may have thrown before
                    // lro was assigned.
                    lro?.Dispose();
                    _submitting = false;
                    _versturenMislukt = true;
                    OnPropertyChanged("SubmitCommand");
                    await Dialogs.AlertAsync(Resources.Resources.FO008, Resources.Resources.FO006, Resources.Resources.KN005);
                }
            }
        }
        #endregion
    }
}
