/*
 * Holds the contents of a full-screen message that the caller fills in by setting properties after
 * construction. Each setter skips a value equal to the current one and otherwise raises its own
 * change. The image setter also raises HasImage, because that flag is derived from the image. The
 * button commands call whatever action is assigned at the moment of the tap.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Framework
{
    /// <summary>
    /// A full-screen message with an image and up to two buttons. Button 1 is the secondary
    /// button, button 2 the primary one; a button shows only when it has a text.
    /// </summary>
    public class GenericMessageViewModel : AbstractViewModel
    {
        private string _title;
        private string _text;
        private ImageSource _image;
        private string _button1Text;
        private string _button2Text;

        /// <summary>
        /// A null kruimelpad means that appearing of the message page is not tracked.
        /// </summary>
        public GenericMessageViewModel() : base(null)
        {
        }

        public string Title
        {
            get => _title;
            set
            {
                // The comparison is ordinal, so null against null counts as equal and raises
                // nothing.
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
                // HasImage has no setter, so it is announced here whenever the image changes.
                OnPropertyChanged(nameof(HasImage));
            }
        }

        public bool HasImage => Image != null;

        public string Button1Text
        {
            get => _button1Text;
            set
            {
                if (string.Equals(_button1Text, value)) return;

                _button1Text = value;
                OnPropertyChanged(nameof(Button1Text));
            }
        }

        public string Button2Text
        {
            get => _button2Text;
            set
            {
                if (string.Equals(_button2Text, value)) return;

                _button2Text = value;
                OnPropertyChanged(nameof(Button2Text));
            }
        }

        /// <summary>
        /// The action may be assigned before or after the command is bound, because the command
        /// reads it only at the moment of the tap.
        /// </summary>
        public Action Button1Action { get; set; }

        public Action Button2Action { get; set; }

        /// <summary>
        /// With no action assigned, a tap does nothing.
        /// </summary>
        public ICommand Button1Command => new Command(() => Button1Action?.Invoke());

        public ICommand Button2Command => new Command(() => Button2Action?.Invoke());
    }
}
