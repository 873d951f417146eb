/*
 * Page code-behind that reads the app-wide tablet content width from resources, then builds its
 * XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELRANEX.Net.i18n;
using System.Diagnostics.Contracts;
using SELRANEX.Net.View.Pages.Framework;

namespace SELRANEX.Net.View.Pages.FotoUpload
{
    public partial class MediaPermissionPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public MediaPermissionPage()
        {
            // This throws if the "TabletContentWidth" key is missing or its value is not a
            // GridLength.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();
        }
    }
}
