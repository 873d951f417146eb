/*
 * Runs a multi-page wizard that changes a child's care arrangements when the child moves to
 * primary school. Start returns the first selection page, and its callback resets all state before
 * HandleFlow works through the chosen items in a fixed order: gastouder edits, kindercentrum
 * edits, stops, then new care. Each handler removes its own items from _opvangChanges and calls
 * NextFlow, which re-enters HandleFlow until the list is empty. The collected entries are then
 * shown on up to three chained summary pages, and Submit sends each entry's SubmitAction in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.BasisschoolFlow;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.New;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Edit;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.New;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.BasisschoolFlow
{
    /// <summary>
    /// Holds the whole wizard state in fields, so one instance serves one run of the flow. The page
    /// callbacks pass control back into this class, and each step pushes the next page onto the
    /// current navigation stack.
    /// </summary>
    public class BasisschoolFlowController : BaseController
    {
        /// <summary>
        /// Offset added to the kindercentrum step index to build the change ids in
        /// EditKindercentrumStep2. For example, index 3 gives IntHelper.ToGuid(1003).
        /// </summary>
        private const int _stoppenId = 1000;
        private FeedbackService _feedbackService;
        /// <summary>
        /// Holds id/title pairs for every care item being edited. Gastouders are enqueued first and
        /// kindercentra after them, and the same queue instance is handed to each edit page as
        /// ChangeQueue.
        /// </summary>
        private Queue<KeyValuePair<string, string>> _wijzigenChangeQueue = new Queue<KeyValuePair<string, string>>();
        /// <summary>
        /// Holds id/name pairs for each instelling chosen in the new-care pages, enqueued in
        /// NewStep2 before its settings page is shown.
        /// </summary>
        private Queue<KeyValuePair<string, string>> _nieuweOpvangQueue = new Queue<KeyValuePair<string, string>>();
        private KotKlantbeeldKindModel _lastKinderopvang;
        private DateTime _ingangsDatum;
        private List<OpvangChangeSelectorItem> _opvangChanges;
        private List<OpvangChangeSelectorItem> _kinderCentra;
        private string _huidigIdKoi;

        /// <summary>
        /// _gastouderCount also serves as the base for kindercentrum numbering. Kindercentrum steps
        /// are numbered _gastouderCount + 1 to _kinderCentraCount, so the step counter continues
        /// across both kinds of edits.
        /// </summary>
        private int _gastouderCount, _kinderCentraCount, _nieuweOpvangCount;
        private int _kinderCentraIndex, _nieuweOpvangIndex;

        /// <summary>
        /// Each list collects finished entries per kind of change. NextFlow concatenates them into
        /// _completedChanges in the order edit, stop, new, and that list is what Submit sends.
        /// </summary>
        private List<DeelWijzigingViewModel> _completedChangesEdit;
        private List<DeelWijzigingViewModel> _completedChangesNew;
        private List<DeelWijzigingViewModel> _completedChangesStop;
        private List<DeelWijzigingViewModel> _completedChanges;
        /// <summary>
        /// Entries already accepted by the server. After a failed send, Submit removes them from
        /// _completedChanges so that a retry does not send them again.
        /// </summary>
        private List<DeelWijzigingViewModel> _wijzigingenSuccesvolVerstuurd = new List<DeelWijzigingViewModel>();

        /// <summary>
        /// Set when a send returns a non-success status. The next Submit call then filters out
        /// entries that were already sent successfully.
        /// </summary>
        private bool _versturenMislukt;

        public BasisschoolFlowController(FeedbackService feedbackService)
        {
            _feedbackService = feedbackService;
        }

        /// <summary>
        /// Stores the child and start date that every later step reads, then builds the first page.
        /// The caller must show the returned page: this method does not navigate. Choosing changes
        /// on that page calls Step1Next, and cancelling calls CancelKotWijziging.
        /// </summary>
        public Page Start(KotKlantbeeldKindModel lastKinderopvang, DateTime ingangsDatum)
        {
            _lastKinderopvang = lastKinderopvang;
            _ingangsDatum = ingangsDatum;

            SelectOpvangChangePage opvangStep1Page = new SelectOpvangChangePage()
            {
                BindingContext = new SelectOpvangChangeViewModel(_lastKinderopvang, ingangsDatum, () => CancelKotWijziging(), (changes) => Step1Next(changes))
            };
            return opvangStep1Page;
        }

        /// <summary>
        /// Resetting before handling means that a second confirmation of the first page starts from
        /// empty lists and zero counters, instead of adding to the results of an earlier pass.
        /// </summary>
        private void Step1Next(List<OpvangChangeSelectorItem> changes)
        {
            ResetFlow();
            HandleFlow(changes);
        }

        private void ResetFlow()
        {
            _completedChangesEdit = new List<DeelWijzigingViewModel>();
            _completedChangesNew = new List<DeelWijzigingViewModel>();
            _completedChangesStop = new List<DeelWijzigingViewModel>();
            _completedChanges = new List<DeelWijzigingViewModel>();
            _wijzigenChangeQueue = new Queue<KeyValuePair<string, string>>();
            _nieuweOpvangQueue = new Queue<KeyValuePair<string, string>>();
            _kinderCentra = new List<OpvangChangeSelectorItem>();
            _opvangChanges = new List<OpvangChangeSelectorItem>();
            _gastouderCount = 0;
            _kinderCentraCount = 0;
            _kinderCentraIndex = 0;
            _nieuweOpvangIndex = 0;
            _nieuweOpvangCount = 0;
        }

        /// <summary>
        /// Chooses one branch per call. It handles all OpvangWijzigen items first, taking the
        /// gastouder branch whenever at least one gastouder is among them, then OpvangStoppen, then
        /// OpvangStarten. Every branch finishes by removing its items and calling NextFlow, which
        /// calls this method again with the shrunken list. For example, a selection of one
        /// gastouder edit and one stop takes three calls: the gastouder branch, then the stop
        /// branch, then NextFlow finds the list empty and opens the summaries.
        /// </summary>
        private async void HandleFlow(List<OpvangChangeSelectorItem> changes)
        {
            _opvangChanges = changes;

            if (_opvangChanges.Any(x => x.ChosenFlow == EditFlow.OpvangWijzigen))
            {
                List<OpvangChangeSelectorItem> wijzigFlows = _opvangChanges.FindAll(x => x.ChosenFlow == EditFlow.OpvangWijzigen);

                if (wijzigFlows.Any(x => x.Opvang.InstellingSoort == InstellingSoort.Gastouderopvang))
                {
                    await HandleGastouderFlow(wijzigFlows);
                }
                else
                {
                    await HandleKindercentrumFlow(wijzigFlows);
                }
            }
            else if (_opvangChanges.Any(x => x.ChosenFlow == EditFlow.OpvangStoppen))
            {
                HandleOpvangStoppen();
            }
            else if (_opvangChanges.Any(x => x.ChosenFlow == EditFlow.OpvangStarten))
            {
                await HandleNieuweOpvang();
            }
        }

        /// <summary>
        /// Completion callback of the gastouder edit pages, and the method that moves to the next
        /// gastouder. If the callback reports index 1 with _gastouderCount 2, a page for step 2 is
        /// pushed and given this same method as its callback. When it reports 2, the index is no
        /// longer below the count, so the results are stored, the gastouder edits are removed, and
        /// the flow continues.
        /// </summary>
        private async void EditGastouderStep2(int index, List<DeelWijzigingViewModel> completedChanges)
        {
            if (index < _gastouderCount)
            {
                WijzigingParameters model = new WijzigingParameters()
                {
                    Kind = _lastKinderopvang,
                    ChangeCount = _gastouderCount,
                    ChangeQueue = _wijzigenChangeQueue,
                    DatumIngang = _ingangsDatum,
                    Index = index + 1,
                    CompletedChanges = completedChanges,
                    CancelAction = CancelKotWijziging,
                    CompletedAction = EditGastouderStep2,
                    Flow = EditFlow.GaatNaarBasisschool
                };

                EditStep2Page editStep2Page = new EditStep2Page()
                {
                    BindingContext = new EditStep2ViewModel(model)
                };

                await GetCurrentPage().Navigation.PushAsync(editStep2Page);
            }
            else
            {
                // completedChanges is the list carried through the page parameters, so it is added
                // once, at the end, rather than on each step.
                _completedChangesEdit.AddRange(completedChanges);
                _opvangChanges.RemoveAll(x => x.ChosenFlow == EditFlow.OpvangWijzigen && x.Opvang.InstellingSoort == InstellingSoort.Gastouderopvang);
                NextFlow();
            }
        }

        /// <summary>
        /// Called after an instelling is chosen for the current kindercentrum. It records an entry
        /// for that kindercentrum and then opens its settings page, which reports back to
        /// EditKindercentrumStep3.
        /// </summary>
        private async void EditKindercentrumStep2(KotKlantbeeldInstellingModel koi)
        {
            WijzigingParameters model = new WijzigingParameters()
            {
                Kind = _lastKinderopvang,
                ChangeCount = 1,
                ChangeQueue = _wijzigenChangeQueue,
                DatumIngang = _ingangsDatum,
                Index = _kinderCentraIndex,
                CancelAction = CancelKotWijziging,
                CompletedAction = EditKindercentrumStep3,
                Flow = EditFlow.GaatNaarBasisschool
            };

            // Copies the field into a local so that the SubmitAction lambda keeps this
            // kindercentrum's id. EditKindercentrumStep3 changes _huidigIdKoi before the flow
            // ends, and a lambda reading the field would see that later value.
            string huidigIdKoi = _huidigIdKoi;
            // This entry has no rules and is added before the settings page runs. If the settings
            // page later reports entries with the same ChangeId, GoToEditSamenvatting keeps only
            // the last one added for that id.
            _completedChangesEdit.Add(new DeelWijzigingViewModel()
            {
                ChangeId = IntHelper.ToGuid(_kinderCentraIndex + _stoppenId),
                Regels = new List<WijzigingsRegel>(),
                Parameters = new Dictionary<string, object>
                {
                    { "KoiId", _huidigIdKoi },
                    { "Ingangsdatum", _ingangsDatum }
                },
                SubmitAction = () =>
                    PoortInMapperService.Instance.UpdateOpvang(0, _lastKinderopvang.BSN, _ingangsDatum, default,
                        huidigIdKoi, default, 0)
            });

            EditStep2Page settigsPage = new EditStep2Page()
            {
                BindingContext = new EditStep2ViewModel(model, koi)
            };

            await GetCurrentPage().Navigation.PushAsync(settigsPage);
        }

        /// <summary>
        /// Stores the reported entries, then moves to the next kindercentrum or ends the
        /// kindercentrum edits. For example, with 2 gastouders and 3 kindercentra,
        /// _kinderCentraCount is 5. Index 3 selects _kinderCentra[1] and sets the counter to 4,
        /// index 4 selects _kinderCentra[2] and sets it to 5, and index 5 ends the loop.
        /// </summary>
        private async void EditKindercentrumStep3(int index, List<DeelWijzigingViewModel> completedChanges)
        {
            _completedChangesEdit.AddRange(completedChanges);

            if (index < _kinderCentraCount)
            {
                // Subtracting _gastouderCount turns the continuous step number back into a
                // position in _kinderCentra. The first kindercentrum, at step _gastouderCount + 1,
                // was already opened by HandleKindercentrumFlow.
                _huidigIdKoi = _kinderCentra[index - _gastouderCount].Id;
                _kinderCentraIndex = index + 1;

                NewStep1Page step1Page = new NewStep1Page()
                {
                    BindingContext = new NewStep1ViewModel(_lastKinderopvang, _ingangsDatum, () => CancelKotWijziging(),
                        koi => EditKindercentrumStep2(koi), EditFlow.GaatNaarBasisschool, null, _huidigIdKoi)
                };
                await GetCurrentPage().Navigation.PushAsync(step1Page);
            }
            else
            {
                _opvangChanges.RemoveAll(x =>
                    x.ChosenFlow == EditFlow.OpvangWijzigen && x.Opvang.InstellingSoort ==
                                                            InstellingSoort.Kindercentrum);
                NextFlow();
            }
        }

        /// <summary>
        /// Queues the chosen instelling and opens its settings page. The page gets the current
        /// position and the total count of new-care items, and NewStep3 receives its result.
        /// </summary>
        private async void NewStep2(KotKlantbeeldInstellingModel koi)
        {
            _nieuweOpvangQueue.Enqueue(new KeyValuePair<string, string>(koi.Id, koi.Naam));

            WijzigingParameters model = new WijzigingParameters()
            {
                Kind = _lastKinderopvang,
                ChangeCount = _nieuweOpvangCount,
                ChangeQueue = _nieuweOpvangQueue,
                DatumIngang = _ingangsDatum,
                Index = _nieuweOpvangIndex,
                CancelAction = CancelKotWijziging,
                CompletedAction = NewStep3,
                Flow = EditFlow.NieuweOpvangInBasisschoolFlow
            };

            EditStep2Page settigsPage = new EditStep2Page()
            {
                BindingContext = new EditStep2ViewModel(model, koi)
            };

            await GetCurrentPage().Navigation.PushAsync(settigsPage);
        }

        /// <summary>
        /// Stores the reported new-care entries. It then opens another selection page until the
        /// index reaches _nieuweOpvangCount. For example, with 2 start items, index 1 pushes a
        /// second selection page with the counter at 2, and index 2 ends the new-care part.
        /// </summary>
        private async void NewStep3(int index, List<DeelWijzigingViewModel> completedChanges)
        {
            _completedChangesNew.AddRange(completedChanges);

            if (index < _nieuweOpvangCount)
            {
                // Every entry in _completedChangesNew must carry a string under "Id". A missing
                // key or a value of another type throws here. The ids are passed to the next
                // selection page together with the flag false.
                List<string> ids = _completedChangesNew.Select(x => (string) x.Parameters["Id"]).ToList();

                _nieuweOpvangIndex = index + 1;
                NewStep1Page step1Page = new NewStep1Page()
                {
                    BindingContext =
                        new NewStep1ViewModel(_lastKinderopvang, _ingangsDatum, () => CancelKotWijziging(),
                            koi => NewStep2(koi), EditFlow.NieuweOpvangInBasisschoolFlow, null, null, false, ids)
                };
                await GetCurrentPage().Navigation.PushAsync(step1Page);
            }
            else
            {
                _opvangChanges.RemoveAll(x => x.ChosenFlow == EditFlow.OpvangStarten);
                NextFlow();
            }
        }

        /// <summary>
        /// Starts the new-care part, counting one step per OpvangStarten item and numbering from 1.
        /// The first selection page gets no id list, because nothing has been added yet.
        /// </summary>
        private async Task HandleNieuweOpvang()
        {
            List<OpvangChangeSelectorItem> startFlows = _opvangChanges.FindAll(x => x.ChosenFlow == EditFlow.OpvangStarten);
            _nieuweOpvangCount = startFlows.Count;
            _nieuweOpvangIndex = 1;

            NewStep1Page step1Page = new NewStep1Page()
            {
                BindingContext = new NewStep1ViewModel(_lastKinderopvang, _ingangsDatum, () => CancelKotWijziging(), koi => NewStep2(koi), EditFlow.NieuweOpvangInBasisschoolFlow)
            };
            await GetCurrentPage().Navigation.PushAsync(step1Page);
        }

        /// <summary>
        /// Stops need no extra pages, so the entries are built directly from the selected
        /// instellingen and the flow moves on right away. Ids come from IntHelper.ToGuid(i + 10),
        /// so the first stop uses 10 and the second 11.
        /// </summary>
        private void HandleOpvangStoppen()
        {
            List<OpvangChangeSelectorItem> stopFlows = _opvangChanges.FindAll(x => x.ChosenFlow == EditFlow.OpvangStoppen);
            for (int i = 0; i < stopFlows.Count; i++)
            {
                _completedChangesStop.Add(MapStopWijziging(stopFlows[i].Opvang, IntHelper.ToGuid(i + 10)));
            }

            _opvangChanges.RemoveAll(x => x.ChosenFlow == EditFlow.OpvangStoppen);
            NextFlow();
        }

        /// <summary>
        /// Expects at least one kindercentrum among wijzigFlows: First() throws on an empty list.
        /// All kindercentra are queued up front, the first one becomes the current id, and
        /// numbering continues after any gastouder steps already done.
        /// </summary>
        private async Task HandleKindercentrumFlow(List<OpvangChangeSelectorItem> wijzigFlows)
        {
            _kinderCentra = wijzigFlows.FindAll(x => x.Opvang.InstellingSoort == InstellingSoort.Kindercentrum);

            _huidigIdKoi = _kinderCentra.First().Id;
            _kinderCentra.ForEach(x => _wijzigenChangeQueue.Enqueue(new KeyValuePair<string, string>(x.Id, x.Title)));

            _kinderCentraIndex = _gastouderCount + 1;
            _kinderCentraCount = _gastouderCount + _kinderCentra.Count;

            NewStep1Page step1Page = new NewStep1Page()
            {
                BindingContext = new NewStep1ViewModel(_lastKinderopvang, _ingangsDatum, () => CancelKotWijziging(),
                    koi => EditKindercentrumStep2(koi), EditFlow.GaatNaarBasisschool, null, _huidigIdKoi)
            };
            await GetCurrentPage().Navigation.PushAsync(step1Page);
        }

        /// <summary>
        /// Queues every gastouder edit and opens the first edit page at index 1. Unlike the
        /// kindercentrum branch, no selection page comes first.
        /// </summary>
        private async Task HandleGastouderFlow(List<OpvangChangeSelectorItem> wijzigFlows)
        {
            List<OpvangChangeSelectorItem> gastouders = wijzigFlows.FindAll(x => x.Opvang.InstellingSoort == InstellingSoort.Gastouderopvang);

            gastouders.ForEach(x => _wijzigenChangeQueue.Enqueue(new KeyValuePair<string, string>(x.Id, x.Title)));

            _gastouderCount = gastouders.Count;

            WijzigingParameters model = new WijzigingParameters()
            {
                Kind = _lastKinderopvang,
                ChangeCount = _gastouderCount,
                ChangeQueue = _wijzigenChangeQueue,
                DatumIngang = _ingangsDatum,
                Index = 1,
                CancelAction = CancelKotWijziging,
                CompletedAction = EditGastouderStep2,
                Flow = EditFlow.GaatNaarBasisschool
            };

            EditStep2Page editStep2Page = new EditStep2Page()
            {
                BindingContext = new EditStep2ViewModel(model)
            };

            await GetCurrentPage().Navigation.PushAsync(editStep2Page);
        }

        /// <summary>
        /// The loop ends once every handler has removed its items. Only then are the three lists
        /// merged into the send list, in the order edit, stop, new, which is also the order in
        /// which Submit sends them.
        /// </summary>
        private async void NextFlow()
        {
            if (_opvangChanges.Count == 0)
            {
                _completedChanges.AddRange(_completedChangesEdit);
                _completedChanges.AddRange(_completedChangesStop);
                _completedChanges.AddRange(_completedChangesNew);

                GoToEditSamenvatting();
            }
            else
            {
                HandleFlow(_opvangChanges);
            }
        }

        /// <summary>
        /// The first summary page in the chain. If there are no edits, it passes straight on to the
        /// stop summary.
        /// </summary>
        private async void GoToEditSamenvatting()
        {
            if (_completedChangesEdit != null && _completedChangesEdit.Any())
            {
                // Keeps one entry per ChangeId, the last one added, and orders the result by
                // number of rules, largest first. The placeholder entries with no rules therefore
                // end up last or are replaced.
                List<DeelWijzigingViewModel> wijzigingen = _completedChangesEdit.GroupBy(x => x.ChangeId)
                    .Select(y => y.LastOrDefault()).OrderByDescending(x => x.Regels.Count).ToList();

                // Tells the summary page whether further summaries follow. The value is true only
                // when there are neither stops nor new-care entries.
                bool empty = !_completedChangesNew.Any() && !_completedChangesStop.Any();

                SamenvattingController controller = new SamenvattingController();
                Page samenvattingPage = controller.StartBasisschoolFlowSamenvatting(string.Format(Resources.Resources.LA149, _lastKinderopvang.VolledigeNaam), 
                    Resources.Resources.LA142, _ingangsDatum.Year, wijzigingen, EditFlow.GaatNaarBasisschool, GoToStoppenSamenvatting, empty);

                await GetCurrentPage().Navigation.PushAsync(samenvattingPage);
            }
            else
            {
                GoToStoppenSamenvatting();
            }
        }

        /// <summary>
        /// The second summary page, which leads on to the new-care summary. With no stops, it goes
        /// straight to the new-care summary, or to Submit when that list is empty too.
        /// </summary>
        private async void GoToStoppenSamenvatting()
        {
            if (_completedChangesStop != null && _completedChangesStop.Any())
            {
                bool empty = !_completedChangesNew.Any();

                // Stop ids are unique per index, so grouping here keeps the first entry of each
                // id.
                List<DeelWijzigingViewModel> wijzigingen = _completedChangesStop.GroupBy(x => x.ChangeId)
                    .Select(y => y.FirstOrDefault()).ToList();

                SamenvattingController controller = new SamenvattingController();
                Page samenvattingPage = controller.StartBasisschoolFlowSamenvatting(string.Format(Resources.Resources.LA149, _lastKinderopvang.VolledigeNaam),
                    Resources.Resources.LA064, _ingangsDatum.Year, wijzigingen, EditFlow.GaatNaarBasisschool, GoToNieuweSamenvatting, empty);

                await GetCurrentPage().Navigation.PushAsync(samenvattingPage);
            }
            else if (_completedChangesNew != null && _completedChangesNew.Any())
            {
                GoToNieuweSamenvatting();
            }
            else
            {
                Submit();
            }
        }

        /// <summary>
        /// The last summary page, whose callback is Submit. It always passes true, because nothing
        /// follows it.
        /// </summary>
        private async void GoToNieuweSamenvatting()
        {
            if (_completedChangesNew != null && _completedChangesNew.Any())
            {
                List<DeelWijzigingViewModel> wijzigingen = _completedChangesNew.GroupBy(x => x.ChangeId)
                    .Select(y => y.LastOrDefault()).ToList();

                SamenvattingController controller = new SamenvattingController();
                Page samenvattingPage = controller.StartBasisschoolFlowSamenvatting(string.Format(Resources.Resources.LA149, _lastKinderopvang.VolledigeNaam), 
                    Resources.Resources.LA139, _ingangsDatum.Year, wijzigingen, EditFlow.GaatNaarBasisschool, Submit, true);

                await GetCurrentPage().Navigation.PushAsync(samenvattingPage);
            }
            else
            {
                Submit();
            }
        }

        /// <summary>
        /// Builds a stop entry with three display rules: the instelling name, its id (labelled by
        /// whether the instelling is foreign), and a line containing the start date in the app's
        /// date format. The SubmitAction calls UpdateOpvang with the child's BSN, the start date
        /// and the instelling id, leaving the other arguments at zero or default.
        /// </summary>
        private DeelWijzigingViewModel MapStopWijziging(KotKlantbeeldInstellingModel instelling, Guid changeId)
        {
            return new DeelWijzigingViewModel()
            {
                ChangeId = changeId,
                Regels = new List<WijzigingsRegel>()
                {
                    new WijzigingsRegel() { Label = Resources.Resources.LA055, Waarde = instelling.Naam },
                    new WijzigingsRegel()
                        { Label = instelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033, Waarde = instelling.Id },
                    new WijzigingsRegel() { Waarde = string.Format(Resources.Resources.LA035, _ingangsDatum.ToString(GlobalAppSettings.Settings.DateFormat)) }
                },
                Parameters = new Dictionary<string, object>
                {
                    { "KoiId", instelling.Id },
                    { "Ingangsdatum", _ingangsDatum }
                },
                SubmitAction = () => PoortInMapperService.Instance.UpdateOpvang(0, _lastKinderopvang.BSN, _ingangsDatum, default, instelling.Id, default, 0)
            };
        }

        /// <summary>
        /// Does nothing at all when ConnectivityHelper reports no connection. Otherwise it sends
        /// the entries one by one and stops at the first one whose status is neither Created nor
        /// OK.
        /// </summary>
        private async void Submit()
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                LongRunningOperation lro = await LongRunningOperation.Start();
                try
                {
                    if (_versturenMislukt)
                    {
                        // Removes the entries sent in an earlier attempt. The Result check below
                        // also skips any entry already marked successful.
                        _completedChanges.RemoveAll(x => _wijzigingenSuccesvolVerstuurd.Contains(x));
                    }

                    foreach (var wijziging in _completedChanges)
                    {
                        if (!wijziging.Result)
                        {
                            HttpStatusCode result = await wijziging.SubmitAction();
                            wijziging.Result = result == HttpStatusCode.Created || result == HttpStatusCode.OK;

                            if (!wijziging.Result)
                            {
                                // Marks the run as failed, so that a later Submit sends only what
                                // is left. The operation is disposed before the dialog so that the
                                // dialog is not hidden behind it.
                                _versturenMislukt = true;
                                lro.Dispose();

                                await ShowDialog(result);
                                return;
                            }

                            _wijzigingenSuccesvolVerstuurd.Add(wijziging);
                        }
                    }

                    lro.Dispose();
                    // Reached only when every entry succeeded. Created leads ShowDialog into its
                    // success branch.
                    await ShowDialog(HttpStatusCode.Created);
                }
                catch (Exception e)
                {
                    Analytics.TrackHandledException(e);
                    lro.Dispose();

                    // Any exception, whether from sending or from ShowDialog, ends up here. It is
                    // reported as InternalServerError, so the user sees the generic failure
                    // dialog.
                    await ShowDialog(HttpStatusCode.InternalServerError);
                }
            }
        }

        /// <summary>
        /// Logs the raw status first, then logs success or failure. OK and Created continue to
        /// Next. PartialContent shows its own alert, and every other status shows the generic one.
        /// </summary>
        private async Task ShowDialog(HttpStatusCode statusCode)
        {
            Analytics.TrackEvent(nameof(AnalyticsCategories.Wijzigingen), nameof(EditFlow.GaatNaarBasisschool), statusCode.ToString());

            switch (statusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.Created:
                    Analytics.TrackEvent(nameof(AnalyticsCategories.WijzigingVerstuurd), nameof(AnalyticsActions.VersturenGelukt));
                    await Next();
                    break;
                case HttpStatusCode.PartialContent:
                    Analytics.TrackEvent(nameof(AnalyticsCategories.WijzigingVerstuurd), nameof(AnalyticsActions.VersturenMislukt));
                    await Dialogs.AlertAsync(Resources.Resources.FO025, Resources.Resources.FO006, Resources.Resources.KN010, null);
                    break;
                default:
                    Analytics.TrackEvent(nameof(AnalyticsCategories.WijzigingVerstuurd), nameof(AnalyticsActions.VersturenMislukt));
                    await Dialogs.AlertAsync(Resources.Resources.FO008, Resources.Resources.FO006, Resources.Resources.KN005, null);
                    break;
            }
        }

        private async Task Next()
        {
            // In the pre-MAC period, an ingangsdatum in the year after SelranexEndYear first shows
            // an information dialog. Feedback is recorded and the flow is finished only when that
            // dialog is closed.
            if (GlobalAppSettings.Settings.PreMacPeriodActive && _ingangsDatum.Year == GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear + 1)
            {
                await Dialogs.AlertAsync(Resources.Resources.IN001, Resources.Resources.IN002, Resources.Resources.KN010, () =>
                {
                    _feedbackService.SuccesfulChange();

                    FinishKotWijziging();
                });
            }
            else
            {
                // Outside the pre-MAC case, feedback is recorded immediately and the flow moves on
                // to the wait screen for the primary-school change.
                _feedbackService.SuccesfulChange();

                SamenvattingController controller = new SamenvattingController();
                controller.WiltUWachtenBasisschool();
            }
        }
    }
}
