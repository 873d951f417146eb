/*
 * Drives the PIN entry screen used to log in. Keys fill a five-slot buffer through KeyDownAsync,
 * and the fifth key triggers AanmeldenMetOpgegevenPincode, which calls the authenticator and
 * either invokes the callback or moves to an error state and clears the input. The State and
 * EnteredDigits setters both notify the five indicator properties, which GetStateByIndex computes
 * from the counter and the state. A stored count of invalid attempts decides at construction
 * whether the last-attempt warning is shown, and a TooManyInvalidPinAttemptsException replaces the
 * main page with a reset message.
 */
namespace SELRANEX.Net.View.ViewModels.Pincode {
    using BraroNix.Analytics;
    using BraroNix.SystemInfo;
    using BraroNix.Security;
    using SELRANEX.Net.Configuration;
    using SELRANEX.Net.Data.Enums;
    using SELRANEX.Net.Helpers;
    using SELRANEX.Net.Resources;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using SELRANEX.Net.Services.Security;
    using SELRANEX.Net.View.Pages.Framework;
    using SELRANEX.Net.View.ViewModels.Framework;

    public class PincodeViewModel : AbstractViewModel {
        /// <summary>
        /// Storage key of the invalid-attempt count read in the constructor.
        /// </summary>
        private const string KeyInvalidPinAttemptsCounter = "InvalidPinAttemptsCounter";

        private readonly byte[] _digits;
        private readonly IAuthenticator _authenticator;
        private readonly System.Action _authenticatedCallback;

        private readonly Color _backgroundColorDefault = Color.Transparent;
        private readonly Color _backgroundColorError = Color.FromHex("#D32C26");

        private PincodeState _state;
        private Color _backgroundColor;

        // ReSharper disable once InconsistentNaming
        private int enteredDigits;
        private ICommand keyDownCommand;
        private ICommand backspaceCommand;
        public PincodeViewModel(IAuthenticator authenticator, System.Action authenticatedCallback) : base(null) {
            _authenticator = authenticator;
            _authenticatedCallback = authenticatedCallback;

            _digits = new byte[this.PincodeLength];

            this.KeyDownCommand = new Command(async param => await KeyDownAsync(param));
            this.BackspaceCommand = new Command(Backspace);

            this.State = PincodeState.PincodeOpgeven;

            // Show warning when only one attempt is left
            var counter = 0;

            // With a wipe limit of 5, a stored count of 4 shows the last-attempt warning before
            // any key is typed.
            HardwareValueStorage.TryGetValue<int>(KeyInvalidPinAttemptsCounter, AppSettings.KeyChainPassword, out counter, SecurityAccessType.DisableUserAuthentication);

            if (counter == AppSettings.WipeDataAfterInvalidPinAttempts - 1) {
                this.State = PincodeState.LaatstePoging;
            }
        }

        public byte[] Digits => this._digits;

        public int PincodeLength => 5;

        /// <summary>
        /// A single pass, so the buffer is full after PincodeLength keys.
        /// </summary>
        public int MaxEnteredDigits => this.PincodeLength;

        /// <summary>
        /// Every change also notifies A11YInput and all five indicators, so resetting to 0 after a
        /// failed login redraws them.
        /// </summary>
        public int EnteredDigits {
            get => enteredDigits;
            set {
                if (enteredDigits != value) {
                    enteredDigits = value;

                    OnPropertyChanged(nameof(A11YInput));
                    OnPropertyChanged(nameof(DisplayItem0State));
                    OnPropertyChanged(nameof(DisplayItem1State));
                    OnPropertyChanged(nameof(DisplayItem2State));
                    OnPropertyChanged(nameof(DisplayItem3State));
                    OnPropertyChanged(nameof(DisplayItem4State));
                    OnPropertyChanged(nameof(EnteredDigits));
                }
            }
        }
        
        public string AppVersion => AppInfo.Name + " " + Resources.LA012 + " " + AppInfo.VersionString + " (" + AppInfo.BuildString + ")";

        /// <summary>
        /// Device model, platform and OS version after a resource label.
        /// </summary>
        public string ToestelInfo => $"{Resources.IN031} {SystemInfo.Model}, {SystemInfo.Platform} {SystemInfo.OsVersionString}";

        public string A11YInput => string.Format(Resources.AC007, EnteredDigits, this.PincodeLength);

