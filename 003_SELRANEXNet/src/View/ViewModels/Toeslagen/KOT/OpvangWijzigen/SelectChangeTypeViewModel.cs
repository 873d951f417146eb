/*
 * Lets the user choose one of four kinds of childcare change for a child and start date, then
 * pushes the first page of the matching controller. Each option's label comes from its EditFlow
 * member name, and its Option holds the EditFlow number. A chosen option other than starting care
 * is marked invalid, with an error text, when ValidationService finds no provider on the date.
 * Next stays disabled while the chosen option is invalid. Only the stop flow reports back here,
 * through a callback that opens the summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.BasisschoolFlow;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Edit;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.New;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Stop;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen
{
    /// <summary>
    /// Second step of a childcare change: the kind of change, each of which goes on to its own
    /// controller. Changing, stopping and the primary-school change need care on the start date.
    /// </summary>
    public class SelectChangeTypeViewModel : AbstractViewModel
    {
        private readonly KotKlantbeeldKindModel _kind;
        private readonly DateTime _ingangsDatum;
        private string _errorText;

        public SelectChangeTypeViewModel(KotKlantbeeldKindModel kind, DateTime ingangsDatum) : base(null)
        {
            _kind = kind;
            _ingangsDatum = ingangsDatum;
            SelectorOptions = new[] { EditFlow.OpvangWijzigen, EditFlow.OpvangStarten, EditFlow.OpvangStoppen, EditFlow.GaatNaarBasisschool }
                .Select(flow => new SelectorItemViewModel { Naam = flow.ToString().CamelCaseToSentenceCase(), Option = (int)flow })
                .ToList();
        }

        public string Title => Resources.Resources.LA141;

        public List<SelectorItemViewModel> SelectorOptions { get; }

        public string ErrorText
        {
            get => _errorText;
            set
            {
                if (string.Equals(_errorText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _errorText = value;
                OnPropertyChanged(nameof(ShowErrorText));
                OnPropertyChanged(nameof(ErrorText));
            }
        }

        public bool ShowErrorText => !string.IsNullOrEmpty(ErrorText);

        public ICommand SelectionChangedCommand => new Command<SelectorItemViewModel>(e =>
        {
            // Clearing every option first keeps exactly one selected, which Single in NextCommand
            // relies on, and drops any earlier invalid mark.
            SelectorOptions.ForEach(x => { x.Selected = false; x.Invalid = false; });
            e.Selected = true;
            // Example: choosing stop when the child has no provider on the start date makes this
            // true, shows LA303 with the date and disables Next.
            e.Invalid = (EditFlow)e.Option != EditFlow.OpvangStarten && !ValidationService.GetInstellingen(_kind, _ingangsDatum).Any();
            ErrorText = e.Invalid ? string.Format(Resources.Resources.LA303, _ingangsDatum.ToAppDateFormat()) : string.Empty;
            OnPropertyChanged(nameof(NextCommand));
        });

        public ICommand CancelCommand => new Command(async () => await NavigationHelper.CloseUntilAsync<KotOverzichtViewModel>());

        public ICommand NextCommand => new Command(async obj =>
        {
            Page page;
            switch ((EditFlow)SelectorOptions.Single(x => x.Selected).Option)
            {
                case EditFlow.OpvangWijzigen:
                    page = new OpvangWijzigenController().Start(_kind, _ingangsDatum);
                    break;
                case EditFlow.OpvangStarten:
                    page = new NieuweOpvangController().Start(_kind, _ingangsDatum);
                    break;
                case EditFlow.OpvangStoppen:
                    page = new OpvangStoppenController().Start(_kind, _ingangsDatum, GoToStoppenSamenvatting);
                    break;
                // Covers GaatNaarBasisschool, the only option left.
                default:
                    page = new BasisschoolFlowController(ServiceContainer.Resolve<FeedbackService>()).Start(_kind, _ingangsDatum);
                    break;
            }

            await Navigation.PushAsync(page);
        }, obj => SelectorOptions.Any(x => x.Selected && !x.Invalid));

        /// <summary>
        /// Called by the stop controller once its steps are done. It pushes the summary from the
        /// page that is current at that moment, on top of the stop pages, using the start date's
        /// year.
        /// </summary>
        private async void GoToStoppenSamenvatting(List<DeelWijzigingViewModel> wijzigingen)
        {
            var page = new SamenvattingController().StartKotSamenvatting(string.Format(Resources.Resources.LA149, _kind.VolledigeNaam),
                Resources.Resources.LA064, _ingangsDatum.Year, EditFlow.OpvangStoppen, wijzigingen);
            await NavigationHelper.GetCurrentPage().Navigation.PushAsync(page);
        }
    }
}
