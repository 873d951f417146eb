/*
 * Builds the template for each row of a list: a vertical stack holding a three-column grid (icon,
 * title with optional subtitle, next arrow) and a one-unit-high separator line below it. Most
 * bindings resolve against the row's item, but the tap command is looked up through the page's
 * binding context. Tapping anywhere in the grid runs that command and passes the item's Toeslag
 * value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    public partial class ToeslagenOverzichtPage
    {
        private DataTemplate CreateToeslagTemplate()
        {
            // The factory lambda runs for each row the list creates, so every row gets its own
            // view tree and no view is shared between rows.
            return new DataTemplate(() =>
            {
                var root = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0D
                };

                // The two Auto columns size to the icon and the arrow, and the Star column gets
                // whatever width remains for the text.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    ColumnSpacing = 15D,
                    Padding = new Thickness(15D)
                };

                var tapGestureRecognizer = new TapGestureRecognizer();
                // A row's binding context is its item, so Page is the source here and the path
                // resolves to Page.BindingContext.ToeslagSelectedCommand; without a source the
                // path would be resolved against the item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ToeslagSelectedCommand", source: Page));
                // This binding has no source, so the parameter is the Toeslag property of the
                // row's item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Toeslag"));
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                var iconImage = new Image();
                Grid.SetColumn(iconImage, 0);
                Grid.SetRow(iconImage, 0);
                iconImage.SetBinding(Image.SourceProperty, new Binding("Icon"));
                iconImage.VerticalOptions = LayoutOptions.CenterAndExpand;
                grid.Children.Add(iconImage);

                var textStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0D,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(textStack, 1);
                Grid.SetRow(textStack, 0);

                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                titleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                textStack.Children.Add(titleLabel);

                var subTitleLabel = new Label();
                // When ShowSubTitle is false the subtitle is hidden and only the title shows in
                // the text column.
                subTitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSubTitle"));
                // Style and text colour are dynamic resources, so they follow later changes to the
                // resource dictionary.
                subTitleLabel.SetDynamicResource(VisualElement.StyleProperty, "MultiLineLabel");
                subTitleLabel.SetBinding(Label.TextProperty, new Binding("SubTitle"));
                subTitleLabel.VerticalOptions = LayoutOptions.Center;
                subTitleLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
                textStack.Children.Add(subTitleLabel);
                grid.Children.Add(textStack);

                var nextImage = new Image();
                nextImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanNavigateToDetails"));
                Grid.SetColumn(nextImage, 2);
                Grid.SetRow(nextImage, 0);
                nextImage.HorizontalOptions = LayoutOptions.End;
                nextImage.VerticalOptions = LayoutOptions.Center;
                nextImage.Source = "icon_next_grey";
                // The arrow is decorative, so it is kept out of the accessibility tree and screen
                // readers skip it.
                AutomationProperties.SetIsInAccessibleTree(nextImage, false);
                grid.Children.Add(nextImage);
                root.Children.Add(grid);

                var separator = new BoxView
                {
                    Margin = new Thickness(15D, 0D, 0D, 0D),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 1D
                };
                Grid.SetColumnSpan(separator, 3);
                Grid.SetRow(separator, 1);
                separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
                // The separator is the second child of root, so it sits below the grid and is
                // inset 15 units from the left edge.
                root.Children.Add(separator);

                return root;
            });
        }
    }
}
