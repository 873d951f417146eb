/*
 * A page that, each time it appears in portrait, shows a rotate-device popup until the user closes
 * it once, and uses MessagingCenter to allow landscape while the page is visible and to prevent it
 * again when the page hides. When the layout is resized into landscape, any open popups are
 * closed.
 */
using BraroNix.Analytics;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    public partial class ToeslagenSchemaPage : MasterPage
    {
        #region [ Initialization ]
        public ToeslagenSchemaPage(AbstractViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
        #endregion

        #region [ Events ]
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The flag defaults to true, so the popup keeps appearing until CloseCommand stores
            // false.
            if (Preferences.Get("ShowRotatePopupKey", true))
            {
                if (DeviceDisplay.MainDisplayInfo.Orientation != DisplayOrientation.Landscape)
                {
                    GenericPopupViewModel popupVM = new GenericPopupViewModel
                    {
                        CloseButtonText = SELRANEX.Net.Resources.Resources.KN006,
                        Text = SELRANEX.Net.Resources.Resources.IN012,
                        Image = ImageSource.FromFile("icon_rotate.png"),
                        CloseCommand = new Command(async () =>
                        {
                            // Only this close command clears the flag, so a popup that is
                            // dismissed by rotating the device comes back on the next visit.
                            Preferences.Set("ShowRotatePopupKey", false);
                            await PopupNavigation.Instance.PopAllAsync();
                        }),
                        Title = SELRANEX.Net.Resources.Resources.LA067
                    };
                    Analytics.TrackPage("KantelApparaat");
                    await PopupNavigation.Instance.PushAsync(new GenericPopupPage(popupVM));
                }
            }

            // Sent after the awaited push, so landscape is allowed only once the popup has been
            // shown.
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
            // Reapplied on every size change so that content stays inside the iOS safe area.
            this.On<iOS>().SetUseSafeArea(true);

            Analytics.TrackEvent("Jaaroverzicht", "OrientatieDevice", DeviceDisplay.MainDisplayInfo.Orientation.ToString());
            if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                // Not awaited, so this method returns before the popups have finished closing.
                PopupNavigation.Instance.PopAllAsync();
            }
        }
        #endregion
    }
}
