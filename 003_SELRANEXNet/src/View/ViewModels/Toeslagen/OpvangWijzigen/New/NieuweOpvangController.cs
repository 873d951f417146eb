/*
 * Coordinates the pages for starting care at a new location: choosing the location, the edit step,
 * an optional question about stopping existing care, and the summary. One Start overload serves
 * the new-care and advice flows. The other serves the action-message flow, which also brings a
 * proposed end date, the current location id and a stop date. Start stores this state in fields
 * that the later callbacks read, so it has to run first. The completed callback attached to the
 * edit step decides the route: the caller's submit callback, stopping the current location, or the
 * step-2b question followed by the summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.New;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Samenvatting;
using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Stop;
using Xamarin.Forms;
using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Edit;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.New
{
    public class NieuweOpvangController : BaseController
    {
        private KlantbeeldInstellingModel _klantbeeldInstellingModel;
        private KlantbeeldKindModel _lastKinderopvang;
        private DateTime _ingangsDatum;
        private DeelWijzigingViewModel _wijziging;
        private DateTime? _eindDatum;
        private DateTime? _voorstelEindDatum;
        private DateTime _stopDatumHuidigeOpvang;
        private string _huidigIdKoi;
        private Action<List<DeelWijzigingViewModel>> _submitCallback;
        private EditFlow _flow;
        List<DeelWijzigingViewModel> _completedChanges;

        public Page Start(KlantbeeldKindModel lastKinderopvang, DateTime ingangsDatum, System.Action<List<DeelWijzigingViewModel>> submitCallback = null, EditFlow? editFlow = null, KlantbeeldInstellingModel klantbeeldInstellingModel = null)
        {
            _klantbeeldInstellingModel = klantbeeldInstellingModel;
            _lastKinderopvang = lastKinderopvang;
            _ingangsDatum = ingangsDatum;
            _submitCallback = submitCallback;
            _stopDatumHuidigeOpvang = ingangsDatum;
            // Any other flow value, including null, becomes NieuweOpvang.
            _flow = editFlow == EditFlow.OpvangStartenVanuitAdviesFlow ? EditFlow.OpvangStartenVanuitAdviesFlow : EditFlow.NieuweOpvang;

            // The advice flow already knows its location, so it skips the picker and returns the
            // edit page directly; klantbeeldInstellingModel must then be supplied.
            if (_flow == EditFlow.OpvangStartenVanuitAdviesFlow)
            {
               return CreateEditStep2Page(_klantbeeldInstellingModel);
            }
            return new NewStep1Page { BindingContext = new NewStep1ViewModel(_lastKinderopvang, _ingangsDatum, Cancel, Step1Next, _flow) };
        }

        public Page Start(KlantbeeldKindModel lastKinderopvang, ActieBerichtOpvanglocatieWijzigenParameters parameters, DateTime stopDatumHuidigeOpvang)
        {
            _lastKinderopvang = lastKinderopvang;
            _ingangsDatum = parameters.Ingangsdatum;
            _voorstelEindDatum = parameters.Einddatum;
            _huidigIdKoi = parameters.HuidigIdKoi;
            // Here the stop date for the current location comes from the caller instead of
            // defaulting to the ingangsdatum as in the other overload.
            _stopDatumHuidigeOpvang = stopDatumHuidigeOpvang;
            _flow = EditFlow.ActieberichtOpvanglocatie;
            return new NewStep1Page { BindingContext = new NewStep1ViewModel(_lastKinderopvang, _ingangsDatum, Cancel, Step1Next, _flow, parameters.VoorstelIdKoi, parameters.HuidigIdKoi, parameters.IsBuitenland) };
        }

        public async void Step1Next(KlantbeeldInstellingModel koi)
        {
            var editStep2Page = CreateEditStep2Page(koi);
            await GetCurrentPage().Navigation.PushAsync(editStep2Page);
        }

        private EditStep2Page CreateEditStep2Page(KlantbeeldInstellingModel koi)
        {
            // The edit step receives a queue holding only this location, with ChangeCount and
            // Index both 1, so it handles a single change.
            Queue<KeyValuePair<string, string>> queue = new Queue<KeyValuePair<string, string>>();
            queue.Enqueue(new KeyValuePair<string, string>(koi.Id, koi.Naam));

            var parameters = new WijzigingParameters
            {
                Kind = _lastKinderopvang,
                ChangeCount = 1,
                ChangeQueue = queue,
                DatumIngang = _ingangsDatum,
                DatumEinde = _voorstelEindDatum,
                Index = 1,
                CancelAction = Cancel,
                CompletedAction = Step2Next,
                Flow = _flow
            };

            // These checks run in order and the later assignment wins: when both a current
            // location id and a submit callback are set, the submit callback is used.
            if (!string.IsNullOrEmpty(_huidigIdKoi))
            {
                parameters.CompletedAction = StopHuidigeOpvangAndGoToSamenvatting;
            }

            if (_submitCallback != null)
            {
                parameters.CompletedAction = SubmitCallbackAction;
            }

            return new EditStep2Page { BindingContext = new EditStep2ViewModel(parameters, koi) };
        }

        public async void Step2Next(int index, List<DeelWijzigingViewModel> completedChanges)
        {
            // A missing EindDatum, or one that is not a DateTime, becomes 31 December of the
            // ingangsdatum's year.
            _eindDatum = completedChanges[0].Parameters["EindDatum"] as DateTime?;
            _eindDatum = _eindDatum ?? new DateTime(_ingangsDatum.Year, 12, 31);

            // The step-2b question is asked only when this GetInstellingen call returns any
            // location; otherwise the edit step's changes go straight to the summary.
            if (ValidationService.GetInstellingen(_lastKinderopvang, _ingangsDatum, true, false).Count > 0)
            {
                // The new change is kept in _wijziging so that Step2bNext and StoppenFlowCompleted
                // can put it in front of any stop changes.
                _wijziging = completedChanges[0];
                var step2bPage = new NewStep2bPage() { BindingContext = new NewStep2bViewModel(Cancel, Step2bNext, _lastKinderopvang.VolledigeNaam, _flow) };
                await GetCurrentPage().Navigation.PushAsync(step2bPage);
            }
            else
            {
                GoToSamenvatting(completedChanges);
            }
        }

        public async void Step2bNext(bool invokeStoppenFlow)
        {
            if (invokeStoppenFlow)
            {
                var instellingenOp1Jan = ValidationService.GetInstellingen(_lastKinderopvang, _ingangsDatum, false, false);

                // With exactly one location, its stop change is built here; with none or several,
                // the stop flow is started so the user can choose.
                if (instellingenOp1Jan.Count == 1)
                {
                    // Grouping by ChangeId keeps only the first change per id, and GroupBy keeps
                    // first-seen order, so the new change stays first and wins if the stop change
                    // shares its id.
                    var groupedChanges = new List<DeelWijzigingViewModel> { _wijziging, MapDefinitieveStopWijziging(instellingenOp1Jan[0]) }.GroupBy(x => x.ChangeId);
                    var changes = groupedChanges.Select(y => y.FirstOrDefault()).ToList();
                    GoToSamenvatting(changes);
                }
                else
                {
                    OpvangStoppenController controller = new OpvangStoppenController();
                    await GetCurrentPage().Navigation.PushAsync(controller.Start(_lastKinderopvang, _ingangsDatum, StoppenFlowCompleted));
                }
            }
            else
            {
                GoToSamenvatting(new List<DeelWijzigingViewModel> { _wijziging });
            }
        }

        public async void StoppenFlowCompleted(List<DeelWijzigingViewModel> wijzigingen)
        {
            // Inserting at index 0 puts the new change ahead of the stop flow's results, so it
            // survives deduplication and leads the summary.
            wijzigingen.Insert(0, _wijziging);
            var groupedChanges = wijzigingen.GroupBy(x => x.ChangeId);
            var changes = groupedChanges.Select(y => y.FirstOrDefault()).ToList();
            GoToSamenvatting(changes);
        }

        public async void StopHuidigeOpvangAndGoToSamenvatting(int index, List<DeelWijzigingViewModel> completedChanges)
        {
            // Find returns null when the current id is not among the child's locations; then no
            // stop change is added.
            var instelling = _lastKinderopvang.Instellingen.Find(x => x.Id == _huidigIdKoi);
            if (instelling != null)
            {
                completedChanges.Add(MapDefinitieveStopWijziging(instelling));
            }
            // After deduplication, changes with more Regels come first; a stop change has three
            // rows, so a new change with five rows stays ahead of it, and OrderByDescending is
            // stable, so equal counts keep their order.
            var sorted = completedChanges.GroupBy(x => x.ChangeId).Select(y => y.FirstOrDefault()).OrderByDescending(x => x.Regels.Count).ToList();
            GoToSamenvatting(sorted);
        }

        public void SubmitCallbackAction(int index, List<DeelWijzigingViewModel> completedChanges)
        {
            // This route skips the summary: the caller's callback receives the edit step's changes
            // as they are.
            _submitCallback.Invoke(completedChanges);
        }

        private async void GoToSamenvatting(List<DeelWijzigingViewModel> completedChanges)
        {
            _completedChanges = completedChanges;
            SamenvattingController controller = new SamenvattingController();
            // The summary gets a title formatted with the child's name and is told the
            // ingangsdatum's year and the current flow.
            var summaryPage = controller.Start(
                string.Format(Resources.Resources.LA149, _lastKinderopvang.VolledigeNaam),
                Resources.Resources.LA139,
                _ingangsDatum.Year,
                _flow,
                _completedChanges);

            await GetCurrentPage().Navigation.PushAsync(summaryPage);
        }

        private DeelWijzigingViewModel MapDefinitieveStopWijziging(KlantbeeldInstellingModel instelling)
        {
            // Builds the definitive-stop change for one location: the second row's label depends
            // on whether the location is foreign, and the third row shows the stop date in the app
            // format.
            return new DeelWijzigingViewModel
            {
                Subtitle = Resources.Resources.LA064,
                Regels = new List<WijzigingsRegel>
                {
                    new WijzigingsRegel { Label = Resources.Resources.LA055, Waarde = instelling.Naam },
                    new WijzigingsRegel { Label = instelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033, Waarde = instelling.Id },
                    new WijzigingsRegel { Waarde = string.Format(Resources.Resources.LA035, _stopDatumHuidigeOpvang.ToAppDateFormat())}
                },
                Parameters = new Dictionary<string, object>
                {
                    { "KoiId", instelling.Id },
                    { "Ingangsdatum", _stopDatumHuidigeOpvang }
                },
                SubmitAction = async () =>
                {
                    // The lambda reads _stopDatumHuidigeOpvang and the child's BSN when it runs,
                    // not when it is built, so it uses the values held at submit time.
                    var statusCode = await PoortInMapperService.Instance.UpdateOpvang(0, _lastKinderopvang.BSN, _stopDatumHuidigeOpvang, null, instelling.Id);
                    return statusCode;
                }
            };
        }
    }
}
