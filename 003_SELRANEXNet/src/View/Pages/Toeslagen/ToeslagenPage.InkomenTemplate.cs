/*
 * Builds, in code, two row templates for this page's lists: one shows a person's full name with an
 * income amount aligned right, the other shows one block of text. Each row is a vertical stack
 * with a thin divider line above a horizontal row. Colours and the text style come from dynamic
 * resources, so theme changes also reach rows that already exist.
 */
using SELRANEX.Net.View;
using SELRANEX.Net.i18n;
using SELRANEX.Net.Model;
using Xamarin.Forms;
using SELRANEX.Net.Connectors;
using SELRANEX.Net.View.Pages.Framework;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    public partial class ToeslagenPage : MasterPage
    {
        private static DataTemplate CreateInkomenTemplate()
        {
            // DataTemplate keeps the factory method and calls it for each item it realizes, so
            // every row gets its own fresh views instead of sharing one instance.
            return new DataTemplate(CreateInkomenItem);
        }

        private static DataTemplate CreateTekstTemplate()
        {
            return new DataTemplate(CreateTekstItem);
        }

        private static BoxView CreateDivider()
        {
            // The 20-unit left inset matches the labels' left margin, so the line starts where the
            // row text starts.
            var divider = new BoxView
            {
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20d, 0d, 0d, 0d),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
            return divider;
        }

        private static StackLayout CreateInkomenItem()
        {
            var root = new StackLayout();
            root.Children.Add(CreateDivider());

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            // The row is exposed as one accessible element, and its spoken name comes from the
            // item's A11YInkomen value.
            AutomationProperties.SetIsInAccessibleTree(row, true);
            row.SetBinding(AutomationProperties.NameProperty, "A11YInkomen");

            var naamLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20d, 18d, 0d, 18d),
                VerticalOptions = LayoutOptions.Center
            };
            // Both labels are kept out of the accessibility tree so a screen reader does not read
            // the name and amount again after the row's combined name.
            AutomationProperties.SetIsInAccessibleTree(naamLabel, false);
            naamLabel.SetBinding(Label.TextProperty, "VolledigeNaam");
            row.Children.Add(naamLabel);

            var inkomenLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0d, 0d, 20d, 0d),
                VerticalOptions = LayoutOptions.Center
            };
            AutomationProperties.SetIsInAccessibleTree(inkomenLabel, false);
            inkomenLabel.SetBinding(Label.TextProperty, "Inkomen");
            inkomenLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            row.Children.Add(inkomenLabel);

            root.Children.Add(row);
            return root;
        }

        private static StackLayout CreateTekstItem()
        {
            var root = new StackLayout();
            root.Children.Add(CreateDivider());

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var tekstLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20d, 18d, 20d, 18d),
                VerticalOptions = LayoutOptions.Center
            };
            // The "." path binds Text to the whole bound item rather than to one of its
            // properties.
            tekstLabel.SetBinding(Label.TextProperty, ".");
            tekstLabel.SetDynamicResource(VisualElement.StyleProperty, "MultiLineLabel");
            row.Children.Add(tekstLabel);

            root.Children.Add(row);
            return root;
        }
    }
}
