/*
 * Builds the item template for the end-date options on this page, where each option is shown as a
 * tappable row with a radio icon and its name. Tapping a row sends that option to the page view
 * model's EinddatumSelectionChangedCommand, and the option's Selected value picks the checked or
 * unchecked icon. Screen readers treat the whole row as a single button. The row style is looked
 * up first in the page resources and then in the application resources.
 */
using SELRANEX.Net.Helpers;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit
{
    public partial class EditStep2Page : MasterPage
    {
        private DataTemplate CreateEinddatumOptionTemplate()
        {
            // The factory runs once for each displayed option, and each row's BindingContext is
            // that option.
            return new DataTemplate(() =>
            {
                var optionLayout = new StackLayout
                {
                    Margin = new Thickness(0, 18),
                    Spacing = 16,
                    Orientation = StackOrientation.Horizontal,
                    Style = (Style)FindStaticResource("SelectorCollectionView")
                };
                // The row is read as one button named by A11YText, so the icon and label are
                // hidden from the accessibility tree on their own.
                AutomationProperties.SetIsInAccessibleTree(optionLayout, true);
                optionLayout.SetBinding(AutomationProperties.NameProperty, "A11YText");
                optionLayout.SetValue(SELRANEX.Net.View.Effects.Accessibility.AccessibilityTraitsProperty, SELRANEX.Net.View.Effects.Accessibility.AccessibilityTrait.Button);

                var tapGesture = new TapGestureRecognizer();
                // Inside the row the BindingContext is the option, so the command is resolved from
                // the Page's BindingContext instead.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.EinddatumSelectionChangedCommand", source: Page));
                // The "." path passes the tapped option itself as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                optionLayout.GestureRecognizers.Add(tapGesture);

                var radioImage = new Image
                {
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(radioImage, false);

                // The image has no Source of its own, so only these two triggers set its icon, one
                // for each value of Selected.
                var checkedTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("Selected"),
                    Value = "True"
                };
                checkedTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("icon_radio_checked_enabled") });
                radioImage.Triggers.Add(checkedTrigger);

                var uncheckedTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("Selected"),
                    Value = "False"
                };
                uncheckedTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("icon_radio_unchecked") });
                radioImage.Triggers.Add(uncheckedTrigger);

                optionLayout.Children.Add(radioImage);

                var naamLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                naamLabel.SetBinding(Label.TextProperty, "Naam");
                AutomationProperties.SetIsInAccessibleTree(naamLabel, false);
                optionLayout.Children.Add(naamLabel);

                return optionLayout;
            });
        }

        /// <summary>
        /// Looks in the page resources first and then in the application resources, and returns
        /// null when neither holds the key. A null result gives the row no style.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
