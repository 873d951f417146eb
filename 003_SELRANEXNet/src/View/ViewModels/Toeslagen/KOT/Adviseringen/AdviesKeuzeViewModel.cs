using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.Adviseringen
{
    /// <summary>
    /// One question of the advice flow: a list of answers of which one is picked, Next hands the
    /// picked answer to the controller and Cancel leaves the flow. Next without an answer marks
    /// the answers invalid and shows the error text.
    /// </summary>
    public abstract class AdviesKeuzeViewModel<TItem, TOption> : AbstractViewModel where TItem : SelectorItemViewModelBase<TOption>
    {
        private readonly Action<TItem> _next;
        private readonly Action _cancel;
        private string _errorText;

        protected AdviesKeuzeViewModel(List<TItem> keuzes, Action<TItem> next, Action cancel) : base(null)
        {
            Keuzes = keuzes;
            _next = next;
            _cancel = cancel;
        }

        public string Title => Resources.Resources.KN042;

        protected List<TItem> Keuzes { get; }

        public string ErrorText
        {
            get => _errorText;
            set
            {
                if (string.Equals(_errorText, value, StringComparison.Ordinal)) return;
                _errorText = value;
                OnPropertyChanged(nameof(ShowErrorText));
                OnPropertyChanged(nameof(ErrorText));
            }
        }

        public bool ShowErrorText => !string.IsNullOrEmpty(ErrorText);

        public ICommand SelectionChangedCommand => new Command<TItem>(keuze =>
        {
            // Acts as a radio group: the tapped answer is the only one selected.
            Keuzes.ForEach(x => { x.Selected = false; x.Invalid = false; });
            keuze.Selected = true;
            ErrorText = null;
        });

        public ICommand NextCommand => new Command(() =>
        {
            var gekozen = Keuzes.FirstOrDefault(x => x.Selected);
            if (gekozen == null)
            {
                Keuzes.ForEach(x => x.Invalid = true);
                ErrorText = "Kies een antwoord.";
                return;
            }

            _next.Invoke(gekozen);
        });

        public ICommand CancelCommand => new Command(() => _cancel.Invoke());
    }
}
