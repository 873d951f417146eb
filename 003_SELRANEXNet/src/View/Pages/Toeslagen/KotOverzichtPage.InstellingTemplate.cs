/*
 * Builds the item template for this page's list, where each row is a thin themed separator line
 * above a horizontal row holding the item's Naam label and an info icon. Tapping anywhere in that
 * row runs the InfoCommand of the page's binding context and passes the row's own item as the
 * parameter.
 */
using SELRANEX.Net.View.Effects;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    public partial class KotOverzichtPage : MasterPage
    {
        private DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs once per realized row, so every row gets its own fresh views
            // and gesture recognizer.
            return new DataTemplate(() =>
            {
                var borderColor = new BoxView()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };
                // A dynamic resource keeps the separator color following later changes to the
                // BorderColor resource.
                borderColor.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");

                var stack = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Children = { borderColor }
                };

                var messageTapped = new TapGestureRecognizer();
                // The source is the Page object rather than the row item, so the command is
                // resolved from the page's binding context.
                messageTapped.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.InfoCommand", Xamarin.Forms.BindingMode.Default, source: Page));
                // The path "." binds the parameter to the row's whole item.
                messageTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var naamLabel = new Label()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(0, 18),
                    VerticalOptions = LayoutOptions.Center,
                };
                naamLabel.SetDynamicResource(Label.FontFamilyProperty, "RegularFont");
                naamLabel.SetBinding(Label.TextProperty, new Binding("Naam"));

                var infoImage = new Image()
                {
                    Margin = new Thickness(0, 0, 20, 0),
                    Source = "button_info.png",
                    VerticalOptions = LayoutOptions.Center,
                };
                // These settings expose the icon to screen readers as a named button.
                infoImage.SetBinding(AutomationProperties.NameProperty, new Binding("A11yMeerInfoNaam"));
                infoImage.SetValue(Accessibility.AccessibilityTraitsProperty, Accessibility.AccessibilityTrait.Button);
                infoImage.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);

                var labelInfoStack = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    GestureRecognizers = { messageTapped },
                    Children =
                    { 
                        naamLabel,
                        infoImage
                    }
                };

                // Added after the separator, so the separator stays above the label row.
                stack.Children.Add(labelInfoStack);

                return stack;
            });
        }
    }
}
