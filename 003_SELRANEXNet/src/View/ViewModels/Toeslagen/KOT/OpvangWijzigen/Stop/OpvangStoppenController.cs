/*
 * Runs the steps of stopping childcare for one child and keeps the child, start date, chosen
 * providers and cancel action in fields between steps. From Start, step one picks the providers
 * and step two the stop date, and the changes go to the caller's completed callback. From an
 * action message the single provider is fixed and only a stop date is asked, and the changes go
 * straight to the summary. Both routes build their changes with MapStopWijzigingen from the stored
 * providers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Stop;
using SELRANEX.Net.View.ViewModels.Berichten;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Stop
{
    /// <summary>
    /// Drives stopping childcare: choose the providers that stop and the date they stop, then hand
    /// the stop changes to the caller. From an action message the provider is known and its stop
    /// goes straight to the summary.
    /// </summary>
    public class OpvangStoppenController : BaseController
    {
        private KotKlantbeeldKindModel _kind;
        private DateTime _ingangsDatum;
        private Action<List<DeelWijzigingViewModel>> _completed;
        private List<KotKlantbeeldInstellingModel> _opvangen;
        private Action _cancelAction;

        public Page Start(KotKlantbeeldKindModel kind, DateTime ingangsDatum, Action<List<DeelWijzigingViewModel>> completed)
        {
            _kind = kind;
            _ingangsDatum = ingangsDatum;
            _completed = completed;
            // Each entry point picks its own cancel action and passes it to every page it opens,
            // so all of its steps cancel the same way.
            _cancelAction = CancelKotWijziging;

            return new StopStep1Page
            {
                BindingContext = new StopStep1ViewModel(kind, ingangsDatum, Step1Next, _cancelAction)
            };
        }

        public Page StartFromActieBericht(KotKlantbeeldKindModel kind, DateTime datumIngang, KotKlantbeeldInstellingModel opvang)
        {
            _kind = kind;
            _ingangsDatum = datumIngang;
            // Stored here because this route skips step one, which otherwise fills _opvangen.
            _opvangen = new List<KotKlantbeeldInstellingModel> { opvang };
            _cancelAction = CancelActieberichtWijziging;

            return new ActionStopPage
            {
                BindingContext = new ActieBerichtStopDatumViewModel(kind, opvang.Id, datumIngang, ActieberichtStopDatumGekozen, _cancelAction)
            };
        }

        private async void Step1Next(List<KotKlantbeeldInstellingModel> opvangen)
        {
            // Kept for MapStopWijzigingen, which runs after step two.
            _opvangen = opvangen;

            await GetCurrentPage().Navigation.PushAsync(new StopStep2Page
            {
                BindingContext = new StopStep2ViewModel(_kind, opvangen, _ingangsDatum, Step2Next, _cancelAction)
            });
        }

        private void Step2Next(DateTime stopDatum)
        {
            // Nothing is pushed here; the caller decides what follows, such as the summary.
            _completed(MapStopWijzigingen(stopDatum));
        }

        private async void ActieberichtStopDatumGekozen(DateTime stopDatum)
        {
            // The summary's year comes from the stop date, and the action-message flow and its
            // cancel action are passed with it.
            var page = new SamenvattingController().StartKotSamenvatting(string.Format(Resources.Resources.LA149, _kind.VolledigeNaam),
                Resources.Resources.LA064, stopDatum.Year, EditFlow.ActieberichtOpvangStoppen, MapStopWijzigingen(stopDatum), _cancelAction);

            await GetCurrentPage().Navigation.PushAsync(page);
        }

        /// <summary>
        /// One change per provider: from the stop date on no hours. The ids start at ToGuid(10),
        /// apart from the ids of the other parts of a change.
        /// </summary>
        private List<DeelWijzigingViewModel> MapStopWijzigingen(DateTime stopDatum)
        {
            // Example: two providers get ToGuid(10) and ToGuid(11). Each submit call is captured
            // per provider and runs only when the part is submitted, with that provider's id and
            // the stop date.
            return _opvangen.Select((instelling, i) => new DeelWijzigingViewModel
            {
                ChangeId = IntHelper.ToGuid(i + 10),
                Subtitle = Resources.Resources.LA064,
                Regels = new List<WijzigingsRegel>
                {
                    new WijzigingsRegel { Label = Resources.Resources.LA055, Waarde = instelling.Naam },
                    new WijzigingsRegel
                    {
                        Label = instelling.IsBuitenlandseInstelling ? Resources.Resources.LA034 : Resources.Resources.LA033,
                        Waarde = instelling.Id
                    },
                    new WijzigingsRegel { Waarde = string.Format(Resources.Resources.LA035, stopDatum.ToAppDateFormat()) }
                },
                Parameters = new Dictionary<string, object>
                {
                    { "KoiId", instelling.Id },
                    { "Ingangsdatum", stopDatum }
                },
                SubmitAction = () => PoortInMapperService.Instance.UpdateOpvang(0, _kind.BSN, stopDatum, null, instelling.Id, null, 0)
            }).ToList();
        }
    }
}
