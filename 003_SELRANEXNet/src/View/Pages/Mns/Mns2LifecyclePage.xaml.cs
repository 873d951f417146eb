/*
 * Binds the injected view model as the page's context, tints the Android status bar while the page
 * is visible and restores it when the page is hidden, and blocks the hardware back button.
 */
using SELRANEX.Net.Helpers;
using SELRANEX.Net.View.ViewModels.Mns;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Mns;

public partial class Mns2LifecyclePage : ContentPage
{
    private readonly GridLength _maxTabletContentWidth;

    public Mns2LifecyclePage(Mns2LifecycleViewModel vm)
    {
        // Read before InitializeComponent; the cast throws if the resource is missing or is not a
        // GridLength.
        _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
        InitializeComponent();
        BindingContext = vm;
    }

    // Only set color status bar on android, also remove color when leave page.
    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (Device.RuntimePlatform == Device.Android)
            DependencyService.Get<IStatusBarColorHelper>().SetStatusBarColor((Color)Application.Current.Resources["MnsLifecycleToolBarColor"]);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        if (Device.RuntimePlatform == Device.Android)
            DependencyService.Get<IStatusBarColorHelper>().SetStatusBarColor((Color)Application.Current.Resources["PrimaryColor"]);
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true marks the back press as handled, so the page is not popped.
        return true;
    }
}
