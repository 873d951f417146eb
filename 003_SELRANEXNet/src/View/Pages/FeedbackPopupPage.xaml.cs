/*
 * Shows a popup page bound to a feedback view model and, on each layout pass, sizes its two
 * buttons to the longer label. The constructor loads the XAML before setting the binding context.
 * OnSizeAllocated reruns ScaleButtons, so later size changes are also handled.
 */
namespace SELRANEX.Net.View.Pages {
    using System;
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Rg.Plugins.Popup.Pages;
    
    
    public partial class FeedbackPopupPage : Rg.Plugins.Popup.Pages.PopupPage {
        
        public FeedbackPopupPage(SELRANEX.Net.View.ViewModels.FeedbackPopupViewModel vm) {
            this.InitializeComponent();
            this.BindingContext = vm;
        }
        
        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);
            // Runs after the base layout, each time a size is allocated.
            ScaleButtons();
        }
        
        private void ScaleButtons()
        {
            // With an empty primary label nothing is changed; an empty secondary label counts as
            // width 0.
            if (!String.IsNullOrEmpty(PrimaryButton.Text))
            {
                var calculateButtonWidth = ServiceContainer.Resolve<DependencyServices.ICalculateButtonWidth>();

                var PLength = calculateButtonWidth.CalculateWidth(PrimaryButton.Text, PrimaryButton.FontSize, false);
                var SLength = (!string.IsNullOrEmpty(SecondaryButton.Text)) ? calculateButtonWidth.CalculateWidth(SecondaryButton.Text, SecondaryButton.FontSize, false) : 0;

                var length = (PLength > SLength) ? PLength : SLength;

                // Below 160 the XAML sizes and orientation are kept; a widest label of 200 gives
                // both buttons 230.
                if (length > 160)
                {
                    var buttonWidth = length + 30;

                    PrimaryButton.WidthRequest = buttonWidth;
                    SecondaryButton.WidthRequest = buttonWidth;

                    // Only phones in portrait stack the buttons vertically; every other case lays
                    // them out side by side.
                    if (Device.Idiom == TargetIdiom.Phone && Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Orientation == Xamarin.Essentials.DisplayOrientation.Portrait)
                    {
                        ButtonLayout.Orientation = StackOrientation.Vertical;
                    }
                    else
                    {
                        ButtonLayout.Orientation = StackOrientation.Horizontal;
                    }
                }
            }
        }
    }
}
