/*
 * Holds the bindable contents of a popup. It implements INotifyPropertyChanged itself instead of
 * deriving from AbstractViewModel, so it has no Navigation or AppearingCommand. Each setter
 * ignores an unchanged value and announces its own change. The OK text and OK command also
 * announce HasOkButton and CloseButtonStyle, because both are derived from those two properties.
 * CloseButtonStyle and WidthRequest are looked up in the application resources on each read, so
 * those resources must exist when the popup binds.
 */
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Framework
{
    /// <summary>
    /// Contents of a popup: title, text, optional image, a close button and an optional OK
    /// button. The close button is the primary one unless an OK button is shown.
    /// </summary>
    public class GenericPopupViewModel : INotifyPropertyChanged
    {
        private string _title;
        private string _text;
        private ImageSource _image;
        private string _closeButtonText;
        /// <summary>
        /// The caller supplies the close behaviour. Nothing here assigns a default.
        /// </summary>
        private ICommand _closeCommand;
        private string _okButtonText;
        private ICommand _okCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value)) return;

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                if (string.Equals(_text, value)) return;

                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public ImageSource Image
        {
            get => _image;
            set
            {
                if (Equals(_image, value)) return;

                _image = value;
                OnPropertyChanged(nameof(Image));
                OnPropertyChanged(nameof(HasImage));
            }
        }

        public bool HasImage => Image != null;

        public string CloseButtonText
        {
            get => _closeButtonText;
            set
            {
                if (string.Equals(_closeButtonText, value)) return;

                _closeButtonText = value;
                OnPropertyChanged(nameof(CloseButtonText));
            }
        }

        public ICommand CloseCommand
        {
            get => _closeCommand;
            set
            {
                if (Equals(_closeCommand, value)) return;

                _closeCommand = value;
                OnPropertyChanged(nameof(CloseCommand));
            }
        }

        public string OkButtonText
        {
            get => _okButtonText;
            set
            {
                if (string.Equals(_okButtonText, value)) return;

                _okButtonText = value;
                OnPropertyChanged(nameof(OkButtonText));
                // HasOkButton and CloseButtonStyle depend on this text, so the view must re-read
                // them as well.
                OnPropertyChanged(nameof(HasOkButton));
                OnPropertyChanged(nameof(CloseButtonStyle));
            }
        }

        public ICommand OkCommand
        {
            get => _okCommand;
            set
            {
                if (Equals(_okCommand, value)) return;

                _okCommand = value;
                // The command is the other half of HasOkButton, so the same two derived properties
                // are announced again.
                OnPropertyChanged(nameof(OkCommand));
                OnPropertyChanged(nameof(HasOkButton));
                OnPropertyChanged(nameof(CloseButtonStyle));
            }
        }

        /// <summary>
        /// Both parts are needed. For example, with OkCommand set but OkButtonText empty, the
        /// result is false, the OK button is hidden and the close button keeps the PrimaryButton
        /// style.
        /// </summary>
        public bool HasOkButton => OkCommand != null && !string.IsNullOrEmpty(OkButtonText);

        /// <summary>
        /// Beside an OK button the close button is the secondary one.
        /// </summary>
        public Style CloseButtonStyle => (Style)Application.Current.Resources[HasOkButton ? "SecondaryButton" : "PrimaryButton"];

        /// <summary>
        /// On a tablet the popup is as wide as the tablet content column; elsewhere it fills the
        /// screen (-1 leaves the width to the layout).
        /// </summary>
        public double WidthRequest => Device.Idiom == TargetIdiom.Tablet && Application.Current.Resources.TryGetValue("TabletContentWidth", out var width) && width is GridLength gridLength && gridLength.IsAbsolute
            ? gridLength.Value
            : -1;

        /// <summary>
        /// There is no CallerMemberName here, so every setter passes its property name explicitly.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
