/*
 * Builds the view for one row of the change summary: a padded value label on a themed background,
 * with a one-unit divider underneath. Each call returns a new view tree whose bindings resolve
 * against the row's binding context, which must supply Waarde, A11yLabel and IsLastListItem.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Samenvatting
{
    public partial class WijzigingsSamenvattingPage : ContentPage
    {
        private sealed class SamenvattingItemTemplate
        {
            /// <summary>
            /// Returns object rather than a view type, so the method can serve as a parameterless
            /// factory that creates new, unshared controls on every call.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var item = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                };
                // Set as a dynamic resource, not a fixed color, so the background follows later
                // changes to the BlockBackgroundColor entry, such as a theme switch.
                item.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");

                var inhoud = new StackLayout
                {
                    Margin = new Thickness(20, 15),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                // The row container is the one accessible element and reads out A11yLabel; the
                // label below is kept out of the tree so a screen reader does not announce the
                // value twice.
                AutomationProperties.SetIsInAccessibleTree(inhoud, true);
                inhoud.SetBinding(AutomationProperties.NameProperty, "A11yLabel");

                var waarde = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };
                waarde.SetBinding(Label.TextProperty, "Waarde");
                AutomationProperties.SetIsInAccessibleTree(waarde, false);
                waarde.SetDynamicResource(VisualElement.StyleProperty, "MultiLineLabel");

                inhoud.Children.Add(waarde);
                item.Children.Add(inhoud);

                var scheidingslijn = new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 1,
                };
                scheidingslijn.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");

                // Rows that are not last indent the divider 20 units, matching the content's left
                // margin; the last row's divider spans the full width.
                var nietLaatsteItem = new DataTrigger(typeof(BoxView))
                {
                    Binding = new Binding("IsLastListItem"),
                    Value = "False",
                };
                nietLaatsteItem.Setters.Add(new Setter
                {
                    Property = Xamarin.Forms.View.MarginProperty,
                    Value = new Thickness(20, 0, 0, 0),
                });
                scheidingslijn.Triggers.Add(nietLaatsteItem);

                var laatsteItem = new DataTrigger(typeof(BoxView))
                {
                    Binding = new Binding("IsLastListItem"),
                    Value = "True",
                };
                laatsteItem.Setters.Add(new Setter
                {
                    Property = Xamarin.Forms.View.MarginProperty,
                    Value = new Thickness(0),
                });
                scheidingslijn.Triggers.Add(laatsteItem);

                item.Children.Add(scheidingslijn);
                return item;
            }
        }
    }
}