        /// <summary>
        /// On a change, notifies the indicators, picks the default background for PincodeOpgeven or
        /// the enum default and the error color for any other state, then notifies title and help
        /// text.
        /// </summary>
        public PincodeState State {
            get => _state;
            set {
                if (_state != value) {

                    var oldState = _state;
                    _state = value;

                    OnPropertyChanged(nameof(DisplayItem0State));
                    OnPropertyChanged(nameof(DisplayItem1State));
                    OnPropertyChanged(nameof(DisplayItem2State));
                    OnPropertyChanged(nameof(DisplayItem3State));
                    OnPropertyChanged(nameof(DisplayItem4State));
                    OnPropertyChanged("State");

                    if (oldState != _state) {

                        // Achtergrondkleur
                        if (this.State == PincodeState.PincodeOpgeven ||
                            this.State == default(PincodeState)) {

                            this.BackgroundColor = _backgroundColorDefault;
                        }
                        else {
                            this.BackgroundColor = _backgroundColorError;
                        }

                        // Titel & steuntekst
                        OnPropertyChanged("Titel");
                        OnPropertyChanged("Steuntekst");
                    }
                }
            }
        }

        // Titel & steuntekst voor verschillende state
        public string Titel {
            get {
                return this.State switch
                {
                    PincodeState.PincodeOnjuist => Resources.PI012, // Pincode onjuist
                    PincodeState.OnbekendeFout => Resources.PI017, // Er is iets misgegaan
                    PincodeState.LaatstePoging => Resources.PI012, // Jouw pincode is onjuist
                    _ => Resources.PI010,
                };
            }
        }
        public string Steuntekst {
            get {
                return this.State switch
                {
                    PincodeState.PincodeOnjuist => Resources.PI013, // Vul je huidige pincode in om opnieuw te proberen
                    PincodeState.OnbekendeFout => Resources.PI018, // Probeer het opnieuw
                    PincodeState.LaatstePoging => Resources.PI014, // Let op: na deze inlogpoging wordt de app automatisch gereset
                    _ => Resources.PI011, // Vul je pincode in om de app te beveiligen
                };
            }
        }

        public Color BackgroundColor {
            get => _backgroundColor;
            set {
                if (_backgroundColor != value) {
                    _backgroundColor = value;
                    OnPropertyChanged(nameof(BackgroundColor));
                }
            }
        }

        public ICommand KeyDownCommand {
            get => keyDownCommand;
            private set {
                if (Equals(keyDownCommand, value)) {
                    return;
                }

                keyDownCommand = value;

                this.OnPropertyChanged(nameof(KeyDownCommand));
            }
        }

        public ICommand BackspaceCommand {
            get => backspaceCommand;
            private set {
                if (Equals(backspaceCommand, value)) {
                    return;
                }

                backspaceCommand = value;

                this.OnPropertyChanged(nameof(BackspaceCommand));
            }
        }

        public ICommand RightButtonClickedCommand => new Command(() => {
        });

        public ICommand LeftButtonClickedCommand => new Command(() => {
        });

        /// <summary>
        /// Builds a new command on every read; it logs the help event and pushes the help page
        /// modally without awaiting.
        /// </summary>
        public ICommand HelpCommand => new Command(() => {
            Analytics.TrackEvent("HelpInfo", "PincodeInvullen");
            Navigation.PushModalAsync(new NavigationPage(new Pages.Pincode.PincodeHelpPage(){ BindingContext = new HelpViewModel("Pincode invullen")}));
        });

        // DisplayItem
        public DisplayItemState DisplayItem0State => this.GetStateByIndex(0);

        public DisplayItemState DisplayItem1State => this.GetStateByIndex(1);

        public DisplayItemState DisplayItem2State => this.GetStateByIndex(2);

        public DisplayItemState DisplayItem3State => this.GetStateByIndex(3);

        public DisplayItemState DisplayItem4State => this.GetStateByIndex(4);

        public void OnAuthenticationSucceeded() {
            this._authenticatedCallback?.Invoke();
        }

        /// <summary>
        /// While offline the fifth key is dropped before the counter moves, so no login starts; a
        /// parameter that does not parse as a byte throws.
        /// </summary>
        private async Task KeyDownAsync(object param) {
            if (EnteredDigits == MaxEnteredDigits - 1 && !ConnectivityHelper.IsConnectedToInternet()) {
                return;
            }

            if (EnteredDigits < MaxEnteredDigits) {
                if (!byte.TryParse(param?.ToString(), out byte key)) {
                    throw new Exception("Kan de waarde " + param?.ToString() + " niet converteren naar een byte waarde");
                }

                this.EnteredDigits++;

                // Als het eerste cijfer wordt ingevuld, maar er eerder sprake was van fouten
                if (EnteredDigits == 1 &&  State != PincodeState.PincodeOpgeven) {
                    // The first new key after an error restores the default title, help text and
                    // background, which also hides the last-attempt warning.
                    State = PincodeState.PincodeOpgeven;
                }

                // Stored at the counter minus one, so the third key lands in index 2.
                _digits[this.EnteredDigits - 1] = key;

                if (this.EnteredDigits == this.MaxEnteredDigits) {
                    // Awaited before UpdateDisplayItems, so the indicators are refreshed after the
                    // login attempt has changed or cleared the counter.
                    await AanmeldenMetOpgegevenPincode();
                }

                this.UpdateDisplayItems();
            }
        }

