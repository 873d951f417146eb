/*
 * Shows the given view model's data and steers the device into landscape while the page is
 * visible. On appearing, it may push a rotate prompt popup, then broadcasts "AllowLandscape". On
 * disappearing, it broadcasts "PreventLandscape". Each size change reapplies iOS safe-area insets,
 * logs the orientation, and closes any open popups once the device is in landscape.
 */
using BraroNix.Analytics;
using SELRANEX.Net.View.ViewModels.Framework;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    public partial class OpvangJaaroverzichtPage : Framework.MasterPage
    {
        public OpvangJaaroverzichtPage(AbstractViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The preference defaults to true, so the prompt appears until its close button sets
            // the preference to false. Later visits then skip it.
            if (Preferences.Get("ShowRotatePopupKey", true))
            {
                if (DeviceDisplay.MainDisplayInfo.Orientation != DisplayOrientation.Landscape)
                {
                    GenericPopupViewModel vm = new GenericPopupViewModel()
                    {
                        CloseButtonText = SELRANEX.Net.Resources.Resources.KN006,
                        Text = SELRANEX.Net.Resources.Resources.IN012,
                        Image = ImageSource.FromFile("icon_rotate.png"),
                        CloseCommand = new Xamarin.Forms.Command(async () =>
                        {
                            Preferences.Set("ShowRotatePopupKey", false);
                            await PopupNavigation.Instance.PopAllAsync();

                        }),
                        Title = SELRANEX.Net.Resources.Resources.LA067
                    };

                    Analytics.TrackPage("KantelApparaat");
                    // Awaiting the push means "AllowLandscape" is sent only after the popup has
                    // been put up.
                    await PopupNavigation.Instance.PushAsync(new Framework.GenericPopupPage(vm));
                }
            }

            MessagingCenter.Send(this, "AllowLandscape");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Send(this, "PreventLandscape");
            GC.Collect();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (Device.RuntimePlatform == "iOS")
            {
                // The insets apply only when the service resolves; otherwise the layout keeps its
                // declared padding and margin.
                var safeAreaService = ServiceContainer.Resolve<DependencyServices.ISafeAreaService>();
                if (safeAreaService != null)
                {
                    var safeArea = safeAreaService.GetSafeArea();
                    BottomBlock.Padding = new Thickness(safeArea.Left, 0, safeArea.Right, safeArea.Bottom);
                    SchemaScrollView.Margin = new Thickness(safeArea.Left, 0, safeArea.Right, 0);
                }
            }

            // Size allocation can run several times per rotation, so one turn may log more than
            // one event.
            Analytics.TrackEvent("Jaaroverzicht", "OrientatieDevice", DeviceDisplay.MainDisplayInfo.Orientation.ToString());

            // Turning to landscape closes the prompt, and any other popup, without using its close
            // button. The preference then stays true, so the prompt returns on the next portrait
            // visit.
            if ((DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape && PopupNavigation.Instance.PopupStack.Count > 0))
            {
                PopupNavigation.Instance.PopAllAsync();
            }
        }
    }
}
