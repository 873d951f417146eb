/*
 * Sets up the main tabbed page, adds an inbox tab suited to phone or tablet, keeps the page title
 * matched to the selected tab, and after the page appears lets the deeplink service handle a
 * delayed deeplink.
 */
using System;
using System.Threading.Tasks;
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Services.Deeplinking;
using SELRANEX.Net.View.ViewModels;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages {
    public partial class MainPage : TabbedPage {
        readonly IA11yService _a11yService;

        public MainPage() {
            InitializeComponent();

            BindingContext = new MainViewModel();
            this.CurrentPageChanged += MainPage_CurrentPageChanged;

            _a11yService = ServiceContainer.Resolve<IA11yService>();

            ImageSource imgViewMark = ImageSource.FromFile("tab_berichten_inactive.png");

            // Index 1 makes the inbox the second tab; tablets get InboxTabletPage and every other
            // idiom gets InboxPage.
            Children.Insert(1, Device.Idiom != TargetIdiom.Tablet
                ? (Page)new Berichten.InboxPage { IconImageSource = imgViewMark, Title = SELRANEX.Net.Resources.Resources.LA003 }
                : new Berichten.InboxTabletPage { IconImageSource = imgViewMark, Title = SELRANEX.Net.Resources.Resources.LA003 });
        }

        public void MainPage_CurrentPageChanged(object sender, EventArgs e) {
            Title = CurrentPage.Title;
        }

        protected override async void OnAppearing() {
            base.OnAppearing();
            Title = CurrentPage.Title;
            // Waits 500 ms after the page appears before the delayed deeplink is handled.
            await Task.Delay(500);
            await DeeplinkService.Instance.HandleDelayedDeeplink();
        }
    }
}