        /// <summary>
        /// Works only between 1 and 4 digits; at 5 the login has already run.
        /// </summary>
        private void Backspace() {
            if (this.EnteredDigits > 0 && this.EnteredDigits < this.MaxEnteredDigits) {
                this.EnteredDigits--;
                this.UpdateDisplayItems();
            }
        }

        /// <summary>
        /// Waits 100 ms after notifying the last indicator, then runs the login under
        /// LongRunningOperation. Success invokes the callback and keeps the digits; a refusal whose
        /// message equals the PI014 text selects LaatstePoging, any other refusal PincodeOnjuist,
        /// and both clear the counter.
        /// </summary>
        private async Task AanmeldenMetOpgegevenPincode() {
            this.OnPropertyChanged(nameof(DisplayItem4State));

            await Task.Delay(100);

            // Captured so the generic handler can put this page back as MainPage.
            var pincodePage = Application.Current.MainPage;

            using (await LongRunningOperation.Start()) {
                try {
                    var result = await _authenticator.LoginWithPincode(this.Digits);

                    if (result.Item1) {
                        this.OnAuthenticationSucceeded();
                        return;
                    }

                    // Compares the returned message with the PI014 resource text by value to tell
                    // the last-attempt case apart.
                    if (result.Item2.Equals(Resources.PI014)) {
                        this.State = PincodeState.LaatstePoging;
                        this.EnteredDigits = 0;
                    }
                    else {
                        this.State = PincodeState.PincodeOnjuist;
                        this.EnteredDigits = 0;
                    }
                }

                // Disable device na N fouten
                catch (TooManyInvalidPinAttemptsException) {
                    // Clears the app's Xamarin.Essentials preferences before showing a message
                    // whose button resets and restarts the app.
                    Xamarin.Essentials.Preferences.Clear();

                    var vm = new GenericMessageViewModel {
                        Title = Resources.PI012,
                        Image = "onboarding_fail.png",
                        Text = Resources.PI016,
                        Button2Text = Resources.KN017,
                        Button2Action = new Action(async () => {
                            await ((App)App.Current).ResetAndRestartAppAsync();
                        }),
                    };

                    Analytics.TrackPage("AppGereset");

                    var messagePage = new GenericMessagePage(vm);

                    // MainPage is replaced on the main thread; the counter is not reset on this
                    // path.
                    Device.BeginInvokeOnMainThread(() => {
                        Application.Current.MainPage = messagePage;
                    });
                }

                // Catch exceptions als appstatus terugkomt uit authenticate scherm maar niet op voorgrond is.
                catch (Exception) {
                    // Clears the input, restores the captured page on the main thread and shows an
                    // alert whose task is not awaited.
                    EnteredDigits = 0;

                    // Wacht evt tot popup gesloten is, en ga dan terug naar pincode pagina
                    Device.BeginInvokeOnMainThread(() => {
                        Application.Current.MainPage = pincodePage;
                    });

                    Dialogs.AlertAsync(Resources.FO021, Resources.FO020, Resources.KN010).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Everything is filled when a full code is shown in PincodeOpgeven. Otherwise the
        /// indicator at the counter is current, lower ones are filled and higher ones empty:
        /// counter 2 gives 0 and 1 filled, 2 current, 3 and 4 empty. With 5 entered in another
        /// state no index equals 5, so all five are filled.
        /// </summary>
        private DisplayItemState GetStateByIndex(int itemIndex) {
            //PincodeOpgeven
            if (State == PincodeState.PincodeOpgeven && EnteredDigits == this.PincodeLength) {
                return DisplayItemState.Filled;
            }

            if (itemIndex == EnteredDigits) {
                return DisplayItemState.Current;
            }

            // Filled
            if (itemIndex < EnteredDigits) {
                return DisplayItemState.Filled;
            }

            // Empty
            return DisplayItemState.Empty;
        }

        private void UpdateDisplayItems() {
            OnPropertyChanged(nameof(DisplayItem0State));
            OnPropertyChanged(nameof(DisplayItem1State));
            OnPropertyChanged(nameof(DisplayItem2State));
            OnPropertyChanged(nameof(DisplayItem3State));
            OnPropertyChanged(nameof(DisplayItem4State));
        }
    }
}
