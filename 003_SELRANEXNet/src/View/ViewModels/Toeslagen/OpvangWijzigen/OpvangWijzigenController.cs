/*
 * Runs the childcare-change wizard: it opens either the first step or, given a ready change queue,
 * the second step directly, then walks through one edit page per queued change. Every page reports
 * back through Step2Next, which inserts the end-date page when the last change asks for it,
 * otherwise advances the index, and after the last index opens the summary with the collected
 * changes. The child, start date, queue and step count are kept in fields between these callbacks.
 */
using AutoMapper;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Edit;
using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Samenvatting;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen
{
    public class OpvangWijzigenController : BaseController
    {
        private KlantbeeldKindModel _lastKinderopvang;
        private DateTime _ingangsDatum;
        private Queue<KeyValuePair<string,string>> _changeQueue;
        private int _count;
        private List<DeelWijzigingViewModel> _completedChanges;

        /// <summary>
        /// Entry point for the normal flow; Step1Next receives the queue that step 1 builds.
        /// </summary>
        public Page Start(KlantbeeldKindModel lastKinderopvang, DateTime ingangsDatum)
        {
            _lastKinderopvang = lastKinderopvang;
            _ingangsDatum = ingangsDatum;

            return new EditStep1Page
            {
                BindingContext = new EditStep1ViewModel(_lastKinderopvang, _ingangsDatum, Step1Next, Cancel)
            };
        }

        /// <summary>
        /// Entry point that skips step 1; an empty or null hours proposal selects
        /// AangeboddenMinimumUrenOpvang, any other value VerzochtMinimumUrenOpvang.
        /// </summary>
        public Page Start(KlantbeeldKindModel lastKinderopvang, DateTime ingangsDatum, DateTime? datumEinde, Queue<KeyValuePair<string,string>> changeQueue, int count, string voorstelUrenOpvang = null)
        {
            _lastKinderopvang = lastKinderopvang;
            _ingangsDatum = ingangsDatum;
            _changeQueue = changeQueue;
            // The number of steps comes from the queue's length, while the count argument goes
            // only into ChangeCount.
            _count = changeQueue.Count;

            var param = new WijzigingParameters
            {
                Kind = lastKinderopvang,
                ChangeCount = count,
                ChangeQueue = changeQueue,
                DatumIngang = ingangsDatum,
                DatumEinde = datumEinde,
                VoorstelUrenOpvang = voorstelUrenOpvang,
                Index = 1,
                CancelAction = Cancel,
                CompletedAction = Step2Next,
                Flow = string.IsNullOrEmpty(voorstelUrenOpvang) ? EditFlow.AangeboddenMinimumUrenOpvang : EditFlow.VerzochtMinimumUrenOpvang
            };

            return new EditStep2Page
            {
                BindingContext = new EditStep2ViewModel(param)
            };
        }

        /// <summary>
        /// Remembers the queue and its length for Step2Next, then opens the first edit step at
        /// index 1.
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
                CancelAction = Cancel,
                CompletedAction = Step2Next,
                Flow = EditFlow.OpvangWijzigen
            };

            var page = new EditStep2Page
            {
                BindingContext = new EditStep2ViewModel(parameters)
            };

            await GetCurrentPage().Navigation.PushAsync(page);
        }

        /// <summary>
        /// Completion callback for both the edit steps and the end-date page; index is the step
        /// that just finished.
        /// </summary>
        public async void Step2Next(int index, List<DeelWijzigingViewModel> completedChanges)
        {
            // A true WilEinddatumOpgeven on the last change means an end date is wanted;
            // EinddatumOpgevenViewModel sets it to false before calling back.
            if (completedChanges.Last().Parameters.ContainsKey("WilEinddatumOpgeven") && completedChanges.Last().Parameters["WilEinddatumOpgeven"] as bool? == true)
            {
                // The same index is passed on, so when the end-date page calls back this check
                // runs again for the same step and then advances.
                var param = new WijzigingParameters
                {
                    Kind = _lastKinderopvang,
                    ChangeCount = _count,
                    ChangeQueue = _changeQueue,
                    DatumIngang = _ingangsDatum,
                    Index = index,
                    CompletedChanges = completedChanges,
                    CancelAction = Cancel,
                    CompletedAction = Step2Next,
                    Flow = EditFlow.OpvangWijzigen
                };
                
                var page = new EinddatumOpgevenPage
                {
                    BindingContext = new EinddatumOpgevenViewModel(param)
                };
                await GetCurrentPage().Navigation.PushAsync(page);
            }
            else if (index < _count)
            {
                // With three queued changes, indexes 1 and 2 open the next step and index 3 falls
                // through to the summary.
                var param = new WijzigingParameters
                {
                    Kind = _lastKinderopvang,
                    ChangeCount = _count,
                    ChangeQueue = _changeQueue,
                    DatumIngang = _ingangsDatum,
                    Index = index + 1,
                    CompletedChanges = completedChanges,
                    CancelAction = Cancel,
                    CompletedAction = Step2Next,
                    Flow = EditFlow.OpvangWijzigen
                };

                var page = new EditStep2Page
                {
                    BindingContext = new EditStep2ViewModel(param)
                };
                await GetCurrentPage().Navigation.PushAsync(page);
            }
            else
            {
                GoToSamenvatting(completedChanges);
            }
        }

        /// <summary>
        /// Keeps the final list and opens the summary titled with the child's full name, for the
        /// year of the start date.
        /// </summary>
        private async void GoToSamenvatting(List<DeelWijzigingViewModel> completedChanges)
        {
            _completedChanges = completedChanges;
            var samenvattingController = new SamenvattingController();
            var page = samenvattingController.Start(string.Format(Resources.Resources.LA149, _lastKinderopvang.VolledigeNaam),
                Resources.Resources.LA142, _ingangsDatum.Year, EditFlow.OpvangWijzigen, _completedChanges);

            await GetCurrentPage().Navigation.PushAsync(page);
        }
    }
}
