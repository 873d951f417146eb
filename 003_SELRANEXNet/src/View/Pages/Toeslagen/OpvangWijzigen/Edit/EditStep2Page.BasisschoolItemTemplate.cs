/*
 * Builds the row template for a selectable list of primary schools. Each row is a horizontal
 * layout holding a radio-style image and a wrapping name label, bound to the item's Naam, Selected
 * and A11YText values. Tapping a row passes the tapped item to the page view model's
 * BasisschoolSelectionChangedCommand. FindStyle resolves the row style from the page's resources
 * first and then from the application's.
 */
using SELRANEX.Net.View.Effects;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditStep2Page : MasterPage
    {

        private DataTemplate CreateBasisschoolItemTemplate()
        {
            // The factory lambda runs for each row it creates, so each row gets its own layout,
            // triggers and gesture recognizer instead of sharing them.
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout
                {
                    Margin = new Thickness(0d, 18d),
                    Spacing = 16d,
                    Orientation = StackOrientation.Horizontal,
                    Style = FindStyle("SelectorCollectionView")
                };
                // Screen readers treat the row as one button named by A11YText, which is why the
                // image and label are kept out of the accessible tree.
                itemLayout.SetValue(Accessibility.AccessibilityTraitsProperty, Accessibility.AccessibilityTrait.Button);
                itemLayout.SetBinding(AutomationProperties.NameProperty, new Binding("A11YText"));
                AutomationProperties.SetIsInAccessibleTree(itemLayout, true);

                var tapGesture = new TapGestureRecognizer();
                // The row's BindingContext is the item, so the command path is resolved against
                // the page to reach its view model.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.BasisschoolSelectionChangedCommand", source: this));
                // The "." path passes the tapped item itself as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                itemLayout.GestureRecognizers.Add(tapGesture);

                var radioImage = new Image
                {
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(radioImage, false);

                // The two triggers pick the checked or unchecked icon from Selected, and the image
                // has no source unless one of them matches.
                var selectedTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("Selected"),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = Image.SourceProperty,
                    Value = ImageSource.FromFile("icon_radio_checked_enabled")
                });
                radioImage.Triggers.Add(selectedTrigger);

                var unselectedTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("Selected"),
                    Value = "False"
                };
                unselectedTrigger.Setters.Add(new Setter
                {
                    Property = Image.SourceProperty,
                    Value = ImageSource.FromFile("icon_radio_unchecked")
                });
                radioImage.Triggers.Add(unselectedTrigger);

                itemLayout.Children.Add(radioImage);

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Naam"));
                AutomationProperties.SetIsInAccessibleTree(nameLabel, false);
                itemLayout.Children.Add(nameLabel);

                return itemLayout;
            });
        }

        private Style FindStyle(string key)
        {
            // Page resources take precedence over application resources for the same key, and the
            // found value is cast to Style.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Style)value;
            }
            return (Style)Application.Current.Resources[key];
        }
    }
}
