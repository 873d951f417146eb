/*
 * Runs the app's start and lifecycle flow and picks which screen to show. Start records analytics,
 * checks certificate pinning, runs the notification lifecycle check and the backup-restore check,
 * then routes to the DigiD page, to authentication, or to the welcome screen. After a successful
 * login, LoadAsync reads the stored enrolment status and either starts DigiD or loads the
 * parameters, then the allowances, then the pilot data. From there the flow moves to the
 * notification prompt and start page, or to an error screen. State is shared through Preferences
 * keys, App.Instance.IsHandlingDigid, the digidInProgress field and the static OpeningFromAppLink
 * flag. Every screen replaces Application.Current.MainPage on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using BraroNix.Analytics;
using BraroNix.Notification;
using BraroNix.Lifecycle;
using BraroNix.PinServer;
using BraroNix.Security;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Backend.ApiModel.PVA;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Notifications;
using SELRANEX.Net.Services.Security;
using SELRANEX.Net.View.Pages.Datalab;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.Mns;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.Data.Enums;
using DateTimeHelper = SELRANEX.Net.Helpers.DateTimeHelper;
using SELRANEX.Net.View.ViewModels.Mns;
using Rg.Plugins.Popup.Services;
using SecureStorage = Xamarin.Essentials.SecureStorage;
using Xamarin.Essentials;
using Xamarin.Forms;
using LoadPage=SELRANEX.Net.View.Pages.Framework.LoadPage;
using NavigationPage=Xamarin.Forms.NavigationPage;
using Page=Xamarin.Forms.Page;

namespace SELRANEX.Net.Business
{
    using Resources = SELRANEX.Net.Resources.Resources;

    public class BusinessLogic
    {
        private readonly IAuthenticationService authenticationService;
        private readonly IAppSecurity appSecurity;
        private readonly FeedbackService _feedbackService;
        private readonly INotificationPermissionService notificationPermissionService;
        private IA11yService _a11yService;
        private ICertificatePinningCheckService certificatePinningCheckService;
        /// <summary>
        /// ShowDigidPage sets this to true and CompleteRegistration sets it back to false. While it
        /// is true, OnResume shows the DigiD page again unless the app is being opened from an app
        /// link.
        /// </summary>
        private bool digidInProgress;
        /// <summary>
        /// Built in ShowDigidPage and read by the DigiD button only when it is tapped, so the
        /// button opens the URL from the most recent build.
        /// </summary>
        private string anaUrl;

        /// <summary>
        /// Static, so it is shared by every instance. OpenedFromAppLink sets it to true and
        /// RequestNotificationPermission sets it back to false. It suppresses the DigiD re-show in
        /// OnResume and selects the DigiD page text.
        /// </summary>
        public static bool OpeningFromAppLink { get; set; }

        public BusinessLogic(IAppSecurity appSecurity,
                             IAuthenticationService authenticationService,
                             INotificationPermissionService notificationPermissionService,
                             IA11yService a11YService, 
                             ICertificatePinningCheckService certificatePinningCheckService,
                             FeedbackService feedbackService)
        {
            this.appSecurity = appSecurity;
            this.authenticationService = authenticationService;
            this.notificationPermissionService = notificationPermissionService;
            _feedbackService = feedbackService;
            _a11yService = a11YService;
            this.certificatePinningCheckService = certificatePinningCheckService;
        }

        /// <summary>
        /// The steps run in a fixed order. The pinning check comes first and ends the start on
        /// failure. The lifecycle and backup checks come next. Routing happens last, so that a
        /// reset done by the backup check is seen by OnboardingVoltooid.
        /// </summary>
        public async Task Start(bool enableBiometricLogin)
        {
            // With the mock service the enrolment status goes back to NotStarted on every start,
            // so LoadAsync always takes its mock branch.
            if (authenticationService is MockAuthenticationService)
            {
                Preferences.Set("EnrollmentStatus", (int)AppEnrollmentStatus.NotStarted);
            }

            GlobalAppSettings.Settings.IsAppInForeGround = true;
            _feedbackService.AppOpened();
            TrackAnalytics();

            try
            {
                // A failed pinning check shows a dialog and returns, so neither the later checks
                // nor the routing run.
                await certificatePinningCheckService.CheckPinningIsActiveAsync();
            }
            catch (Exception certificateException)
            {
                Analytics.TrackHandledException(certificateException);

                // Dismissing the dialog runs HandlePinningFailedAsync, which throws the same
                // exception again on the main thread.
                await Dialogs.AlertAsync(Resources.FO045, Resources.FO044, Resources.KN010, async () =>
                {
                    await HandlePinningFailedAsync(certificateException);
                });

                return;
            }

            // Failures of these two checks are swallowed and the start continues. If the lifecycle
            // check throws, PreventRestoreFromBackup is skipped for this start.
            try
            {
                await PerformMns2LifecycleCheckAsync();

                await PreventRestoreFromBackup();
            }
            catch (Exception)
            {
            }

            // A pending DigiD return is checked before onboarding, so an unfinished enrolment goes
            // back to the DigiD page even when the onboarding flag is set.
            if (App.Instance.IsHandlingDigid)
            {
                ShowDigidPage();
            }
            else if (OnboardingVoltooid())
            {
                Authenticate(enableBiometricLogin);
            }
            else
            {
                ShowWelkomScherm();
            }
        }

        /// <summary>
        /// Returns false when the key was never stored. A reset also removes it, because
        /// Preferences.Clear runs during the reset.
        /// </summary>
        public bool OnboardingVoltooid()
        {
            return Preferences.Get("KeyOnboardingVoltooid", false);
        }
        
        /// <summary>
        /// Without a DigiD handover in progress the code is ignored and plain authentication
        /// starts, with biometrics disabled.
        /// </summary>
        public async Task CompleteRegistration(string code)
        {
            if (!App.Instance.IsHandlingDigid)
            {
                Authenticate(false);
                return;
            }

            digidInProgress = false;
            // Any stored backend token is dropped before enrolment, so StartEnrollment begins
            // without the previous token.
            SecureStorage.Remove("Backend-Token");

            // The result may be null; the null-conditional check sends a null result to the error
            // path as well.
            var startApp = await authenticationService.StartEnrollment(code);

            if (startApp?.State == SELRANEX.Net.Data.Enums.EnrollmentStatus.Ok)
            {
                Preferences.Set("EnrollmentStatus", (int)AppEnrollmentStatus.EnrollmentCompleted);  // Onboarding volledig afgerond
                Preferences.Set("KeyOnboardingVoltooid", true);
                // Clearing the URI and the DigiD flag stops later starts and resumes from routing
                // back to the DigiD page.
                App.Instance.URI = null;
                App.Instance.IsHandlingDigid = false;
                // LoadAsync now reads EnrollmentCompleted and loads the user's data.
                await LoadAsync();
            }
            else
            {
                // Every non-Ok enrolment state, and no answer at all, is reported as 500, so "500" is
                // the only code ever passed in from here.
                RegistrationError(((int)HttpStatusCode.InternalServerError).ToString());
            }
        }

        /// <summary>
        /// The stored app instance entry is removed before the failure screen is shown. The parse
        /// result is discarded, but a non-numeric code throws FormatException before the screen
        /// appears; a null code parses as 0.
        /// </summary>
        public void RegistrationError(string errorCodeAsString)
        {
            Preferences.Remove("AppInstance");
            Convert.ToInt32(errorCodeAsString);

            ShowDigiDVerbindingMisluktScherm();
        }

        /// <summary>
        /// Foreground bookkeeping repeats what Start does, because a resume does not pass through
        /// Start.
        /// </summary>
        public void OnResume()
        {
            appSecurity?.EnterForgroundState();
            TrackAnalytics();
            GlobalAppSettings.Settings.IsAppInForeGround = true;

            // This covers a return from the browser by app switching rather than by app link: the
            // DigiD page is shown again so the user can retry.
            if (OpeningFromAppLink == false && digidInProgress == true)
            {
                ShowDigidPage();
            }
        }

        public void OnSleep()
        {
            // ALS POPUP WORDT OPEN GEZET EN LATER BIOMETRISCHE INLOG, KAN APP HIER EVENTUEEL HANGEN OMDAT POPUP LIJKT TE BLIJVEN STAAN.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                // The popups are popped without awaiting, so the background-state change below
                // runs straight away.
                PopupNavigation.Instance.PopAllAsync(false);
            }

            appSecurity?.EnterBackgroundState();
            GlobalAppSettings.Settings.IsAppInForeGround = false;
        }

        public void OnStop()
        {
        }

        /// <summary>
        /// Deregistration runs first, while the registration data it needs still exists. Storage,
        /// keys, preferences and services are wiped after that. Only the notification device token
        /// survives the reset.
        /// </summary>
        public async Task ResetAppAsync()
        {
            if (GlobalAppSettings.Settings.MNS)
            {
                await DeRegisterNotificationsAsync();
            }

            if (PinServer.IsInitialized && PinServer.IsRegistered)
            {
                await PinServer.DeregisterAsync();
            }

            // Reset AppInstanceId and backend token. Otherwise authenticationService.Reset throws a NoRestResponseException.
            if (authenticationService is AuthenticationService)
            {
                // Only the real service has a registration to reset; the mock skips this step.
                AppRegistrationService.Instance.Reset();
            }
            authenticationService.Reset();

            await Analytics.ResetVisitorIdAsync();

            // The token is read before ResetAllKeysAndData calls Preferences.Clear, and is written
            // back afterwards, because the clear would otherwise drop it.
            string notificationDeviceToken = Preferences.Get("NotificationDeviceToken", null);

            Data.LocalStorage.RemoveAllImages();
            ResetAllKeysAndData();
            ResetServices();

            Preferences.Set("NotificationDeviceToken", notificationDeviceToken);

        }

        /// <summary>
        /// A 401 goes to the deactivated screen only when MacUserUnknown is true; any other 401
        /// falls through to the generic alert. A 403 is always tracked and leads to the deactivated
        /// screen.
        /// </summary>
        public void HandleKlantbeeldException(KlantbeeldException ex)
        {
            // Check eerst of we geen 401 terugkrijgen -> ongeautoriseerd/app ongeldig

            if (ex.StatusCode == HttpStatusCode.Unauthorized)
            {
                var macUserUnknown = Preferences.Get("MacUserUnknown", false);
                if (macUserUnknown == true)
                {
                    ShowAppGedeactiveerdScherm();
                    return;
                }
            }

            // 403 kan komen wanneer de app tegelijk wordt gebruikt vanaf meerdere apparaten. -> AppGedeactiveerdScherm
            if (ex.StatusCode == HttpStatusCode.Forbidden)
            {
                Analytics.TrackHandledException(ex, new Dictionary<string, string>
                {
                    { "Method", "HandleKlantbeeldException" },
                    { "Statuscode", string.Format("{0}", ex.StatusCode) },
                });

                ShowAppGedeactiveerdScherm();
                return;
            }

            // Als het geen van de 2 het geval is, gewoon een generieke error message tonen.
            Dialogs.AlertAsync(Resources.FO021, Resources.FO020, Resources.KN010, null).ConfigureAwait(false);

            Analytics.TrackHandledException(ex, new Dictionary<string, string>
            {
                { "Method", "HandleKlantbeeldException Unhandeled StatusCode" },
                { "Statuscode", string.Format("{0}", ex.StatusCode) },
            });
        }

        /// <summary>
        /// Marks the app as opened from an app link and puts up a LoadPage with no binding context
        /// until the flow continues.
        /// </summary>
        internal void OpenedFromAppLink()
        {
            OpeningFromAppLink = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = (new LoadPage());
            });
        }

        /// <summary>
        /// The status defaults to NotStarted when it was never stored. Stored values other than
        /// NotStarted and EnrollmentCompleted match no case, so nothing happens for them.
        /// </summary>
        internal async Task LoadAsync()
        {
            switch ((AppEnrollmentStatus)Preferences.Get("EnrollmentStatus", (int)AppEnrollmentStatus.NotStarted))
            {
                case AppEnrollmentStatus.NotStarted:
                    // Digid scherm, of in mock-modus: Toeslagendossierdatasscherm

                    if (authenticationService is MockAuthenticationService)   // voor testen
                    {
                        Preferences.Set("KeyOnboardingVoltooid", true);

                        DateSelectorPage bsnPage = new DateSelectorPage();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Application.Current.MainPage = new NavigationPage(bsnPage);
                        });
                    }
                    else
                    {
                        ShowDigidPage();
                    }

                    break;

                case AppEnrollmentStatus.EnrollmentCompleted:
                    // An exception from any of the three loads shows the generic alert and is
                    // tracked. This includes the NullReferenceException that CheckAndGetToeslagen
                    // rethrows; the other exceptions it catches are handled inside it.
                    try
                    {
                        await LoadParametersVoorApp();

                        // Parameters must be loaded first, because the reference date is derived
                        // from ParametersVoorApp.SelranexEndYear.
                        await CheckAndGetToeslagen();

                        // Runs even when CheckAndGetToeslagen has already switched to an error
                        // screen or restarted authentication.
                        await PreLoadAfgenomenOpvangGegevensAsync();
                    }
                    catch (Exception ex)
                    {
                        await Dialogs.AlertAsync(Resources.FO021, Resources.FO020, Resources.KN010, null).ConfigureAwait(false);

                        Analytics.TrackHandledException(ex, new Dictionary<string, string>
                        {
                            { "Method", "LoadAsync" },
                            { "Message", ex.Message ?? "" },
                            { "InnerException", string.Format("{0}", ex.InnerException) },
                            { "InnerException StackTrace", ex.InnerException?.StackTrace ?? "" },
                        });
                    }

                    break;
            }
        }

        /// <summary>
        /// This is async void, and the caller does not await it, so the caller's next screen is
        /// shown while these deletions are still running. The MAC deletions only run with the real
        /// service; the full reset always follows.
        /// </summary>
        private async void DeleteUserRegistrations()
        {
            if (authenticationService is AuthenticationService) //Als we MockFlows gebruiken hebben we geen dBarAppInstance/Mac-user
            {
                await AppRegistrationService.Instance.DeleteBarRegistration();

                await AppRegistrationService.Instance.DeleteAllMacRegistrations();
            }

            await ResetAppAsync();
        }

        private async Task PreventRestoreFromBackup()
        {
            // The argument false is passed through unchanged. A null key means the reset is
            // skipped.
            var publicKey = authenticationService.GetPublicKey(false);

            // publicKey wel aanwezig, privateKey niet -> backup reinstall 
            if (publicKey != null && !authenticationService.HasPrivateKey())
            {
                await ResetAppAsync();
            }
        }

        /// <summary>
        /// Resets each service singleton in the list, so that data from before a reset is not
        /// reused.
        /// </summary>
        private void ResetServices()
        {
            KotKlantbeeldService.Instance.Reset();
            BerichtenService.Instance.Reset();
            ParametersVoorAppService.Instance.Reset();
            PoortInMapperService.Instance.Reset();
            OntvangenToeslagenService.Instance.Reset();
            AfgenomenOpvangDataService.Instance.Reset();
            HuurtoeslagKlantbeeldService.Instance.Reset();
            ZorgtoeslagKlantbeeldService.Instance.Reset();
            KgbKlantbeeldService.Instance.Reset();
        }

        private void ShowDigidPage()
        {
            // This is set before the page text is chosen, so the condition OpeningFromAppLink &&
            // digidInProgress below depends only on OpeningFromAppLink.
            digidInProgress = true;
            string appInstanceId = authenticationService.GetAppInstanceId();
            string signedAppInstanceId = authenticationService.GetSignedAppInstance();
            string appId = GlobalAppSettings.Settings.MacAppId;

            // The query is built by plain concatenation, for example AnaUrl?AI=<instance
            // id>&SAI=<signed id>&AppId=<MacAppId>&AppName=SELRANEX.
            anaUrl = GlobalAppSettings.Settings.AnaUrl + "?AI=" + appInstanceId + "&SAI=" + signedAppInstanceId + "&AppId=" + appId + "&AppName=SELRANEX";

            GenericMessageViewModel genericMessageViewModel = new GenericMessageViewModel
            {
                Title = Resources.LA005,
                Text = OpeningFromAppLink && digidInProgress ? Resources.IN015 : Resources.IN010,
                Image = ImageSource.FromFile("onboarding_logo_digid.png"),
                Button2Text = Resources.KN016,
                Button2Action = async () =>
                {
                    try
                    {
                        // The flag is raised before the browser opens, so the next Start routes to
                        // the DigiD page and CompleteRegistration goes on to enrol.
                        App.Instance.IsHandlingDigid = true;

                        await Launcher.OpenAsync(new System.Uri(anaUrl));
                    }
                    catch (FeatureNotSupportedException)
                    {
                        // Only FeatureNotSupportedException is caught here; other launcher
                        // failures are not handled in this action.
                        await Dialogs.AlertAsync(Resources.IN052, Resources.FO043, Resources.KN005, null);
                    }
                }
            };

            Analytics.TrackPage("InloggenDigid");

            GenericMessagePage messagePage = new GenericMessagePage(genericMessageViewModel);

            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = (messagePage);
            });
        }

        private void Authenticate(bool enableBiometricLogin)
        {
            // On success appSecurity calls the handler below, which starts loading; the flag says
            // whether biometric login is offered.
            appSecurity.Authenticate(AuthenticationSucceededCallbackHandler, enableBiometricLogin);
        }

        private void AuthenticationSucceededCallbackHandler()
        {
            // The load page is shown first so the user sees progress while the data is fetched.
            var loadPage = new LoadPage { BindingContext = new LoadViewModel(null) };

            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = (loadPage);
            });

            // LoadAsync is not awaited. Failures in its completed-enrolment branch are handled by
            // its own catch.
            LoadAsync();
        }

        /// <summary>
        /// Contains no awaits, so it runs synchronously. The payment-date notification service is
        /// registered each time the start page is shown.
        /// </summary>
        private async Task ShowStartPage()
        {
            // The payment-date reminders follow their switch (on unless turned off) from the first start.
            ServiceContainer.Resolve<IJsonStorage>().StoreBetaaldataPermission(Preferences.Get("NotificatieBetaalDatum", true));
            new BetaaldataNotificationService(notificationPermissionService, ServiceContainer.Resolve<INotificationService>()).Register();

            Device.BeginInvokeOnMainThread(() =>
            {
                // A failure while building the main page is only tracked, and the current page
                // stays in place.
                try
                {
                    Application.Current.MainPage = new NavigationPage(new View.Pages.MainPage());
                }
                catch(Exception e)
                {
                    Analytics.TrackHandledException(e);
                }
            });
        }

        private async Task LoadParametersVoorApp()
        {
            // When JaarOvergangen is off, a fresh NamedParametersVoorApp is used, and its
            // SelranexEndYear then drives the reference date in CheckAndGetToeslagen.
            if (GlobalAppSettings.Settings.JaarOvergangen)
            {
                GlobalAppSettings.Settings.ParametersVoorApp = await ParametersVoorAppService.Instance.GetParametersAsync();
            }
            else
            {
                GlobalAppSettings.Settings.ParametersVoorApp = new NamedParametersVoorApp();
            }
        }

        private async Task PreLoadAfgenomenOpvangGegevensAsync()
        {
            // The result is nullable; both null and false skip the preload.
            bool? isPilotDeelnemer = await AfgenomenOpvangService.Instance.GetIsPilotDeelnemerAsync(true);

            // Alleen als we pilotdeelnemer zijn, doen we vooraf laden
            if (isPilotDeelnemer == true)
            {
                // The preload uses FixedMpoYear, not the reference date computed for the
                // allowances.
                int year = GlobalAppSettings.Settings.FixedMpoYear;

                await AfgenomenOpvangService.Instance.RefreshAfgenomenOpvangForYear(year, true); // Met ForceReload
            }
        }

        private async Task CheckAndGetToeslagen()
        {
            DateTime? peildatum = null;

            try
            {
                // During SelranexEndYear the reference date is today; in any other year it is 1 January
                // of SelranexEndYear. With SelranexEndYear 2023 and a current year of 2024, that gives 1
                // January 2023.
                peildatum = (GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear == DateTimeService.Instance.Now.Year) ?
                    DateTimeService.Instance.Now :
                    new DateTime(GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear, 1, 1);


                // The second argument true is passed on every load.
                await OntvangenToeslagenService.Instance.GetOntvangenToeslagen(peildatum.Value, true);

                // No allowances stored after the fetch starts authentication again without
                // biometrics, and a successful login reruns LoadAsync.
                if (OntvangenToeslagenService.Instance.OntvangenToeslagen == null)
                {
                    Authenticate(false);
                    return;
                }

                // The notification prompt, and through it the start page, is reached only after
                // the allowances have loaded.
                await RequestNotificationPermission();
            }
            catch (OverledenBurgerException)
            {
                ShowOverledenenScherm();
            }
            catch (NoToeslagException)
            {
                // The deletion and reset start without being awaited, and the no-allowance screen
                // is shown at once.
                DeleteUserRegistrations();
                ShowGeenToeslagenScherm();
            }
            catch (KlantbeeldException exceptionType)
            {
                HandleKlantbeeldException(exceptionType);
            }
            catch (NullReferenceException ex)
            {
                // The context values help diagnose a missing parameter set or reference date. The
                // exception is then rethrown to LoadAsync, which shows the generic alert.
                Dictionary<string, string> values = new Dictionary<string, string>
                {
                    { "Method", "BusinessLogic.CheckAndGetKlantbeeld" },
                    { "Message", ex.Message ?? "" },
                    { "Peildatum", peildatum?.ToAppDateFormat() ?? "" },
                    { "InnerException", string.Format("{0}", ex.InnerException) },
                    { "InnerException StackTrace", ex.InnerException?.StackTrace ?? "" },
                };

                if (GlobalAppSettings.Settings != null)
                {
                    // string.Format writes an empty string for a null ParametersVoorApp, and the
                    // ?. on the next line keeps that line from throwing.
                    values.Add("ParametersVoorApp", string.Format("{0}", GlobalAppSettings.Settings.ParametersVoorApp));
                    values.Add("SelranexEndYear", string.Format("{0}", GlobalAppSettings.Settings.ParametersVoorApp?.SelranexEndYear));
                }
                else
                {
                    values.Add("GlobalAppSettings.Settings", string.Empty);
                }

                Analytics.TrackHandledException(ex, values);

                throw;
            }
        }

        /// <summary>
        /// Shows the incomplete-data screen. Its button starts App.RestartAppAsync without awaiting
        /// it.
        /// </summary>
        private void HandleIncompleteKlantbeeld()
        {
            var genericMessageViewModel = new GenericMessageViewModel
            {
                Title = Resources.FO009,
                Text = Resources.FO030,
                Image = ImageSource.FromFile("onboarding_fail.png"),
                Button2Text = Resources.KN010,
                Button2Action = () =>
                {
                    (Application.Current as App).RestartAppAsync();
                }
            };

            Analytics.TrackPage("IncompleteKlantbeeld");

            GenericMessagePage messagePage = new GenericMessagePage(genericMessageViewModel);
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = (messagePage);
            });
        }
        
        /// <summary>
        /// There are three paths. With MNS on, notifications never requested and permission not
        /// granted, a prompt page is shown. With MNS on, never requested and permission already
        /// granted, the code registers directly. In every other case it registers only when
        /// permission is granted and the user wish allows it. Each path ends on the start page.
        /// </summary>
        private async Task RequestNotificationPermission()
        {
            // Herstellen.
            OpeningFromAppLink = false;
            bool hasRequestedNotifications = Preferences.Get("HasRequestedNotifications", false);
            bool permissionsGranted = await notificationPermissionService.IsNotificationPermissionGrantedAsync();

            if (GlobalAppSettings.Settings.MNS && hasRequestedNotifications == false)
            {
                if (permissionsGranted == false)
                {
                    GenericMessageViewModel viewModel = new GenericMessageViewModel
                    {
                        Title = Resources.LA057,
                        Text = Resources.IN006,
                        Image = ImageSource.FromFile("onboarding_notifications.png"),
                        Button2Text = Resources.KN013,
                        Button2Action = async () =>
                        {
                            permissionsGranted = await notificationPermissionService.RequestNotificationPermissionAsync();

                            // On Android a refusal opens the system notification settings, so the
                            // user can still turn notifications on there.
                            if (Device.RuntimePlatform == "Android" && permissionsGranted == false)
                            {
                                notificationPermissionService.OpenNotificationSettings();
                            }

                            Preferences.Set("HasRequestedNotifications", true);

                            // Dit is wat de gebruiker aangeeft is gewenst. Kan al ok staan daar de gebruiker nog de systeemnotificaties moet activeren in de instellingen.
                            Preferences.Set("MnsNotificatiesGewenstDoorGebruiker", permissionsGranted);
                            Preferences.Set("SystemNotificatiesToegestaan", permissionsGranted);

                            if (permissionsGranted)
                            {
                                await MnsRegisterService.Instance.RegisterAsync();
                            }

                            await ShowStartPage();
                        }
                    };

                    Analytics.TrackPage("Meldingen");

                    GenericMessagePage messagePage = new GenericMessagePage(viewModel);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage = (messagePage);
                    });
                }
                else
                {
                    // This path never stores MnsNotificatiesGewenstDoorGebruiker. Later runs take
                    // the last branch and read the default true, so registration continues while
                    // permission stays granted.
                    Preferences.Set("HasRequestedNotifications", true);
                    Preferences.Set("SystemNotificatiesToegestaan", permissionsGranted);

                    await MnsRegisterService.Instance.RegisterAsync();
                    await ShowStartPage();
                }
            }
            else
            {
                Preferences.Set("HasRequestedNotifications", true);
                Preferences.Set("SystemNotificatiesToegestaan", permissionsGranted);

                // The default here is true, while TrackAnalytics reads the same key with default
                // false.
                bool mnsNotificatiesGewenstDoorGebruiker = Preferences.Get("MnsNotificatiesGewenstDoorGebruiker", true);

                // The registration check does not look at the MNS setting. With MNS off, having
                // permission and an unset or true wish still registers.
                if (permissionsGranted && mnsNotificatiesGewenstDoorGebruiker)
                {
                    await MnsRegisterService.Instance.RegisterAsync();
                }

                await ShowStartPage();
            }
        }

        /// <summary>
        /// Returns at once when there is no lifecycle result to handle. Otherwise it pushes a modal
        /// page on the main thread and waits on the completion source, which is handed to the view
        /// model.
        /// </summary>
        private async Task PerformMns2LifecycleCheckAsync()
        {
            Mns2LifecycleResponse lifecycleResult = await Mns2LifecycleService.GetLifecycleResultToHandleAsync();
            if (lifecycleResult == null)
            {
                return;
            }

            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    Mns2LifecyclePage page = new Mns2LifecyclePage(new Mns2LifecycleViewModel(lifecycleResult, taskCompletionSource));
                    await Application.Current.MainPage.Navigation.PushModalAsync(page);
                }
                catch (Exception ex)
                {

                    // A failed push fails the awaited task, so the exception reaches Start, which
                    // swallows it.
                    taskCompletionSource.SetException(ex);
                }
            });

            await taskCompletionSource.Task;
        }

        private void ResetAllKeysAndData()
        {
            SecureStorage.RemoveAll();
            HardwareValueStorage.RemoveValue("FingerprintUseWanted");
            HardwareValueStorage.RemoveValue("InvalidPinAttemptsCounter");
            HardwareValueStorage.RemoveValue(AppSettings.DbKeyLocation); // Algemene database-sleutel
            HardwareValueStorage.RemoveValue("TouchIDSecuredDatabaseKey");
            HardwareValueStorage.RemoveValue("LastAuthenticatedAppActivity"); // Android
            HardwareValueStorage.RemoveValue("TouchIDSecuredLastAuthenticatedAppActivity"); // iOS
            HardwareValueStorage.RemoveValue("PinserverRegistrationData");
            HardwareValueStorage.RemoveValue("PinRegistered");
            HardwareValueStorage.RemoveValue("GegevensVerzamelenNietAkkoord");
            HardwareValueStorage.RemoveValue(AppSettings.DbKeyLocation);
            HardwareValueStorage.RemoveValue("MnsLifecycleResult");
            HardwareValueStorage.RemoveValue("localSecret");
            HardwareValueStorage.RemoveValue("KeyLastReadKooMonth");

            // Clears every preference, so afterwards OnboardingVoltooid reads false and the
            // enrolment status reads NotStarted.
            Preferences.Clear();
        }

        private async Task DeRegisterNotificationsAsync()
        {
            // Deregistration only happens when the notification library is initialised and
            // registered and has a non-empty token.
            if (Notification.IsInitialized && Notification.IsRegistered && !string.IsNullOrEmpty(Notification.NotificationToken))
            {
                await MnsRegisterService.Instance.DeregisterAsync();
            }
        }

        /// <summary>
        /// The first button opens the external allowance site. The second starts authentication
        /// with biometric login enabled.
        /// </summary>
        private void ShowWelkomScherm()
        {
            GenericMessageViewModel viewmodel = new GenericMessageViewModel
            {
                Title = Resources.LA001,
                Text = Resources.IN009,
                Image = ImageSource.FromFile("onboarding_welkom.png"),
                Button1Text = Resources.KN012,
                Button2Text = Resources.KN007,
                Button1Action = async () =>
                {
                    try
                    {
                        Analytics.TrackEvent("ExterneLink", "ToeslagAanvragen");
                        await Launcher.OpenAsync(new System.Uri(GlobalAppSettings.Settings.MijnToeslagenUrl));
                    }
                    catch (FeatureNotSupportedException)
                    {
                        await Dialogs.AlertAsync(Resources.IN052, Resources.FO043, Resources.KN005, null);
                    }
                },
                Button2Action = () =>
                {
                    Authenticate(true);
                }
            };

            Analytics.TrackPage("Welkom");

            var messagePage = new GenericMessagePage(viewmodel);
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = (messagePage);
            });
        }

        /// <summary>
        /// The first button closes the process window and the process; the second opens the
        /// external allowance site.
        /// </summary>
        private void ShowGeenToeslagenScherm()
        {
            Analytics.TrackEvent("Onboarding", "Afwijzing", "GeenKot");

            GenericMessageViewModel viewModel = new GenericMessageViewModel
            {
                Title = Resources.LA017,
                Image = ImageSource.FromFile("onboarding_fail.png"),
                Text = Resources.IN008,
                Button1Text = Resources.KN020,
                Button2Text = Resources.KN012,
                Button1Action = () =>
                {
                    Process.GetCurrentProcess().CloseMainWindow();
                    Process.GetCurrentProcess().Close();
                },
                Button2Action = async () =>
                {
                    try
                    {
                        Analytics.TrackEvent("ExterneLink", "ToeslagAanvragen");
                        await Launcher.OpenAsync(new System.Uri(GlobalAppSettings.Settings.MijnToeslagenUrl));
                    }
                    catch (FeatureNotSupportedException)
                    {
                        await Dialogs.AlertAsync(Resources.IN052, Resources.FO043, Resources.KN005, null);
                    }
                }
            };

            Analytics.TrackPage("GeenKot");

            var messagePage = new GenericMessagePage(viewModel);
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = (messagePage);
            });
        }

        private void ShowAppGedeactiveerdScherm()
        {
            GenericMessageViewModel viewModel = new GenericMessageViewModel
            {
                Title = Resources.LA239,
                Image = ImageSource.FromFile("onboarding_deactivated.png"),
                Text = Resources.IN056,
                Button2Text = Resources.KN017,
                Button2Action = async () =>
                {
                    // Only the real service has MAC registrations to delete; both paths then reset
                    // and restart the app.
                    if (authenticationService is AuthenticationService) //Als we MockFlows gebruiken hebben we geen dBarAppInstance/Mac-user
                    {
                        await AppRegistrationService.Instance.DeleteAllMacRegistrations();
                    }
                    await (Application.Current as App).ResetAndRestartAppAsync();
                }
            };

            Analytics.TrackPage("AppDeactivatie");

            var messagePage = new GenericMessagePage(viewModel);
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = (messagePage);
            });
        }

        /// <summary>
        /// The button resets and restarts the app. This screen records an event, not a page view.
        /// </summary>
        private void ShowOverledenenScherm()
        {
            GenericMessageViewModel viewModel = new GenericMessageViewModel
            {
                Title = Resources.LA113,
                Image = ImageSource.FromFile("onboarding_fail.png"),
                Text = Resources.FO022,
                Button2Text = Resources.KN017,
                Button2Action = async () =>
                {
                    await (Application.Current as App).ResetAndRestartAppAsync();
                }
            };

            Analytics.TrackEvent("Onboarding", "Afwijzing", "AanvragerOverleden");

            var messagePage = new GenericMessagePage(viewModel);
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = (messagePage);
            });
        }

        /// <summary>
        /// Retry calls ShowDigidPage again, which rebuilds the URL and sets digidInProgress; the
        /// other button closes the process.
        /// </summary>
        private void ShowDigiDVerbindingMisluktScherm()
        {
            GenericMessageViewModel viewModel = new GenericMessageViewModel
            {
                Title = Resources.LA017,
                Text = Resources.IN015,
                Image = ImageSource.FromFile("onboarding_fail.png"),
                Button1Text = Resources.KN015,
                Button2Text = Resources.KN020,
                Button1Action = () =>
                {
                    ShowDigidPage();
                },
                Button2Action = () =>
                {
                    Process.GetCurrentProcess().CloseMainWindow();
                    Process.GetCurrentProcess().Close();
                }
            };

            var messagePage = new GenericMessagePage(viewModel);
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = (messagePage);
            });
        }

        /// <summary>
        /// The exception is thrown inside a main-thread callback, not in this method's await, so it
        /// surfaces on the UI thread. The method then waits on a task that nothing here completes.
        /// </summary>
        private async Task HandlePinningFailedAsync(Exception exception)
        {
            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();

            Device.BeginInvokeOnMainThread(() =>
            {
                throw exception;
            });

            await taskCompletionSource.Task;
        }

        /// <summary>
        /// Sends four yes/no events. MeldingenToeslagen is true only when the user wish is set and
        /// the notification library is both initialised and registered. For example, wish true but
        /// not registered gives a yes for Meldingen and a no for MeldingenToeslagen.
        /// </summary>
        private void TrackAnalytics()
        {
            bool mnsNotificatiesGewenstDoorGebruiker = Preferences.Get("MnsNotificatiesGewenstDoorGebruiker", false);
            bool mnsNotificatiesToegestaan = false;

            if (BraroNix.Notification.Notification.IsInitialized)
            {
                mnsNotificatiesToegestaan = mnsNotificatiesGewenstDoorGebruiker && BraroNix.Notification.Notification.IsRegistered;
            }

            Analytics.TrackEvent("Diversen", "Meldingen", mnsNotificatiesGewenstDoorGebruiker.ConvertToJaNee());
            Analytics.TrackEvent("Diversen", "MeldingenToeslagen", mnsNotificatiesToegestaan.ConvertToJaNee());
            Analytics.TrackEvent("Diversen", "GebruikVoiceOver", _a11yService.IsInVoiceOverMode().ConvertToJaNee());
            Analytics.TrackEvent("Diversen", "VerzamelenStatistieken", Preferences.Get("TrackingToegestaan", false).ConvertToJaNee());
        }
    }
}
