/*
 * A page built on MasterPage that reads a tablet content width from the application resources and
 * then loads its XAML layout. It also builds two data templates for list rows. The first shows a
 * person's full name with an income value aligned to the right. The second shows the bound item as
 * multi-line text. Each row has a one-unit divider above it, inset 20 from the left, and takes its
 * colours and styles from dynamic resources so they follow resource changes.
 */
using SELRANEX.Net.View.Controls.Buttons;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    public partial class KotOverzichtPage : MasterPage
    {
        private readonly GridLength _maxTabletContentWidth;

        public KotOverzichtPage()
        {
            // The resource indexer throws if the key is missing, and the cast throws if the stored
            // value is not a GridLength, so construction fails in either case.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
            InitializeComponent();
        }

        #region [Data templates]
        private static DataTemplate CreateInkomenTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout();

                var divider = new BoxView
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 0, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // A dynamic resource, rather than a fixed colour, lets the divider pick up a new
                // BorderColor value while the page is shown.
                divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
                container.Children.Add(divider);

                var row = new StackLayout { Orientation = StackOrientation.Horizontal };
                // The row is the single accessible element, and its spoken name comes from
                // A11YInkomen. Both labels are hidden from the accessibility tree, so a screen
                // reader announces one combined name instead of reading each label separately.
                AutomationProperties.SetIsInAccessibleTree(row, true);
                row.SetBinding(AutomationProperties.NameProperty, "A11YInkomen");

                var naamLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 18, 0, 18),
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(naamLabel, false);
                naamLabel.SetBinding(Label.TextProperty, "VolledigeNaam");
                row.Children.Add(naamLabel);

                var inkomenLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 20, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(inkomenLabel, false);
                inkomenLabel.SetBinding(Label.TextProperty, "Inkomen");
                inkomenLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
                row.Children.Add(inkomenLabel);

                container.Children.Add(row);
                return container;
            });
        }

        private static DataTemplate CreateTekstTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout();

                var divider = new BoxView
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 0, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
                container.Children.Add(divider);

                var row = new StackLayout { Orientation = StackOrientation.Horizontal };

                var tekstLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 18, 20, 18),
                    VerticalOptions = LayoutOptions.Center
                };
                // Binding to "." uses the whole list item as the text source, not one of its
                // properties.
                tekstLabel.SetBinding(Label.TextProperty, new Binding("."));
                tekstLabel.SetDynamicResource(VisualElement.StyleProperty, "MultiLineLabel");
                row.Children.Add(tekstLabel);

                container.Children.Add(row);
                return container;
            });
        }
        #endregion
    }
}
