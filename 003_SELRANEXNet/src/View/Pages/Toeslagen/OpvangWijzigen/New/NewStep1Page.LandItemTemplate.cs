/*
 * Builds the row template for a selectable list of items in a Xamarin.Forms page. Each row is a
 * horizontal stack holding a radio icon and a name label. Tapping the row sends the row's item to
 * a command on the page's own binding context. Screen readers announce the whole row as one
 * button, and the icon and label are hidden from them.
 */
using SELRANEX.Net.View.Effects;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.New
{
    public partial class NewStep1Page : MasterPage
    {
        private DataTemplate CreateLandItemTemplate()
        {
            // The factory runs once for each row created, so every row gets its own layout,
            // gesture and triggers.
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout
                {
                    Margin = new Thickness(0, 18),
                    Spacing = 16,
                    Orientation = StackOrientation.Horizontal
                };

                object style;
                // Looks the style up in the page's resources first and falls back to the
                // application's resources; if neither has it, style stays null and the row gets no
                // style.
                if (!Resources.TryGetValue("SelectorCollectionView", out style) && Application.Current != null)
                {
                    Application.Current.Resources.TryGetValue("SelectorCollectionView", out style);
                }
                itemLayout.Style = style as Style;

                // The row is announced as a button named by the item's A11YText; the children are
                // removed from the accessibility tree below so they are not read a second time.
                itemLayout.SetValue(Accessibility.AccessibilityTraitsProperty, Accessibility.AccessibilityTrait.Button);
                itemLayout.SetBinding(AutomationProperties.NameProperty, new Binding("A11YText"));
                itemLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, (bool?)true);

                var tapGesture = new TapGestureRecognizer();
                // The source is Page, so the path resolves against the page's binding context and
                // not the row's item, which has no such command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.LandSelectionChangedCommand", source: Page));
                // The path "." passes the row's whole item to the command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                itemLayout.GestureRecognizers.Add(tapGesture);

                // No Source is set here; the icon comes only from the two Selected triggers below.
                var radioImage = new Image
                {
                    VerticalOptions = LayoutOptions.Center
                };
                radioImage.SetValue(AutomationProperties.IsInAccessibleTreeProperty, (bool?)false);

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
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Naam"));
                nameLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, (bool?)false);
                itemLayout.Children.Add(nameLabel);

                return itemLayout;
            });
        }
    }
}
