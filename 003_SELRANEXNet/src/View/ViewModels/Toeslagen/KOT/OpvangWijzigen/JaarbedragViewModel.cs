/*
 * Holds the yearly amount of one allowance for the confirmation page and notifies bindings of
 * every change. The old amount shows by default, and the new one stays hidden until
 * NieuwJaarbedragVisible is set. Each amount or label setter also raises a change for the matching
 * accessibility text, which joins that label and amount.
 */
using System.ComponentModel;
using SELRANEX.Net.Data.Enums;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen
{
    /// <summary>
    /// One allowance on the confirmation page: its yearly amount before the change and, once it
    /// differs, the new one. Amounts are formatted euro strings.
    /// </summary>
    public class JaarbedragViewModel : INotifyPropertyChanged
    {
        private string _oudJaarbedrag;
        private string _oudJaarbedragLabel;
        private bool _oudJaarbedragVisible = true;
        private string _nieuwJaarbedrag;
        /// <summary>
        /// The new amount starts with a fixed label; the old one has no label until it is set.
        /// </summary>
        private string _nieuwJaarbedragLabel = Resources.Resources.LA257;
        private bool _nieuwJaarbedragVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        public Toeslag Toeslag { get; set; }

        public string ToeslagString { get; set; }

        /// <summary>
        /// The image name is a fixed prefix followed by the lowercased Toeslag member name, turned
        /// into an ImageSource from the string.
        /// </summary>
        public ImageSource ToeslagIcon => "icon_jaarbedrag_" + Toeslag.ToString().ToLowerInvariant();

        public string OudJaarbedrag
        {
            get => _oudJaarbedrag;
            // Setters raise notifications even when the value is unchanged. They also raise one
            // for OudJaarbedragA11y, whose text is built from this value.
            set { _oudJaarbedrag = value; OnPropertyChanged(nameof(OudJaarbedrag)); OnPropertyChanged(nameof(OudJaarbedragA11y)); }
        }

        public string OudJaarbedragLabel
        {
            get => _oudJaarbedragLabel;
            set { _oudJaarbedragLabel = value; OnPropertyChanged(nameof(OudJaarbedragLabel)); OnPropertyChanged(nameof(OudJaarbedragA11y)); }
        }

        public bool OudJaarbedragVisible
        {
            get => _oudJaarbedragVisible;
            set { _oudJaarbedragVisible = value; OnPropertyChanged(nameof(OudJaarbedragVisible)); }
        }

        public string OudJaarbedragA11y => $"{OudJaarbedragLabel} {OudJaarbedrag}";

        public string NieuwJaarbedrag
        {
            get => _nieuwJaarbedrag;
            set { _nieuwJaarbedrag = value; OnPropertyChanged(nameof(NieuwJaarbedrag)); OnPropertyChanged(nameof(NieuwJaarbedragA11y)); }
        }

        public string NieuwJaarbedragLabel
        {
            get => _nieuwJaarbedragLabel;
            set { _nieuwJaarbedragLabel = value; OnPropertyChanged(nameof(NieuwJaarbedragLabel)); OnPropertyChanged(nameof(NieuwJaarbedragA11y)); }
        }

        public bool NieuwJaarbedragVisible
        {
            get => _nieuwJaarbedragVisible;
            set { _nieuwJaarbedragVisible = value; OnPropertyChanged(nameof(NieuwJaarbedragVisible)); }
        }

        public string NieuwJaarbedragA11y => $"{NieuwJaarbedragLabel} {NieuwJaarbedrag}";

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
