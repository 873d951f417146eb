/*
 * Builds the row template for the change summary list: each item becomes a vertical stack with a
 * two-column grid of description and value text above a one-unit separator line. The bindings read
 * Label, Waarde, A11yLabel and IsLastListItem from each item's binding context, and label styles
 * come from FindStyle.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Samenvatting {
    public partial class WijzigingsSamenvattingPage : ContentPage {

        private DataTemplate CreateWijzigingRegelTemplate() {
            // The factory lambda runs for each rendered row, so every row gets its own labels,
            // grid, separator and triggers.
            return new DataTemplate(() => {
                var omschrijvingLabel = new Label {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = FindStyle("MultiLineLabel")
                };
                Grid.SetColumn(omschrijvingLabel, 0);
                omschrijvingLabel.SetBinding(Label.TextProperty, "Label");
                // Both labels are hidden from the accessibility tree, so a screen reader announces
                // the row once through the grid's A11yLabel binding.
                AutomationProperties.SetIsInAccessibleTree(omschrijvingLabel, false);

                var waardeLabel = new Label {
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center,
                    Style = FindStyle("MultiLineLabel")
                };
                Grid.SetColumn(waardeLabel, 1);
                waardeLabel.SetBinding(Label.TextProperty, "Waarde");
                AutomationProperties.SetIsInAccessibleTree(waardeLabel, false);

                // Two star columns split the row width evenly, and the description wraps within
                // its half.
                var grid = new Grid {
                    Margin = new Thickness(20, 15),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                AutomationProperties.SetIsInAccessibleTree(grid, true);
                grid.SetBinding(AutomationProperties.NameProperty, "A11yLabel");
                grid.Children.Add(omschrijvingLabel);
                grid.Children.Add(waardeLabel);

                var scheidingslijn = new BoxView {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 1
                };
                scheidingslijn.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");

                // These two triggers indent the separator 20 units from the left on every row
                // except the last, where it spans the full width.
                var nietLaatsteTrigger = new DataTrigger(typeof(BoxView)) {
                    Binding = new Binding("IsLastListItem"),
                    Value = false
                };
                nietLaatsteTrigger.Setters.Add(new Setter { Property = Xamarin.Forms.View.MarginProperty, Value = new Thickness(20, 0, 0, 0) });
                scheidingslijn.Triggers.Add(nietLaatsteTrigger);

                var laatsteTrigger = new DataTrigger(typeof(BoxView)) {
                    Binding = new Binding("IsLastListItem"),
                    Value = true
                };
                laatsteTrigger.Setters.Add(new Setter { Property = Xamarin.Forms.View.MarginProperty, Value = new Thickness(0) });
                scheidingslijn.Triggers.Add(laatsteTrigger);

                var regel = new StackLayout {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical
                };
                // As a dynamic resource, the background follows runtime changes to
                // BlockBackgroundColor.
                regel.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");
                regel.Children.Add(grid);
                regel.Children.Add(scheidingslijn);

                return regel;
            });
        }

        /// <summary>
        /// Searches the page's resources first, then the application's; the first match decides, so
        /// a non-Style value there yields null, as does a missing key.
        /// </summary>
        private Style FindStyle(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value as Style;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value as Style;
            }
            return null;
        }
    }
}
