/*
 * Coordinates the page sequence for changing childcare. A first step collects a queue of changes,
 * then one second-step page follows per queued change, an end-date page is inserted whenever a
 * change asks for one, and a summary closes the flow. Either Start overload sets the child, start
 * date, cancel action and flow, and every later step reuses them, so a Start must run before the
 * step callbacks. Step2Next is the completion callback of every step page, the end-date page
 * included, so control returns here after each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Edit
{
    public class OpvangWijzigenController : BaseController
    {
        private KotKlantbeeldKindModel _lastKinderopvang;
        private DateTime _ingangsDatum;

        private Queue<KeyValuePair<string, string>> _changeQueue;
        /// <summary>
        /// The number of queued changes, taken from the queue's length. Step2Next compares the page
        /// index against it to decide between another step and the summary.
        /// </summary>
        private int _count;

        private List<DeelWijzigingViewModel> _completedChanges;
        private Action _cancelAction;

        private EditFlow _flow;

        public Page Start(KotKlantbeeldKindModel lastKinderopvang, DateTime ingangsDatum)
        {
            _lastKinderopvang = lastKinderopvang;
            _ingangsDatum = ingangsDatum;
            _cancelAction = CancelKotWijziging;
            _flow = EditFlow.OpvangWijzigen;

            return new EditStep1Page
            {
                BindingContext = new EditStep1ViewModel(_lastKinderopvang, _ingangsDatum, Step1Next, _cancelAction)
            };
        }

        /// <summary>
        /// Skips the first step because the queue is already known. A non-empty voorstelUrenOpvang
        /// selects the Actiebericht flow with its own cancel action; otherwise the Opvang flow is
        /// used.
        /// </summary>
        public Page Start(KotKlantbeeldKindModel lastKinderopvang, DateTime ingangsDatum, DateTime? datumEinde, Queue<KeyValuePair<string, string>> changeQueue, int count, string voorstelUrenOpvang = null)
        {
            _lastKinderopvang = lastKinderopvang;
            _ingangsDatum = ingangsDatum;

            _changeQueue = changeQueue;
            _count = changeQueue.Count;

            _cancelAction = string.IsNullOrEmpty(voorstelUrenOpvang)
                                ? (Action)CancelKotWijziging
                                : CancelActieberichtWijziging;

            _flow = string.IsNullOrEmpty(voorstelUrenOpvang)
                        ? EditFlow.Opvang
                        : EditFlow.Actiebericht;

            var parameters = new WijzigingParameters
            {
                Kind = lastKinderopvang,
                ChangeCount = count,
                ChangeQueue = changeQueue,
                DatumIngang = ingangsDatum,
                DatumEinde = datumEinde,
                VoorstelUrenOpvang = voorstelUrenOpvang,
                Index = 1,
                CancelAction = _cancelAction,
                CompletedAction = Step2Next,
                Flow = _flow
            };

            return new EditStep2Page
            {
                BindingContext = new EditStep2ViewModel(parameters, null)
            };
        }

        /// <summary>
        /// Called by the first step with the queue it built. It sets the count from that queue and
        /// opens the second step at index 1 with no completed changes yet.
        /// </summary>
        public async void Step1Next(Queue<KeyValuePair<string, string>> changeQueue)
        {
            _changeQueue = changeQueue;
            _count = changeQueue.Count;

            var parameters = new WijzigingParameters
            {
                Kind = _lastKinderopvang,
                ChangeCount = _count,
                ChangeQueue = _changeQueue,
                DatumIngang = _ingangsDatum,
                Index = 1,
                CancelAction = _cancelAction,
                CompletedAction = Step2Next,
                Flow = _flow
            };

            await GetCurrentPage().Navigation.PushAsync(new EditStep2Page
            {
                BindingContext = new EditStep2ViewModel(parameters, null)
            });
        }

        public async void Step2Next(int index, List<DeelWijzigingViewModel> completedChanges)
        {
            // A missing WilEinddatumOpgeven key or a non-bool value counts as false.
            var einde = completedChanges.Last().Parameters.ContainsKey("WilEinddatumOpgeven")
                            ? completedChanges.Last().Parameters["WilEinddatumOpgeven"] as bool?
                            : false;

            // With three queued changes and no end-date request, index 1 opens index 2, and index
            // 3 leads to the summary. When an end date is requested, the same index is passed on,
            // so after the end-date page clears the flag the sequence continues from that index.
            if (einde.GetValueOrDefault())
            {
                var parameters = new WijzigingParameters
                {
                    Kind = _lastKinderopvang,
                    ChangeCount = _count,
                    ChangeQueue = _changeQueue,
                    DatumIngang = _ingangsDatum,
                    Index = index,
                    CompletedChanges = completedChanges,
                    CancelAction = _cancelAction,
                    CompletedAction = Step2Next,
                    Flow = _flow
                };

                await GetCurrentPage().Navigation.PushAsync(new EinddatumOpgevenPage
                {
                    BindingContext = new EinddatumOpgevenViewModel(parameters)
                });
            }
            else if (index < _count)
            {
                var parameters = new WijzigingParameters
                {
                    Kind = _lastKinderopvang,
                    ChangeCount = _count,
                    ChangeQueue = _changeQueue,
                    DatumIngang = _ingangsDatum,
                    Index = index + 1,
                    CompletedChanges = completedChanges,
                    CancelAction = _cancelAction,
                    CompletedAction = Step2Next,
                    Flow = _flow
                };

                await GetCurrentPage().Navigation.PushAsync(new EditStep2Page
                {
                    BindingContext = new EditStep2ViewModel(parameters, null)
                });
            }
            else
            {
                GoToSamenvatting(completedChanges);
            }
        }

        /// <summary>
        /// Keeps the final list and passes it, with the title texts, the start year, the flow and
        /// the cancel action, to the summary controller, then pushes the page it returns.
        /// </summary>
        private async void GoToSamenvatting(List<DeelWijzigingViewModel> completedChanges)
        {
            _completedChanges = completedChanges;

            var samenvattingController = new SamenvattingController();

            var page = samenvattingController.StartKotSamenvatting(
                string.Format(Resources.Resources.LA149, _lastKinderopvang.VolledigeNaam),
                Resources.Resources.LA142,
                _ingangsDatum.Year,
                _flow,
                _completedChanges,
                _cancelAction);

            await GetCurrentPage().Navigation.PushAsync(page);
        }
    }
}
