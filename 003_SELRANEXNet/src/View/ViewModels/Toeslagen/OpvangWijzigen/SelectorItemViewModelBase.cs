/*
 * Holds the display state of one selectable option for data binding: name, subtext, error text,
 * images and the Selected, Invalid and Disabled flags, with the option value typed by the
 * subclass. Each notifying setter returns early on an unchanged value, so bindings only hear real
 * changes, and otherwise raises PropertyChanged through OnPropertyChanged. Naam, Option, GroupId
 * and the two image properties are plain auto-properties that raise nothing.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen
{
    public abstract class SelectorItemViewModelBase<TOption> : INotifyPropertyChanged
    {
        private string subtekst;
        private bool selected;
        private bool invalid;
        private bool disabled;
        private string errorText;
        private ImageSource currentImage;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Naam { get; set; }

        public string Subtekst
        {
            get => subtekst;
            set
            {
                // Ordinal comparison, so a difference in letter case alone counts as a change and
                // is announced.
                if (string.Equals(subtekst, value, StringComparison.Ordinal))
                {
                    return;
                }

                subtekst = value;
                OnPropertyChanged(nameof(Subtekst));
            }
        }

        public TOption Option { get; set; }

        public string GroupId { get; set; }

        public bool Selected
        {
            get => selected;
            set
            {
                if (selected == value)
                {
                    return;
                }

                selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        public bool Invalid
        {
            get => invalid;
            set
            {
                if (invalid == value)
                {
                    return;
                }

                invalid = value;
                OnPropertyChanged(nameof(Invalid));
            }
        }

        public bool Disabled
        {
            get => disabled;
            set
            {
                if (disabled == value)
                {
                    return;
                }

                disabled = value;
                OnPropertyChanged(nameof(Disabled));
            }
        }

        public string ErrorText
        {
            get => errorText;
            set
            {
                if (string.Equals(errorText, value, StringComparison.Ordinal))
                {
                    return;
                }

                errorText = value;
                // ShowErrorText has no setter and is derived from ErrorText, so its change has to
                // be raised here; the field is already updated when listeners read either
                // property.
                OnPropertyChanged(nameof(ShowErrorText));
                OnPropertyChanged(nameof(ErrorText));
            }
        }

        public bool ShowErrorText
        {
            get => !string.IsNullOrEmpty(ErrorText);
        }

        public ImageSource SelectedImage { get; set; }

        public ImageSource UnselectedImage { get; set; }

        /// <summary>
        /// This class never picks CurrentImage from SelectedImage or UnselectedImage when Selected
        /// changes; it only changes when assigned.
        /// </summary>
        public ImageSource CurrentImage
        {
            get => currentImage;
            set
            {
                if (Equals(currentImage, value))
                {
                    return;
                }

                currentImage = value;
                OnPropertyChanged(nameof(CurrentImage));
            }
        }

        public string A11YText
        {
            // Computed on each read, and no setter in this class raises a change for it. For an
            // enabled, unselected item the state text is empty, so the result is Naam followed by
            // a trailing space.
            get => Naam + " " + GetStateText();
        }

        private string GetStateText()
        {
            // Disabled is checked first and takes precedence over the plain selected text; Invalid
            // plays no part in the state text.
            if (Disabled)
            {
                return Selected ? Resources.Resources.AC030 : Resources.Resources.AC031;
            }

            if (Selected)
            {
                return Resources.Resources.AC009;
            }

            return string.Empty;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
