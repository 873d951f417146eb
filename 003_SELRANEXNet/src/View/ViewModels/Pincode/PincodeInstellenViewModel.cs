/*
 * Concrete five-digit PIN setup. It exposes one indicator property per position and notifies them
 * all in UpdateDisplayItems. It rejects first-pass codes whose digits are all equal or that follow
 * the ten-entry keys table forwards or backwards with wrap-around, storing the matching help text
 * before the base class switches state.
 */
namespace SELRANEX.Net.View.ViewModels.Pincode {
    using SELRANEX.Net.Configuration;
    using SELRANEX.Net.Data.Enums;
    using SELRANEX.Net.Resources;
    using SELRANEX.Net.Services.Security;
    using System;
    using Xamarin.Essentials;

    public sealed class PincodeInstellenViewModel : PincodeInstellenBaseViewModel {
        /// <summary>
        /// Ten-entry lookup table whose order defines a run; CodeMoeilijkGenoeg finds the first
        /// digit in it and walks the indices from there.
        /// </summary>
        private readonly byte[] keys = new byte[] { 89, 103, 125, 51, 134, 79, 241, 117, 223, 199 };
        private string steuntekstCodeVoldoetNiet;

        public PincodeInstellenViewModel(IAuthenticator authenticator, System.Action authenticatedCallback) : base(authenticator, authenticatedCallback) {
            _digits = new byte[this.PincodeLength];
        }

        /// <summary>
        /// Joins app name, a resource label, version and build as "name label version (build)".
        /// </summary>
        public string AppVersion => AppInfo.Name + " " + Resources.LA012 + " " + AppInfo.VersionString + " (" + AppInfo.BuildString + ")";

        public DisplayItemState DisplayItem0State => this.GetDisplayItemState(0);

        public DisplayItemState DisplayItem1State => this.GetDisplayItemState(1);

        public DisplayItemState DisplayItem2State => this.GetDisplayItemState(2);

        public DisplayItemState DisplayItem3State => this.GetDisplayItemState(3);

        public DisplayItemState DisplayItem4State => this.GetDisplayItemState(4);

        public bool IsFingerprintAvailable => false;

        public bool IsFaceIDAvailable => false;

        /// <summary>
        /// Set only by CodeMoeilijkGenoeg and read by the base Steuntekst in CodeVoldoetNiet; a
        /// passing code leaves the previous text in place.
        /// </summary>
        protected override string SteuntekstCodeVoldoetNiet {
            get => this.steuntekstCodeVoldoetNiet;
            set {
                if (string.Equals(this.steuntekstCodeVoldoetNiet, value, StringComparison.Ordinal)) {
                    return;
                }

                this.steuntekstCodeVoldoetNiet = value;
                this.OnPropertyChanged(nameof(SteuntekstCodeVoldoetNiet));
            }
        }

        protected override int PincodeLength => 5;

        protected override void UpdateDisplayItems() {
            this.OnPropertyChanged(nameof(DisplayItem0State));
            this.OnPropertyChanged(nameof(DisplayItem1State));
            this.OnPropertyChanged(nameof(DisplayItem2State));
            this.OnPropertyChanged(nameof(DisplayItem3State));
            this.OnPropertyChanged(nameof(DisplayItem4State));
        }

        /// <summary>
        /// Returns true only if none of the three patterns match, and the base class feeds this
        /// into UpdateState as noProblems. Equal digits take the PI006 text and either run the
        /// PI007 text.
        /// </summary>
        protected override bool CodeMoeilijkGenoeg() {
            // Gelijke cijfers
            bool? isSequential = true;

            for (int i = 1; i < this.PincodeLength; i++) {
                if (this.Digits[0] != this.Digits[i]) {
                    isSequential = false;

                    break;
                }
            }

            // Reeks in toetsvolgorde
            bool? isEvenReeks = true;

            // When the first digit is not in the table, IndexOf gives -1, so the forward walk
            // starts at index 0 and the backward walk at index 8.
            int digitIndex = Array.IndexOf(this.keys, this.Digits[0]);

            for (int i = 1; i < this.PincodeLength; i++) {
                // Wraps past the end: if the first digit sits at index 8, the next digits must
                // match indices 9, 0, 1 and 2.
                int keyIndex = (digitIndex + i) % 10;

                if (this.Digits[i] != this.keys[keyIndex]) {
                    isEvenReeks = false;

                    break;
                }
            }

            // Reeks in omgekeerde toetsvolgorde
            bool? isOplopend = true;

            for (int i = 1; i < this.PincodeLength; i++) {
                // Adding 10 keeps the index non-negative: from index 1 the expected indices are 0,
                // 9, 8 and 7.
                int keyIndex = (10 + digitIndex - i) % 10;

                if (this.Digits[i] != this.keys[keyIndex]) {
                    isOplopend = false;

                    break;
                }
            }

            // Toewijzen - PincodeOpgeven: Gelijke cijfers
            if (isSequential!.Value) {
                this.SteuntekstCodeVoldoetNiet = Resources.PI006;
            }

            // Toewijzen - PincodeOpgeven: Sequentieel
            else if (isEvenReeks!.Value || isOplopend!.Value) {
                this.SteuntekstCodeVoldoetNiet = Resources.PI007;
            }

            // Pincode is moeilijk genoeg als geen van de patronen voorkomt
            return !isSequential!.Value && !isEvenReeks!.Value && !isOplopend!.Value;
        }
    }
}
