/*
 * Bound to the given view model, the popup re-measures its buttons each time a size is allocated:
 * it asks a resolved ICalculateButtonWidth service for estimated label widths and, once the wider
 * one exceeds 160, gives both buttons one equal width, chooses the stack orientation and reorders
 * the buttons.
 */
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.View.ViewModels.Framework;
using Rg.Plugins.Popup.Pages;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Framework {
    public partial class GenericPopupPage : PopupPage {

        public GenericPopupPage(GenericPopupViewModel vm) {
            InitializeComponent();
            BindingContext = vm;
        }

        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);
            ScaleButtons();
        }

        /// <summary>
        /// Nothing changes when the primary text is null or empty; an empty secondary text counts
        /// as width 0.
        /// </summary>
        private void ScaleButtons() {
            if (!string.IsNullOrEmpty(PrimaryButton.Text)) {
                ICalculateButtonWidth calculateButtonWidthService = ServiceContainer.Resolve<ICalculateButtonWidth>();
                double primaryButtonEstimatedWidth = calculateButtonWidthService.CalculateWidth(PrimaryButton.Text, PrimaryButton.FontSize, false);
                double secondaryButtonEstimatedWidth = !string.IsNullOrEmpty(SecondaryButton.Text) ? calculateButtonWidthService.CalculateWidth(SecondaryButton.Text, SecondaryButton.FontSize, false) : 0;
                double buttonWidthRequest = primaryButtonEstimatedWidth > secondaryButtonEstimatedWidth ? primaryButtonEstimatedWidth : secondaryButtonEstimatedWidth;
                // Example: estimates of 150 and 180 give 180, so both buttons get a WidthRequest
                // of 210; at 160 or below, the XAML sizes stay.
                if (buttonWidthRequest > 160) {
                    buttonWidthRequest += 30;
                    PrimaryButton.WidthRequest = buttonWidthRequest;
                    SecondaryButton.WidthRequest = buttonWidthRequest;
                    // Vertical is chosen only on a tablet in portrait.
                    ButtonLayout.Orientation = Device.Idiom == TargetIdiom.Tablet && DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ? StackOrientation.Vertical : StackOrientation.Horizontal;
                    if (PrimaryButton.IsVisible && SecondaryButton.IsVisible) {
                        OrderButtons(ButtonLayout.Orientation);
                    }
                }
            }
        }

        /// <summary>
        /// Remove followed by Add moves a button to the end, so vertical ends with the primary
        /// button and horizontal starts with it.
        /// </summary>
        private void OrderButtons(StackOrientation orientation) {
            if (orientation == StackOrientation.Vertical && ButtonLayout.Children.FirstOrDefault() == PrimaryButton) {
                ButtonLayout.Children.Remove(PrimaryButton);
                ButtonLayout.Children.Add(PrimaryButton);
            }
            if (orientation == StackOrientation.Horizontal && ButtonLayout.Children.FirstOrDefault() == SecondaryButton) {
                ButtonLayout.Children.Remove(SecondaryButton);
                ButtonLayout.Children.Add(SecondaryButton);
            }
        }
    }
}
