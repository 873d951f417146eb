/*
 * Extends the Xamarin.Forms Label with two plain CLR properties, a line spacing and a single-line
 * flag, that raise PropertyChanged only when their value actually changes.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Views
{
    public class CustomFontLabel : Label
    {
        private float _lineSpacing;
        public float LineSpacing
        {
            get => _lineSpacing;
            set
            {
                // An equal value returns early, so listeners get no change notification.
                if (_lineSpacing == value)
                {
                    return;
                }

                _lineSpacing = value;
                // With no argument, OnPropertyChanged takes the caller's name, here LineSpacing.
                OnPropertyChanged();
            }
        }

        private bool _singleLine;
        public bool SingleLine
        {
            get => _singleLine;
            set
            {
                if (_singleLine == value)
                {
                    return;
                }

                _singleLine = value;
                OnPropertyChanged();
            }
        }

        public CustomFontLabel()
        {
            // Goes through the setter, so a notification is raised because the field starts at 0.
            LineSpacing = 6;
        }
    }
}
