/*
 * Code-behind for the first step page: it reads a tablet content width from application resources
 * and, on an "Unfocus" message from the step's view model, moves focus from the entry to the
 * bottom bar's primary button.
 */
using Microsoft.Extensions.DependencyInjection;
using SELRANEX.Net.View.Controls.Entries;
using SELRANEX.Net.View.Controls.Views;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.New;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.New
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewStep1Page : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public NewStep1Page()
        {
            // The indexer throws if the key is absent, and the cast throws if the value is not a
            // GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();

            // Only messages sent by a NewStep1ViewModel reach this handler.
            MessagingCenter.Subscribe<NewStep1ViewModel>(this, "Unfocus", (sender) =>
            {
                KoiIdEntry.Unfocus();
                BottomButtonBarView.PrimaryButton.Focus();
            });
        }
    }
}
