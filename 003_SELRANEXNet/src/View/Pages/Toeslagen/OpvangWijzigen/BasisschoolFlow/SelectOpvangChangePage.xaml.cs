/*
 * Code-behind for a Xamarin.Forms page derived from MasterPage that reads the app-wide tablet
 * content width before building its XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELRANEX.Net.View.Pages.Framework;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.BasisschoolFlow
{
    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    public partial class SelectOpvangChangePage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public SelectOpvangChangePage()
        {
            // The unboxing cast succeeds only if the application resources hold a GridLength under
            // this key.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }
    }
}
