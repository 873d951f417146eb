/*
 * A bar of up to two buttons, primary and secondary, whose text, command, image and content layout
 * come from bindable properties. The OnPropertyChanged override copies each changed value onto the
 * matching inner button and then recomputes visibility and widths. A button shows only when its
 * text is non-empty. A lone button gets at least 160 wide, while a pair is sized from measured
 * label widths and may stack vertically on a portrait tablet. OnSizeAllocated sets the bottom
 * padding, adding the iOS safe-area inset, and then rescales the buttons.
 */
using System;
using System.Windows.Input;
using SELRANEX.Net.DependencyServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Controls.Views
{
    // Compiled XAML sets the named fields before the properties, which OnSizeAllocated reads while the XAML loads.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomButtonBarView : ContentView
    {
        /// <summary>
        /// Wider of the two measured label widths from the last ScaleButtons run that had primary
        /// text; a missing secondary text counts as 0.
        /// </summary>
        private double _largestButtonWidth;

        #region Bindable Properties

        /// <summary>
        /// Every property here has a null default and binds TwoWay, so until a value arrives both
        /// inner buttons receive null and stay hidden.
        /// </summary>
        public static readonly BindableProperty PrimaryButtonTextProperty =
            BindableProperty.Create(nameof(PrimaryButtonText), typeof(string), typeof(BottomButtonBarView), null,
                BindingMode.TwoWay);

        public static readonly BindableProperty PrimaryButtonCommandProperty =
            BindableProperty.Create(nameof(PrimaryButtonCommand), typeof(ICommand), typeof(BottomButtonBarView), null,
                BindingMode.TwoWay);

        public static readonly BindableProperty PrimaryButtonImageSourceProperty =
            BindableProperty.Create(nameof(PrimaryButtonImageSource), typeof(ImageSource), typeof(BottomButtonBarView), null,
                BindingMode.TwoWay);

        public static readonly BindableProperty PrimaryButtonContentLayoutProperty =
            BindableProperty.Create(nameof(PrimaryButtonContentLayout), typeof(Button.ButtonContentLayout), typeof(BottomButtonBarView), null,
                BindingMode.TwoWay);

        public static readonly BindableProperty SecondaryButtonTextProperty =
            BindableProperty.Create(nameof(SecondaryButtonText), typeof(string), typeof(BottomButtonBarView), null,
                BindingMode.TwoWay);

        public static readonly BindableProperty SecondaryButtonCommandProperty =
            BindableProperty.Create(nameof(SecondaryButtonCommand), typeof(ICommand), typeof(BottomButtonBarView), null,
                BindingMode.TwoWay);

        public static readonly BindableProperty SecondaryButtonImageSourceProperty =
            BindableProperty.Create(nameof(SecondaryButtonImageSource), typeof(ImageSource), typeof(BottomButtonBarView), null,
                BindingMode.TwoWay);

        public static readonly BindableProperty SecondaryButtonContentLayoutProperty =
            BindableProperty.Create(nameof(SecondaryButtonContentLayout), typeof(Button.ButtonContentLayout), typeof(BottomButtonBarView), null,
                BindingMode.TwoWay);

        public string PrimaryButtonText
        {
            get => (string)GetValue(PrimaryButtonTextProperty);
            set
            {
                // Ordinal comparison makes reassigning the same text, or null over null, a no-op.
                // Bindings write through SetValue without calling this setter, so the button sync
                // has to live in the OnPropertyChanged override rather than here.
                if (string.Equals(PrimaryButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(PrimaryButtonTextProperty, value);
                OnPropertyChanged(nameof(PrimaryButtonText));
            }
        }

        public ICommand PrimaryButtonCommand
        {
            get => (ICommand)GetValue(PrimaryButtonCommandProperty);
            set
            {
                // The static object.Equals treats two nulls as equal and otherwise defers to the
                // command's own Equals, so only a different command passes through.
                if (Equals(PrimaryButtonCommand, value))
                {
                    return;
                }
                SetValue(PrimaryButtonCommandProperty, value);
                OnPropertyChanged(nameof(PrimaryButtonCommand));
            }
        }

        public ImageSource PrimaryButtonImageSource
        {
            get => (ImageSource)GetValue(PrimaryButtonImageSourceProperty);
            set
            {
                if (Equals(PrimaryButtonImageSource, value))
                {
                    return;
                }
                SetValue(PrimaryButtonImageSourceProperty, value);
                OnPropertyChanged(nameof(PrimaryButtonImageSource));
            }
        }

        public Button.ButtonContentLayout PrimaryButtonContentLayout
        {
            get => (Button.ButtonContentLayout)GetValue(PrimaryButtonContentLayoutProperty);
            set
            {
                // Unlike the text, command and image, the content layout is not copied in the
                // constructor; it reaches the button only through the OnPropertyChanged override.
                if (Equals(PrimaryButtonContentLayout, value))
                {
                    return;
                }
                SetValue(PrimaryButtonContentLayoutProperty, value);
                OnPropertyChanged(nameof(PrimaryButtonContentLayout));
            }
        }

        public Button.ButtonContentLayout SecondaryButtonContentLayout
        {
            get => (Button.ButtonContentLayout)GetValue(SecondaryButtonContentLayoutProperty);
            set
            {
                if (Equals(SecondaryButtonContentLayout, value))
                {
                    return;
                }
                SetValue(SecondaryButtonContentLayoutProperty, value);
                OnPropertyChanged(nameof(SecondaryButtonContentLayout));
            }
        }

        public string SecondaryButtonText
        {
            get => (string)GetValue(SecondaryButtonTextProperty);
            set
            {
                if (string.Equals(SecondaryButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(SecondaryButtonTextProperty, value);
                OnPropertyChanged(nameof(SecondaryButtonText));
            }
        }

        public ICommand SecondaryButtonCommand
        {
            get => (ICommand)GetValue(SecondaryButtonCommandProperty);
            set
            {
                if (Equals(SecondaryButtonCommand, value))
                {
                    return;
                }
                SetValue(SecondaryButtonCommandProperty, value);
                OnPropertyChanged(nameof(SecondaryButtonCommand));
            }
        }

        public ImageSource SecondaryButtonImageSource
        {
            get => (ImageSource)GetValue(SecondaryButtonImageSourceProperty);
            set
            {
                if (Equals(SecondaryButtonImageSource, value))
                {
                    return;
                }
                SetValue(SecondaryButtonImageSourceProperty, value);
                OnPropertyChanged(nameof(SecondaryButtonImageSource));
            }
        }

        #endregion All Bindable Properties

        private ISafeAreaService _safeAreaServiceInstance;

        /// <summary>
        /// Resolved on first access and cached; if Resolve yields null, nothing is cached and the
        /// next access tries again.
        /// </summary>
        private ISafeAreaService SafeAreaService
        {
            get
            {
                if (_safeAreaServiceInstance != null)
                {
                    return _safeAreaServiceInstance;
                }

                _safeAreaServiceInstance = ServiceContainer.Resolve<ISafeAreaService>();
                return _safeAreaServiceInstance;
            }
        }

        /// <summary>
        /// No bindings are applied yet at this point, so the copies below push null values.
        /// SetButtonsVisibility then hides both buttons and falls into its final branch, whose
        /// ScaleButtons call returns at once on empty primary text.
        /// </summary>
        public BottomButtonBarView()
        {
            InitializeComponent();

            PrimaryButton.Text = PrimaryButtonText;
            PrimaryButton.Command = PrimaryButtonCommand;
            PrimaryButton.ImageSource = PrimaryButtonImageSource;

            SecondaryButton.Text = SecondaryButtonText;
            SecondaryButton.Command = SecondaryButtonCommand;
            SecondaryButton.ImageSource = SecondaryButtonImageSource;

            SetButtonsVisibility();
        }

        /// <summary>
        /// Styles whichever Button raised the event with an outline look. The three resource keys
        /// must exist in the application resources and hold Color values, or the lookup or the cast
        /// fails.
        /// </summary>
        public void PrimaryPressed(object sender, EventArgs e)
        {
            var button = (Button)sender;
            button.BackgroundColor = (Color)Application.Current.Resources["InfoBackgroundColor"];
            button.BorderColor = (Color)Application.Current.Resources["InteractiveColor"];
            button.TextColor = (Color)Application.Current.Resources["InteractiveColor"];
        }

        /// <summary>
        /// Restores the filled look: interactive background and border with light text, undoing
        /// PrimaryPressed.
        /// </summary>
        public void PrimaryReleased(object sender, EventArgs e)
        {
            var button = (Button)sender;
            button.BackgroundColor = (Color)Application.Current.Resources["InteractiveColor"];
            button.BorderColor = (Color)Application.Current.Resources["InteractiveColor"];
            button.TextColor = (Color)Application.Current.Resources["LightTextColor"];
        }

        /// <summary>
        /// The base call runs first so the normal change notification still goes out. Every case
        /// also reruns SetButtonsVisibility: even image and layout changes alter the measured
        /// width, because the image flag feeds CalculateWidth.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case nameof(PrimaryButtonText):
                    PrimaryButton.Text = PrimaryButtonText;
                    SetButtonsVisibility();
                    break;

                case nameof(SecondaryButtonText):
                    SecondaryButton.Text = SecondaryButtonText;
                    SetButtonsVisibility();
                    break;

                case nameof(PrimaryButtonCommand):
                    PrimaryButton.Command = PrimaryButtonCommand;
                    SetButtonsVisibility();
                    break;

                case nameof(SecondaryButtonCommand):
                    SecondaryButton.Command = SecondaryButtonCommand;
                    SetButtonsVisibility();
                    break;

                case nameof(PrimaryButtonImageSource):
                    PrimaryButton.ImageSource = PrimaryButtonImageSource;
                    SetButtonsVisibility();
                    break;

                case nameof(SecondaryButtonImageSource):
                    SecondaryButton.ImageSource = SecondaryButtonImageSource;
                    SetButtonsVisibility();
                    break;

                case nameof(PrimaryButtonContentLayout):
                    PrimaryButton.ContentLayout = PrimaryButtonContentLayout;
                    SetButtonsVisibility();
                    break;

                case nameof(SecondaryButtonContentLayout):
                    SecondaryButton.ContentLayout = SecondaryButtonContentLayout;
                    SetButtonsVisibility();
                    break;
            }
        }

        /// <summary>
        /// Padding is 7 above and below on a landscape tablet and 15 otherwise, plus the safe-area
        /// bottom inset on iOS; for example, a phone with a 34 inset gets Thickness(0, 15, 0, 49).
        /// ScaleButtons runs last so the fit test sees the newly allocated Width.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called

            var safeAreaPaddingBottom = 0.0;
            // On other platforms, or with no service, the extra bottom padding stays 0.
            if (Device.RuntimePlatform == Device.iOS && SafeAreaService != null)
            {
                safeAreaPaddingBottom = SafeAreaService.GetSafeArea().Bottom;
            }
            if (Device.Idiom == TargetIdiom.Tablet &&
                DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
            {
                ButtonGrid.Padding = new Thickness(0, 7, 0, 7 + safeAreaPaddingBottom);
            }
            else
            {
                ButtonGrid.Padding = new Thickness(0, 15, 0, 15 + safeAreaPaddingBottom);
            }

            ScaleButtons();
        }

        /// <summary>
        /// Three cases: only the secondary button shows, only the primary shows, or the last
        /// branch, which covers both showing and neither showing.
        /// </summary>
        private void SetButtonsVisibility()
        {
            PrimaryButton.IsVisible = !string.IsNullOrEmpty(PrimaryButtonText);
            SecondaryButton.IsVisible = !string.IsNullOrEmpty(SecondaryButtonText);

            if (SecondaryButton.IsVisible && !PrimaryButton.IsVisible)
            {
                // A request of -1 lets the lone button size to its content. The SizeChanged
                // handler then raises it to 160 once a measured width below that is reported, so a
                // short label such as "OK" still gets a 160-wide button.
                SecondaryButton.WidthRequest = -1;
                SecondaryButton.SizeChanged += delegate(object sender, EventArgs e)
                {
                    if (((Button)sender).Width < 160)
                    {
                        SecondaryButton.WidthRequest = 160;
                    }
                };
            }
            else if (PrimaryButton.IsVisible && !SecondaryButton.IsVisible)
            {
                // When only the primary button shows, ScaleButtons can still run from
                // OnSizeAllocated. A label wider than 160 then overwrites this -1 with a fixed
                // request.
                PrimaryButton.WidthRequest = -1;
                PrimaryButton.SizeChanged += delegate(object sender, EventArgs e)
                {
                    if (((Button)sender).Width < 160)
                    {
                        PrimaryButton.WidthRequest = 160;
                    }
                };
            }
            else
            {
                // Both buttons start at the 160 baseline before ScaleButtons decides whether to
                // widen them or change the orientation.
                PrimaryButton.WidthRequest = 160;
                SecondaryButton.WidthRequest = 160;

                ScaleButtons();
            }
        }

        /// <summary>
        /// Runs only with non-empty primary text. It measures each label through the resolved
        /// ICalculateButtonWidth, whose third argument says whether an image shares the button.
        /// Both buttons then get one common width, and the orientation of ButtonLayout and
        /// ButtonGrid is chosen from that width.
        /// </summary>
        private void ScaleButtons()
        {
            if (!string.IsNullOrEmpty(PrimaryButtonText))
            {
                var calculateButtonWidthInterface = ServiceContainer.Resolve<ICalculateButtonWidth>();
                var primaryButtonLabelSize = calculateButtonWidthInterface.CalculateWidth(PrimaryButtonText,
                    PrimaryButton.FontSize, PrimaryButtonImageSource != null);

                var secondaryButtonLabelSize = !string.IsNullOrEmpty(SecondaryButtonText) ? calculateButtonWidthInterface.CalculateWidth(SecondaryButtonText,
                    SecondaryButton.FontSize, SecondaryButtonImageSource != null) : 0;

                // With a primary label of 120 and a secondary label of 180, the largest width is
                // 180.
                _largestButtonWidth = primaryButtonLabelSize > secondaryButtonLabelSize ? primaryButtonLabelSize : secondaryButtonLabelSize;

                var increaseButtonWidth = _largestButtonWidth > 160;
                // Labels over 160 get 30 extra on top of the text width, so 180 becomes 210;
                // anything up to 160 keeps the 160 baseline.
                var buttonWidthRequest = increaseButtonWidth ? _largestButtonWidth + 30 : 160;

                var buttonFitInOneLineToScreenWidth = true;
                // Before the first layout Width is not positive, so the pair is assumed to fit.
                if (Width > 0)
                {
                    // Two equal buttons plus 10 between them: 160 each needs more than 330, so a
                    // Width of 300 fails the test while 400 passes.
                    var bothButtonWithSpacing = (buttonWidthRequest * 2) + 10;
                    buttonFitInOneLineToScreenWidth = Width > bothButtonWithSpacing;
                }

                // Both buttons get the shared width here. Only a tablet in portrait stacks them
                // vertically; phones and landscape tablets stay horizontal even when the pair is
                // too wide for the row.
                if (increaseButtonWidth || !buttonFitInOneLineToScreenWidth) //buttons won't fit horizontaly
                {
                    PrimaryButton.WidthRequest = buttonWidthRequest;
                    SecondaryButton.WidthRequest = buttonWidthRequest;

                    if (Device.Idiom == TargetIdiom.Tablet &&
                        DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
                    {
                        ButtonLayout.Orientation = StackOrientation.Vertical;
                        ButtonGrid.Orientation = StackOrientation.Vertical;
                    }
                    else
                    {
                        ButtonLayout.Orientation = StackOrientation.Horizontal;
                        ButtonGrid.Orientation = StackOrientation.Horizontal;
                    }
                }
                else
                {
                    // The pair fits at the baseline, so the widths are left as set elsewhere and
                    // only the horizontal row is restored, undoing any earlier vertical stacking.
                    ButtonLayout.Orientation = StackOrientation.Horizontal;
                    ButtonGrid.Orientation = StackOrientation.Horizontal;
                }
            }
        }
    }
}
