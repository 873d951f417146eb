/*
 * Drives a two-pass PIN setup screen: the user types a code of PincodeLength digits, then types it
 * again. A single EnteredDigits counter runs from 0 to twice that length and tells which pass each
 * key belongs to. KeyDownAsync routes each key to HandleInitialPincodeKey or
 * HandleRepeatPincodeKey, and UpdateState maps the counter and the mismatch marker FirstWrongDigit
 * to a PincodeInstellenState. The State setter calls OnStateChange, which resets input, sets the
 * background, speaks the help text and refreshes the indicators. Subclasses supply the length, the
 * strength check and the indicator notifications, and a matching repeat registers the code through
 * the authenticator before invoking the callback.
 */
namespace SELRANEX.Net.View.ViewModels.Pincode {
    using BraroNix.Analytics;
    using SELRANEX.Net.Configuration;
    using SELRANEX.Net.Data.Enums;
    using SELRANEX.Net.DependencyServices;
    using SELRANEX.Net.Helpers;
    using SELRANEX.Net.Resources;
    using SELRANEX.Net.Services.Security;
    using SELRANEX.Net.View.Pages;
    using SELRANEX.Net.View.Pages.Framework;
    using SELRANEX.Net.View.Pages.HelpPages;
    using SELRANEX.Net.View.ViewModels.Framework;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public abstract class PincodeInstellenBaseViewModel : AbstractViewModel {

        // - VelIn parameters
        private readonly IAuthenticator _authenticator;
        /// <summary>
        /// Invoked by OnAuthenticationSucceeded once RegisterPin reports success; the
        /// null-conditional call lets it be null.
        /// </summary>
        private readonly System.Action _authenticatedCallback;

        // - Services
        private readonly IA11yService _a11yService;

        /// <summary>
        /// Holds the first-pass digits in entry order; the repeat pass only compares against it and
        /// never writes it, and the whole array is passed to RegisterPin.
        /// </summary>
        protected byte[] _digits;

        private readonly Color _backgroundColorDefault = Color.Transparent;
        private readonly Color _backgroundColorError = Color.FromHex("#D32C26");

        private Color _backgroundColor;
        /// <summary>
        /// Cleared by HandleInitialPincodeKey during its pause and by OnStateChange during the
        /// mismatch countdown; only KeyDownAsync checks it, so Backspace still runs meanwhile.
        /// </summary>
        private bool _allowTouches = true;

        protected abstract int PincodeLength { get; }

        private PincodeInstellenState _state;
        /// <summary>
        /// Holds the EnteredDigits value, counted over both passes, at which the repeat first
        /// differed: for a length of 5, a wrong second repeat digit stores 7.
        /// </summary>
        private int firstWrongDigit = -1;

        // -1 if there are no wrong digits
        protected int FirstWrongDigit {
            get { return firstWrongDigit; }
            set {
                if (firstWrongDigit != value) {
                    firstWrongDigit = value;
                    OnPropertyChanged(nameof(FirstWrongDigit));
                }

            }
        }

        /// <summary>
        /// Null means not asked yet; the constructor sets false when the authenticator lacks
        /// biometrics, so the prompt in HandleRepeatPincodeKey appears only when biometrics are
        /// supported and only once per instance.
        /// </summary>
        private bool? _isAuthenticationWithBiometrics;
        private ICommand keyDownCommand;
        private ICommand backspaceCommand;

        // ReSharper disable once InconsistentNaming
        private int enteredDigits;

        protected PincodeInstellenBaseViewModel(IAuthenticator authenticator, System.Action authenticatedCallback) : base(null) {
            _authenticator = authenticator;
            _authenticatedCallback = authenticatedCallback;

            // PincodeLength is abstract, so this reads the subclass override before the subclass
            // constructor body has run; a constant override returns its value here.
            _digits = new byte[this.PincodeLength];

            // Resolved before State is set below, because a changed State reaches OnStateChange,
            // which speaks through this service.
            _a11yService = ServiceContainer.Resolve<IA11yService>();

            KeyDownCommand = new Command(async param => await KeyDownAsync(param));
            BackspaceCommand = new Command(Backspace);

            this.State = PincodeInstellenState.KiesPincode;

            // The field is still null at this point, so the result is null (ask later) when
            // biometrics are supported and false otherwise.
            _isAuthenticationWithBiometrics = this._authenticator.IsBiometricsSupported ? this._isAuthenticationWithBiometrics : false;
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

        /// <summary>
        /// Maps the state to a resource title; CodeVoldoetNiet and KomtNietOvereen share one title,
        /// and KiesPincode falls to the default.
        /// </summary>
        public string Titel {
            get {
                return this.State switch
                {
                    PincodeInstellenState.CodeVoldoetNiet => Resources.PI005,
                    PincodeInstellenState.HerhaalPincode => Resources.PI003,
                    PincodeInstellenState.KomtNietOvereen => Resources.PI005,
                    PincodeInstellenState.ErIsIetsMisGegaan => Resources.PI017,
                    _ => Resources.PI001,
                };
            }
        }

        /// <summary>
        /// CodeVoldoetNiet reads the subclass text, which CodeMoeilijkGenoeg fills before
        /// UpdateState switches to that state, so the text spoken in OnStateChange is already
        /// current.
        /// </summary>
        public string Steuntekst {
            get {
                return this.State switch
                {
                    PincodeInstellenState.CodeVoldoetNiet => this.SteuntekstCodeVoldoetNiet,
                    PincodeInstellenState.HerhaalPincode => Resources.PI004,
                    PincodeInstellenState.KomtNietOvereen => Resources.PI008,
                    PincodeInstellenState.ErIsIetsMisGegaan => Resources.PI018,
                    _ => Resources.PI002,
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

        /// <summary>
        /// Builds a new command on every read; it logs an analytics event and opens the help page
        /// modally without awaiting the navigation.
        /// </summary>
        public ICommand HelpCommand => new Command(() => {
            Analytics.TrackEvent("HelpInfo", "PincodeInstellen");
            Navigation.PushModalAsync(new NavigationPage(new PincodeInstellenHelpPage() { BindingContext = new HelpViewModel("Pincode instellen") }));
        });

        /// <summary>
        /// During the repeat pass the count exceeds the length, so the text reads for example "7
        /// van 5".
        /// </summary>
        public string A11YInput => $"{EnteredDigits} van {this.PincodeLength}";

        /// <summary>
        /// Only a real change raises notifications and calls OnStateChange; assigning the current
        /// value does nothing, which matters because UpdateState assigns on every key.
        /// </summary>
        protected PincodeInstellenState State {
            get => _state;

            set {
                if (_state != value) {
                    var oldState = _state;

                    _state = value;

                    OnPropertyChanged(nameof(Titel));
                    OnPropertyChanged(nameof(Steuntekst));
                    OnPropertyChanged("State");

                    OnStateChange(oldState, _state);
                }
            }
        }

        protected byte[] Digits => _digits;

        /// <summary>
        /// Both passes together, e.g. 10 for a length of 5: positions 1 to 5 belong to the first
        /// pass and 6 to 10 to the repeat.
        /// </summary>
        protected int MaxEnteredDigits => PincodeLength * 2;

        // ReSharper disable once InconsistentNaming
        protected int EnteredDigits {
            get => enteredDigits;
            // A change also notifies A11YInput, which is built from this value; the indicators are
            // refreshed separately through UpdateDisplayItems.
            set {
                if (enteredDigits != value) {
                    enteredDigits = value;
                    OnPropertyChanged(nameof(A11YInput));
                    OnPropertyChanged(nameof(EnteredDigits));
                }
            }
        }

        public void OnAuthenticationSucceeded() {
            this._authenticatedCallback?.Invoke();
        }

        /// <summary>
        /// Ignores keys while touches are blocked or once the counter is full; a parameter that
        /// does not parse as a byte throws instead of being skipped.
        /// </summary>
        protected async Task KeyDownAsync(object param) {
            if (!_allowTouches) {
                return;
            }

            // While offline the last repeat key is dropped before the counter moves, so
            // registration only starts with a connection and the user can press it again.
            if (this.EnteredDigits == this.MaxEnteredDigits - 1 && !ConnectivityHelper.IsConnectedToInternet()) {
                return;
            }

            if (this.EnteredDigits < this.MaxEnteredDigits) {
                if (!byte.TryParse(param?.ToString(), out byte key)) {
                    throw new Exception("Kan de waarde " + param?.ToString() + " niet converteren naar een byte waarde");
                }

                // Incremented before routing, so the handlers see the 1-based position of the key
                // just typed.
                this.EnteredDigits++;

                // Input van de initiële pincode invoer
                if (this.EnteredDigits <= this.PincodeLength) {
                    await HandleInitialPincodeKey(key);
                }

                // Input van de herhaal pincode invoer
                else {
                    await this.HandleRepeatPincodeKey(key);
                }

                this.UpdateDisplayItems();
            }
        }

        /// <summary>
        /// Blocked at zero and, outside KomtNietOvereen, at a full counter, where registration has
        /// already run.
        /// </summary>
        protected void Backspace() {
            if ((this.EnteredDigits > 0 && this.EnteredDigits < this.MaxEnteredDigits) ||
                this.EnteredDigits == this.MaxEnteredDigits && State == PincodeInstellenState.KomtNietOvereen) { // Wanneer invoerveld vol en code komt niet overeen dan is één backspace genoeg om state te reseten

                this.EnteredDigits--;

                // Backspace after wrong code
                if (this.FirstWrongDigit == this.EnteredDigits + 1) {
                    this.FirstWrongDigit = -1;
                }

                // The marker is cleared only when the removed key was the wrong one: with a
                // mismatch at 7, going from 10 to 9 keeps it and UpdateState lands on
                // KomtNietOvereen, while going from 7 to 6 clears it and returns to
                // HerhaalPincode.
                this.UpdateState(this.FirstWrongDigit == -1);
                this.UpdateDisplayItems();
            }
        }

        /// <summary>
        /// Chooses the state from the counter first, then from noProblems; callers pass the
        /// strength result at the end of the first pass and the match result at the end of the
        /// repeat, while keys in between use the default true, so a mismatch stays hidden until the
        /// repeat is complete.
        /// </summary>
        protected void UpdateState(bool noProblems = true) {
            // Eerste invoer: kies pincode
            if (this.EnteredDigits < this.PincodeLength) {
                this.State = PincodeInstellenState.KiesPincode;
            }

            // Tweede invoer: herhaal pincode
            else if (noProblems) {
                this.State = PincodeInstellenState.HerhaalPincode;
            }

            // Hier is er sprake van een probleem, nog wel een probleem te herstellen: wanneer er een probleem is met de eerste invoer
            else if (this.EnteredDigits == this.PincodeLength) {
                this.State = PincodeInstellenState.CodeVoldoetNiet;
            }

            // Wanneer er aan het einde van de tweede invoer een probleem is en dit niet te herstellen is
            else if (this.EnteredDigits == this.MaxEnteredDigits && this.FirstWrongDigit == -1) {
                // A refused registration ends up here: the counter is full but no digit differed.
                this.State = PincodeInstellenState.ErIsIetsMisGegaan;
            }

            // Hier is er ook sprake van een probleem, nog wel een probleem te herstellen: wanneer de pincodes niet overeenkomen
            else {
                this.State = PincodeInstellenState.KomtNietOvereen;
            }
        }

        protected abstract void UpdateDisplayItems();
        protected abstract string SteuntekstCodeVoldoetNiet { get; set; }
        protected abstract bool CodeMoeilijkGenoeg();

        /// <summary>
        /// The slot is the counter minus one, so the first key lands in index 0.
        /// </summary>
        protected async Task HandleInitialPincodeKey(byte key) {
            Digits[EnteredDigits - 1] = key;

            // Pincode is nog niet compleet
            if (this.EnteredDigits < this.PincodeLength) {
                this.UpdateState();
            }

            // Pincode compleet
            else {
                this.UpdateDisplayItems();

                // Disallow Touch until processing is done
                _allowTouches = false;
                // Keeps all indicators filled for half a second before the strength check can
                // reset the input; keys arriving meanwhile are dropped by KeyDownAsync.
                await Task.Delay(500);
                _allowTouches = true;

                this.UpdateState(this.CodeMoeilijkGenoeg());
            }
        }

        protected async Task HandleRepeatPincodeKey(byte key) {
            // Minus het aantal gekozen cijfers (5) en minus de index (1)
            var index = this.EnteredDigits - this.PincodeLength - 1;

            // Gebruikersinput <> eerder ingegeven value
            if (Digits[index] != key && FirstWrongDigit == -1) {
                // The index is counter minus length minus one, so at counter 7 the key is compared
                // with the second chosen digit; only the first mismatch is recorded, later ones
                // leave the stored position in place.
                FirstWrongDigit = EnteredDigits;
            }

            // Pincode invoer nog niet compleet
            if (EnteredDigits < MaxEnteredDigits) {
                UpdateState();
                return;
            }

            // Scenario: Eerder ingegeven value <> Nieuw ingegeven value
            var noProblems = FirstWrongDigit == -1;
            this.UpdateState(noProblems);

            if (!noProblems) {
                return;
            }

            // Scenario: Eerder ingegeven value == Nieuw ingegeven value
            UpdateDisplayItems();

            await Task.Delay(100);

            // Ask user if he want to enable Biometrics
            if (this._isAuthenticationWithBiometrics == null) {
                // The title falls back to an empty string when the authenticator gives no
                // biometrics name; the answer is stored, so later repeats in this instance skip
                // the prompt.
                bool yesOrNo = await Application.Current.MainPage.DisplayAlert(

                        // Values
                        title: this._authenticator.BiometricsTypeAsString ?? "",
                        message: string.Format(Resources.PI009, this._authenticator.BiometricsTypeAsString),
                        accept: Resources.KN001,
                        cancel: Resources.KN002
                    );

                this._isAuthenticationWithBiometrics = yesOrNo;
            }

            // Captured before registration so the exception handler can put this page back as
            // MainPage.
            var pincodeInstellenPage = Application.Current.MainPage;

            using (await LongRunningOperation.Start()) {
                try {
                    // Scenario: User heeft code opnieuw maar goed ingevuld = OK
                    if (await this._authenticator.RegisterPin(Digits, this._isAuthenticationWithBiometrics.Value)) {
                        OnAuthenticationSucceeded();

                        // With a full counter and no mismatch this resolves to HerhaalPincode,
                        // which the state already is, so no reset follows.
                        this.UpdateState();
                        return;
                    }

                    // A refused registration becomes ErIsIetsMisGegaan, whose state change clears
                    // the counter and marker at once.
                    this.UpdateState(false);
                }

                // Catch exceptions indien app op achtergrond staat op moment van komen terug uit authenticatie scherm.
                catch (Exception e) {
                    // Set directly rather than through UpdateState; OnStateChange then clears the
                    // counter and marker.
                    this.State = PincodeInstellenState.ErIsIetsMisGegaan;

                    // Tracking
                    Analytics.TrackHandledException(e);

                    // Wacht evt tot popup gesloten is, en ga dan terug naar pincode pagina
                    Device.BeginInvokeOnMainThread(() => {
                        // Dit heeft naast het basis scenario ook tot gevolg dat HandleRepeatPincodeKey() eerder wordt aangeroepen. Dit is vervolgens van invloed op het resultaat van PincodeInstellenPage_Appearing()
                        Application.Current.MainPage = pincodeInstellenPage;
                    });

                    // The alert task is not awaited, so the method ends without waiting for the
                    // user to dismiss it.
                    Dialogs.AlertAsync(Resources.FO021, Resources.FO020, Resources.KN010).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Folds both passes onto PincodeLength indicators. Everything is filled at the end of the
        /// first pass while still in KiesPincode, during the 500 ms pause, and at a full, accepted
        /// repeat. Otherwise the position is the counter modulo the length: counter 7 gives 2, so
        /// indicators 0 and 1 are filled and 2 is current. At a full counter in another state it is
        /// half the counter, 5, so all are filled.
        /// </summary>
        protected DisplayItemState GetDisplayItemState(int index) {
            var laatsteStap = State == PincodeInstellenState.KiesPincode && EnteredDigits == PincodeLength;
            var herhaalOpnieuw = State == PincodeInstellenState.HerhaalPincode && EnteredDigits == MaxEnteredDigits;

            if (laatsteStap || herhaalOpnieuw) {
                return DisplayItemState.Filled;
            }

            var value = EnteredDigits < MaxEnteredDigits ? EnteredDigits % PincodeLength : EnteredDigits / 2;

            if (index < value) {
                return DisplayItemState.Filled;

            }

            if (index == value) {
                return DisplayItemState.Current;
            }

            return DisplayItemState.Empty;
        }

        /// <summary>
        /// Runs after State has changed. Entering CodeVoldoetNiet or ErIsIetsMisGegaan clears the
        /// counter and marker at once, while entering KomtNietOvereen with a full counter and a
        /// recorded mismatch starts a delayed reset instead. It then sets the background, notifies
        /// title and help text, speaks the help text and refreshes the indicators.
        /// </summary>
        protected void OnStateChange(PincodeInstellenState oldState, PincodeInstellenState newState) {
            if (newState == PincodeInstellenState.CodeVoldoetNiet ||
                (newState == PincodeInstellenState.KomtNietOvereen && MaxEnteredDigits == EnteredDigits && FirstWrongDigit > 0) ||
                 newState == PincodeInstellenState.ErIsIetsMisGegaan) {

                if (newState == PincodeInstellenState.KomtNietOvereen) {
                    // Wait one second, has to stay on screen for one more second after being spoken
                    _allowTouches = false;

                    // After one second it speaks the help text again, waits 2.1 seconds more, then
                    // on the main thread returns to KiesPincode, clears the input and allows
                    // touches; the task is not awaited, so key input stays blocked meanwhile.
                    Task.Run(async () => {
                        await Task.Delay(1000);

                        this._a11yService.Speak(Steuntekst);
                        await Task.Delay(2100);

                        Device.BeginInvokeOnMainThread(() => {
                            this.State = PincodeInstellenState.KiesPincode;

                            EnteredDigits = 0;
                            FirstWrongDigit = -1;

                            _allowTouches = true;
                            this.UpdateDisplayItems();
                        });
                    });
                }

                // All other scenarios: reset right away, incorrect screen is shown anyway
                else {
                    EnteredDigits = 0;
                    FirstWrongDigit = -1;
                }
            }

            // Default background only in the two input states; every other state gets the error
            // color.
            if (oldState != State) {
                // Achtergrondkleur
                if (State == PincodeInstellenState.KiesPincode ||
                    State == PincodeInstellenState.HerhaalPincode) {

                    BackgroundColor = _backgroundColorDefault;
                }
                else {
                    BackgroundColor = _backgroundColorError;
                }

                // Update Titel
                OnPropertyChanged("Titel");

                // Update Steuntekst
                OnPropertyChanged("Steuntekst");

                _a11yService.Speak(Steuntekst);

                // Update display items
                this.UpdateDisplayItems();
            }
        }
    }
}
