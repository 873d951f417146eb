/*
 * Runs the flow for adding a childcare institution for a child, pushing pages in order and keeping
 * state between steps in fields. One Start overload opens institution selection, or in the advice
 * flow goes straight to EditStep2Page. The other Start overload sets up the actiebericht flow with
 * a current institution to stop. Depending on how the flow was started, step 2 finishes through
 * Step2Next, through a handler that adds a stop for the current institution, or through an outside
 * submit callback. Step2Next may insert the yes/no step before the summary page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.New;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Edit;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Stop;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.New
{
    public class NieuweOpvangController : BaseController
    {
        private KotKlantbeeldInstellingModel _klantbeeldInstellingModel;
        //page variables
        private KotKlantbeeldKindModel? _lastKinderopvang;
        private DateTime _ingangsDatum;
        private DeelWijzigingViewModel? _wijziging;
        private DateTime? _eindDatum;
        private DateTime? _voorstelEindDatum;
        private DateTime _stopDatumHuidigeOpvang;
        private string _huidigIdKoi;
        private Action<List<DeelWijzigingViewModel>>? _submitCallback;

        private EditFlow _flow;
        private List<DeelWijzigingViewModel> _completedChanges;
        private Action _cancelAction;

        public Page Start
        (
            KotKlantbeeldKindModel lastKinderopvang,
            DateTime ingangsDatum,
            Action<List<DeelWijzigingViewModel>>? submitCallback = null,
            EditFlow? editFlow = null,
            KotKlantbeeldInstellingModel klantbeeldInstellingModel = null
        )
        {
            _klantbeeldInstellingModel = klantbeeldInstellingModel;
            _lastKinderopvang = lastKinderopvang;
            _ingangsDatum = ingangsDatum;
            _submitCallback = submitCallback;
            // Outside the actiebericht flow, a stop for a current institution takes the new start
            // date.
            _stopDatumHuidigeOpvang = ingangsDatum;
            // Any other editFlow, including null, runs as OpvangToevoegen.
            _flow = editFlow == EditFlow.OpvangStartenVanuitAdviesFlow
                ? EditFlow.OpvangStartenVanuitAdviesFlow
                : EditFlow.OpvangToevoegen;
            _cancelAction = CancelKotWijziging;

            if (_flow == EditFlow.OpvangStartenVanuitAdviesFlow)
            {
                // Skips institution selection, so this path builds step 2 from
                // klantbeeldInstellingModel as supplied by the caller.
                return CreateEditStep2Page(_klantbeeldInstellingModel);
            }
            return new NewStep1Page
            {
                BindingContext = new NewStep1ViewModel
                (
                    _lastKinderopvang,
                    _ingangsDatum,
                    _cancelAction,
                    Step1Next,
                    _flow
                )
            };
        }    
        
        public Page Start(KotKlantbeeldKindModel lastKinderopvang, ActieBerichtOpvanglocatieWijzigenParameters parameters, DateTime stopDatumHuidigeOpvang) 
        {
            _lastKinderopvang = lastKinderopvang;
            _ingangsDatum = parameters.Ingangsdatum;
            _voorstelEindDatum = parameters.Einddatum;
            _huidigIdKoi = parameters.HuidigIdKoi;
            _stopDatumHuidigeOpvang = stopDatumHuidigeOpvang;
            // _huidigIdKoi, set from the parameters above, later makes step 2 finish through
            // StopHuidigeOpvangAndGoToSamenvatting.
            _flow = EditFlow.ActieberichtOpvanglocatie;
            _cancelAction = CancelActieberichtWijziging;
            return new NewStep1Page
            {
                BindingContext = new NewStep1ViewModel
                (
                    _lastKinderopvang,
                    _ingangsDatum,
                    _cancelAction,
                    Step1Next,
                    _flow,
                    parameters.VoorstelIdKoi,
                    parameters.HuidigIdKoi,
                    parameters.IsBuitenland
                )
            };
        }

        /// <summary>
        /// Called by NewStep1ViewModel with the picked institution; it pushes step 2 on top of the
        /// current page.
        /// </summary>
        public async void Step1Next(KotKlantbeeldInstellingModel koi)
        {
            EditStep2Page page = CreateEditStep2Page(koi);
            await GetCurrentPage().Navigation.PushAsync(page);
        }

        private EditStep2Page CreateEditStep2Page(KotKlantbeeldInstellingModel koi)
        {
            // The queue holds exactly one (Id, Naam) pair, which matches ChangeCount 1 and Index
            // 1.
            Queue<KeyValuePair<string, string>> instellingenQueue = new Queue<KeyValuePair<string, string>>();
            instellingenQueue.Enqueue(new KeyValuePair<string, string>(koi.Id, koi.Naam));

            WijzigingParameters parameters = new WijzigingParameters
                {
                    Kind = _lastKinderopvang,
                    ChangeCount = 1,
                    ChangeQueue = instellingenQueue,
                    DatumIngang = _ingangsDatum,
                    DatumEinde = _voorstelEindDatum,
                    Index = 1,
                    CancelAction = _cancelAction,
                    CompletedAction = Step2Next,
                    Flow = _flow
                }
                ;
            // The completion handler is chosen by precedence: a submit callback beats a current
            // institution id, which beats the default Step2Next.
            if (!string.IsNullOrEmpty(_huidigIdKoi))
            {
                parameters.CompletedAction = StopHuidigeOpvangAndGoToSamenvatting;          
            }

            if (_submitCallback != null)
            {
                parameters.CompletedAction = SubmitCallbackAction;
            }
            EditStep2Page editStep2Page = new EditStep2Page
            {
                BindingContext = new EditStep2ViewModel(parameters, koi)
            };
            return editStep2Page;
        }

        public async void Step2Next(int index, List<DeelWijzigingViewModel> completedChanges)
        {
            // The end date comes from the first change; if it is missing or not a DateTime, it
            // falls back to 31 December of the start year.
            _eindDatum = completedChanges[0].Parameters["EindDatum"] as DateTime?;
            _eindDatum = _eindDatum ?? new DateTime(_ingangsDatum.Year, 12, 31);

            List<KotKlantbeeldInstellingModel> koiWithIscedLevel = ValidationService.GetInstellingen(_lastKinderopvang, _ingangsDatum, true);
            // The yes/no step is shown only when the lookup with the extra true argument returns
            // at least one institution; otherwise the changes go straight to the summary.
            if (koiWithIscedLevel.Count > 0)
            {
                // Only the first change is kept; Step2bNext and StoppenFlowCompleted work from
                // _wijziging alone.
                _wijziging = completedChanges[0];
                NewStep2bPage page = new NewStep2bPage
                {
                    BindingContext = new NewStep2bViewModel
                    (
                        _cancelAction, Step2bNext,
                        _lastKinderopvang.VolledigeNaam,
                        _flow

                    )
                };
                await GetCurrentPage().Navigation.PushAsync(page);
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
                List<KotKlantbeeldInstellingModel> koiWithNonIscedLevel =
                    ValidationService.GetInstellingen(_lastKinderopvang, _ingangsDatum);
                // With exactly one institution from the plain lookup, its stop change is built
                // directly. With none or several, OpvangStoppenController is opened so the user
                // chooses.
                if (koiWithNonIscedLevel.Count == 1)
                {
                    IEnumerable<IGrouping<Guid, DeelWijzigingViewModel>> changeResult = new List<DeelWijzigingViewModel>
                    {
                        _wijziging, MapDefinitieveStopWijziging(koiWithNonIscedLevel[0])
                    }.GroupBy(x => x.ChangeId);
                    // Grouping by ChangeId and taking each group's first item drops duplicate
                    // changes while keeping first-occurrence order, so _wijziging stays first.
                    var result = changeResult.Select(y => y.FirstOrDefault()).ToList();
                    GoToSamenvatting(result);
                }
                else
                {
                    OpvangStoppenController opvangStoppenController = new OpvangStoppenController();
                    await GetCurrentPage().Navigation.PushAsync(opvangStoppenController.Start(_lastKinderopvang, _ingangsDatum, StoppenFlowCompleted));
                }
            }
            else
            {
                GoToSamenvatting(new List<DeelWijzigingViewModel>{_wijziging});
            }
        }

        public async void StoppenFlowCompleted(List<DeelWijzigingViewModel> wijzigingen)
        {
            // The new-institution change is inserted at the front so that deduplication by
            // ChangeId keeps it ahead of the stop changes.
            wijzigingen.Insert(0, _wijziging);
            IEnumerable<IGrouping<Guid, DeelWijzigingViewModel>> result = wijzigingen.GroupBy(x => x.ChangeId);
            var sortedResult = result.Select(y => y.FirstOrDefault()).ToList();
            GoToSamenvatting(sortedResult);
        }

        public async void StopHuidigeOpvangAndGoToSamenvatting(int index, List<DeelWijzigingViewModel> completedChanges)
        {
            KotKlantbeeldInstellingModel huidigeOpvang = _lastKinderopvang.Instellingen.Find(x => x.Id == _huidigIdKoi);
            completedChanges.Add(MapDefinitieveStopWijziging(huidigeOpvang));
            // After deduplication, changes are sorted by how many Regels they have, most first;
            // the stop change from MapDefinitieveStopWijziging has three.
            var result = completedChanges.GroupBy(x => x.ChangeId).Select(y => y.FirstOrDefault()).OrderByDescending(x => x.Regels.Count).ToList();
            GoToSamenvatting(result);
        }

        public void SubmitCallbackAction(int index, List<DeelWijzigingViewModel> completedChanges)
        {
            // Hands the changes back to the caller instead of opening the summary.
            _submitCallback(completedChanges);
        }

        private async void GoToSamenvatting(List<DeelWijzigingViewModel> completedChanges)
        {
            // The summary receives the same list instance that is stored here.
            _completedChanges = completedChanges;
            SamenvattingController samenvattingController = new SamenvattingController();
            // The summary uses the start date's year, the flow set in Start and the same cancel
            // action as the earlier steps.
            Page samenvattingPage = samenvattingController.StartKotSamenvatting(string.Format(Resources.Resources.LA149, _lastKinderopvang.VolledigeNaam), Resources.Resources.LA139, _ingangsDatum.Year, _flow, _completedChanges, _cancelAction);
            await GetCurrentPage().Navigation.PushAsync(samenvattingPage);
        }

        /// <summary>
        /// Builds a definitive stop for an institution. It has three display rows: name, Id
        /// (labelled LA034 for a foreign institution, LA033 otherwise) and stop date. Its
        /// parameters are KoiId and Ingangsdatum, and its submit action calls UpdateOpvang.
        /// </summary>
        private DeelWijzigingViewModel MapDefinitieveStopWijziging(KotKlantbeeldInstellingModel instelling)
        {
            return new DeelWijzigingViewModel
            {
                Subtitle = Resources.Resources.LA064,
                Regels = new List<WijzigingsRegel>
                {
                    new WijzigingsRegel {Label = Resources.Resources.LA055, Waarde = instelling.Naam},
                    new WijzigingsRegel
                    {
                        Label = instelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033, 
                        Waarde = instelling.Id
                    },
                    new WijzigingsRegel { Waarde = string.Format(Resources.Resources.LA035, _stopDatumHuidigeOpvang.ToAppDateFormat())}
                },
                Parameters = new Dictionary<string, object>
                {
                    {"KoiId", instelling.Id},
                    {"Ingangsdatum", _stopDatumHuidigeOpvang}
                },
                SubmitAction = async () =>
                {
                    // The stop uses _stopDatumHuidigeOpvang, which is the start date from the
                    // first Start overload or the stop date passed to the actiebericht overload.
                    return await PoortInMapperService.Instance.UpdateOpvang(0, _lastKinderopvang.BSN, _stopDatumHuidigeOpvang, null,  instelling.Id, null, 0);
                }
            };
        }
    }
}
