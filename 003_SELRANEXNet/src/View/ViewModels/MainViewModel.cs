/*
 * Holds three small view models: MainViewModel, which loads personal messages at most once; a
 * popup model carrying a list of DeeljaarDetailViewModel items and an icon flag; and the detail
 * item itself. Setters return early when the value is unchanged, and derived values such as
 * TextVisible are announced together with the value they depend on.
 */
using System;
using System.Threading.Tasks;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels
{
    public class MainViewModel : AbstractViewModel
    {
        public MainViewModel() : base(null)
        {
            // InitMessages is started without awaiting it, so the constructor returns before any
            // messages arrive.
            InitMessages();
        }

        private async Task InitMessages()
        {
            // Fetches only when BerichtenService has no personal messages yet, so later instances
            // reuse what is already loaded.
            if (BerichtenService.Instance.PersonalMessages == null)
            {
                await BerichtenService.Instance.GetOrRefreshMessages();
            }
        }
    }

    public class MultiDetailPopupViewModel : GenericPopupViewModel
    {
        private System.Collections.Generic.List<DeeljaarDetailViewModel> _deeljarenDetails;
        /// <summary>
        /// Defaults to true, so the icon shows unless a caller turns it off.
        /// </summary>
        private bool _isIconVisible = true;

        public System.Collections.Generic.List<DeeljaarDetailViewModel> DeeljarenDetails
        {
            get { return _deeljarenDetails; }
            set
            {
                // Equals compares references here, so assigning the same list instance raises
                // nothing, even if its contents changed.
                if (Equals(_deeljarenDetails, value)) return;

                _deeljarenDetails = value;
                OnPropertyChanged(nameof(DeeljarenDetails));
            }
        }

        public bool IsIconVisible
        {
            get { return _isIconVisible; }
            set
            {
                if (_isIconVisible == value) return;

                _isIconVisible = value;
                OnPropertyChanged(nameof(IsIconVisible));
            }
        }
    }

    public class DeeljaarDetailViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string _title;
        private string _subtitel;
        private string _text;
        private string _a11y;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value)) return;

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string SubTitel
        {
            get { return _subtitel; }
            set
            {
                if (string.Equals(_subtitel, value)) return;

                _subtitel = value;
                OnPropertyChanged(nameof(SubTitel));
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (string.Equals(_text, value)) return;

                _text = value;
                // TextVisible is derived from Text, so its change is raised together with Text's
                // own.
                OnPropertyChanged(nameof(TextVisible));
                OnPropertyChanged(nameof(Text));
            }
        }

        public string A11y
        {
            get { return _a11y; }
            set
            {
                if (string.Equals(_a11y, value)) return;

                _a11y = value;
                OnPropertyChanged(nameof(A11y));
            }
        }

        public bool TextVisible
        {
            // False for null or empty text, so a bound view can hide the text element.
            get { return !string.IsNullOrEmpty(Text); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
