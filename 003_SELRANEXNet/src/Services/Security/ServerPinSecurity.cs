/*
 * Locks and unlocks the app's screens using an IAuthenticator. Authenticate tries biometric login,
 * then shows a PIN entry page, or shows a PIN setup page when PinServer has no registration.
 * EnterBackgroundState records the time, refreshes the biometric timestamps and, except on
 * Android, hides the current page behind a MultitaskingOverlayPage while remembering it.
 * EnterForgroundState then either asks for authentication again after
 * LockAppWhenMinutesInBackground minutes or puts the remembered page back. BackgroundEnteredTime
 * and MainPageInBackground carry state from one call to the next.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BraroNix.PinServer;
using SELRANEX.Net.Business;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.View.Pages.Berichten;
using SELRANEX.Net.View.Pages.FotoUpload;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.Pincode;
using SELRANEX.Net.View.ViewModels.Pincode;
using Xamarin.Forms;

namespace SELRANEX.Net.Services.Security
{
    public class ServerPinSecurity : IAppSecurity
    {
        private readonly IAuthenticator _authenticator;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerPinSecurity"/> class.
        /// </summary>
        public ServerPinSecurity(IAuthenticator authenticator)
        {
            _authenticator = authenticator;
        }

        private DateTime? BackgroundEnteredTime { get; set; }

        private bool IsAuthenticated => _authenticator.IsAuthenticated;

        private Page MainPageInBackground { get; set; }

        /// <summary>
        /// Called when authenticate.
        /// </summary>
        /// <param name="authenticatedCallback">Callback for after authentication.</param>
        /// <param name="enableBiometricLogin">Allow biometric login when a biometric login is possible.</param>
        /// <exception cref="Exception">
        /// Something went wrong
        /// </exception>
        public async void Authenticate(Action authenticatedCallback, bool enableBiometricLogin)
        {
            // Authenticate is async void, so callers cannot await it; they learn of success only
            // through authenticatedCallback. The main-thread blocks below complete tcs.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // PinServer is initialized before IsRegistered is read, so that the registration check
            // reflects the server state.
            await App.Instance.InitalizePinServer();

            if (PinServer.IsRegistered)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Biometric login is tried only when the caller allows it, the device is
                        // online, and the authenticator reports biometrics as available.
                        if (enableBiometricLogin && ConnectivityHelper.IsConnectedToInternet() && _authenticator.IsLoginWithBiometricsAvailable)
                        {
                            var success = _authenticator.LoginWithBiometrics();
                            if (success)
                            {
                                authenticatedCallback();
                                return;
                            }
                        }

                        // authenticatedCallback is passed to PincodeViewModel, which decides when
                        // to call it after a PIN login.
                        var authenticationPage = new PincodePage
                        {
                            BindingContext = new PincodeViewModel(_authenticator, authenticatedCallback)
                        };

                        // The page swap is queued as a separate main-thread action, so tcs gets
                        // its result on the next statement before the swap has run.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                Application.Current.MainPage = new NavigationPage(authenticationPage);
                            }
                            catch (Exception ex)
                            {
                                tcs.SetException(ex);
                            }
                        });
                        tcs.SetResult(true);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                });
            }
            else
            {
                try
                {
                    // Without a PinServer registration, the same PincodePage is shown with
                    // PincodeInstellenViewModel so the user can set a PIN.
                    var pincodeInstellenPage = new PincodePage
                    {
                        BindingContext = new PincodeInstellenViewModel(_authenticator, authenticatedCallback)
                    };

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage = new NavigationPage(pincodeInstellenPage);
                        tcs.SetResult(true);

                    });

                }
                catch (Exception)
                {
                }
            }

            await tcs.Task;
        }

        /// <summary>
        /// Called when entering background state.
        /// </summary>
        public void EnterBackgroundState()
        {
            // The time is recorded even when not authenticated, but EnterForgroundState only uses
            // it when authenticated.
            BackgroundEnteredTime = DateTime.Now;

            if (IsAuthenticated)
            {
                // Refreshing the stamps here makes the biometric expiry window count from the
                // moment the app went to the background.
                _authenticator.SetTouchIdDatabaseKeyExpiresWithinFourHours();

                MainPageInBackground = Xamarin.Forms.Application.Current.MainPage;

                // On Android, or when a GenericMessagePage is showing, the current page stays
                // visible and no overlay is shown.
                if (MainPageInBackground is GenericMessagePage || Device.RuntimePlatform == Device.Android)
                {
                    // No multitasking needed when these pages are shown
                    return;
                }

                // Ietsje verderop bij restoren van de backgroundpage worden de berichtenbadgecount en aantal taken opnieuw ingesteld. Daar horen wel de pagina's bij die niet null kunnen zijn.
                // Wat nu mis gaat is dat er tijdens het inloggen ook in de achtergrond kan worden gegaan. Op dat moment worden de daar genoemde andere pagina's nog niet weergegeven.
                // Dit gaat in ieder geval mis bij: Instellingen page (waardoor Settings nog niet instellen) en met MediaPermissionPage badge in MedeewerkerPage nog niet instellen.
                if (this.IsPagina<MediaPermissionPage>())
                {
                    return;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // The overlay replaces MainPage; the real page is kept in MainPageInBackground
                    // and restored by RestoreMainPageFromBackground.
                    Xamarin.Forms.Application.Current.MainPage = new MultitaskingOverlayPage();
                });
            }
        }

        /// <summary>
        /// Called when entering foreground state.
        /// </summary>
        public void EnterForgroundState()
        {
            var authenticate = false;

            if (IsAuthenticated)
            {
                if (BackgroundEnteredTime != null)
                {
                    // Check when session is expired
                    var timeInBackground = DateTime.Now.Subtract(BackgroundEnteredTime.Value);
                    // Example with LockAppWhenMinutesInBackground 5: going to the background at
                    // 10:00 and returning at 10:07 gives 7 ≥ 5, so the user must authenticate
                    // again.
                    authenticate = timeInBackground.TotalMinutes >= GlobalAppSettings.Settings.LockAppWhenMinutesInBackground;

                    // The time is cleared so that a later foreground event without a new
                    // background event does not use an old timestamp.
                    BackgroundEnteredTime = null;
                }

                if (authenticate)
                {
                    // Restoring the saved page becomes the callback, so it runs only after
                    // authentication succeeds.
                    Authenticate(RestoreMainPageFromBackground, true);
                }
                else
                {
                    // The page is restored only when the overlay is showing; on iOS the restore is
                    // dispatched to the main thread.
                    if (Xamarin.Forms.Application.Current.MainPage is MultitaskingOverlayPage)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                RestoreMainPageFromBackground();
                            });
                        }
                        else
                        {
                            RestoreMainPageFromBackground();
                        }
                    }
                }
            }
        }

        private void RestoreMainPageFromBackground()
        {
            // Restore main page from background
            if (MainPageInBackground == null || MainPageInBackground is LoadPage)
            {
                ((App)Application.Current).RestartAppAsync();
            }

            // When opening from an app link, a new LoadPage is shown instead of the saved page,
            // and the saved page is not cleared.
            if (!BusinessLogic.OpeningFromAppLink && MainPageInBackground != null)
            {
                Xamarin.Forms.Application.Current.MainPage = MainPageInBackground;
                MainPageInBackground = null;
            }

            if (BusinessLogic.OpeningFromAppLink)
            {
                Xamarin.Forms.Application.Current.MainPage = new LoadPage();
            }

            // The app-link flag is reset after each restore, so it only affects one return to the
            // foreground.
            BusinessLogic.OpeningFromAppLink = false;
        }

        private bool IsPagina<T>()
        {
            // For a NavigationPage, both the current page and the first modal page are checked;
            // for a FlyoutPage, only the modal stack is.
            if (Xamarin.Forms.Application.Current.MainPage is NavigationPage mainPage)
            {
                if (mainPage.CurrentPage is T)
                {
                    return true;
                }
                else
                {
                    return ModalStackShowsPage<T>(mainPage.CurrentPage.Navigation);
                }
            }

            if (Xamarin.Forms.Application.Current.MainPage is FlyoutPage flyoutPage)
            {
                return ModalStackShowsPage<T>(flyoutPage.Navigation);
            }

            return false;
        }

        private bool ModalStackShowsPage<T>(INavigation navigationStack)
        {
            if (navigationStack != null && navigationStack.ModalStack != null && navigationStack.ModalStack.Any())
            {
                // Only the first modal page is checked, and only when it is a NavigationPage whose
                // current page has type T.
                if (navigationStack.ModalStack.FirstOrDefault() is NavigationPage page)
                {
                    if (page.CurrentPage is T)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
