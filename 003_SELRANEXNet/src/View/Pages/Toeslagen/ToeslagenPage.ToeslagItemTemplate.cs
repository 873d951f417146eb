using SELRANEX.Net.Helpers;
using SELRANEX.Net.View.Effects;
using SELRANEX.Net.View.Pages.Framework;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToeslagenPage : MasterPage
    {
        public ToeslagenPage()
        {
            InitWithViewModel(Rainbows.HouseGestureHelper, Rainbows.Household);

            NavigationButton.IsVisible = false;
            // I want this a like a popup, instead of using the title bar
            SetNavigationBarIsVisible(false);

            // Must run before the list view and the Resources lookup below: both come from the
            // XAML and are unset until it loads.
            InitializeComponent();

            ToeslagListView.ItemTemplate = CreateToeslagItemTemplate();

            // Item1 is the list items, Item2 the header values and Item3 the two footer label
            // lists. The lookup throws if "ToeslagenConverter" is missing, and the cast throws if
            // it is another converter type.
            var tuple = ((MultiValueConverters.IconTextConverter)Resources["ToeslagenConverter"]).Convert(Rainbows.HouseGestureHelper.SelectedHousehold);
            ToeslagListView.ItemsSource = tuple.Item1;
            AddButtonsToHeader(tuple.Item2);
            AddAdditionBibliographyToFooter(tuple.Item3);

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not just once like the constructor settings.
            NavigationButton.Opacity = 0;
        }

        /// <summary>
        /// Builds the item layout: a divider line above a row with the name and an info button.
        /// Tapping the row executes the page's InfoCommand with the item as parameter.
        /// </summary>
        private DataTemplate CreateToeslagItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemStackLayout = new StackLayout
                {
                    Spacing = 0
                };

                var divider = new BoxView
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // A dynamic resource, so the divider follows later changes to "BorderColor".
                divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
                itemStackLayout.Children.Add(divider);

                var rowStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var tapRecognizer = new TapGestureRecognizer();
                // Inside the template the BindingContext is the item, so the command is read from
                // the page's BindingContext instead; "." passes the tapped item itself as the
                // parameter.
                tapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.InfoCommand", source: this));
                tapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                rowStackLayout.GestureRecognizers.Add(tapRecognizer);

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(0, 18),
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetDynamicResource(Label.FontFamilyProperty, "RegularFont");
                nameLabel.SetBinding(Label.TextProperty, "Naam");
                rowStackLayout.Children.Add(nameLabel);

                var infoImage = new Image
                {
                    Margin = new Thickness(0, 0, 20, 0),
                    Source = "button_info.png",
                    VerticalOptions = LayoutOptions.Center
                };
                // The tap is handled by the whole row; the image only gives screen readers a
                // per-item name and a button trait.
                infoImage.SetBinding(AutomationProperties.NameProperty, "A11yMeerInfoNaam");
                infoImage.SetValue(Accessibility.AccessibilityTraitsProperty, Accessibility.AccessibilityTrait.Button);
                infoImage.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                rowStackLayout.Children.Add(infoImage);

                itemStackLayout.Children.Add(rowStackLayout);

                return itemStackLayout;
            });
        }

        /// <summary>
        /// A huis can contain multiple zorginstellingen (onderdelen), each zorginstelling can have unique information.
        /// The information equaly applies to all doelgroepregelings. Adds the unique information to the page.
        /// This implementation replaces the page's header "Selectie" with the zorginstelling naam of a zorginstelling.
        /// </summary>
        private void AddButtonsToHeader(Dictionary<string, object> header)
        {
            if (header.Count > 0)
            {
                var label = new Label
                {
                    Text= header["Titel"]?.ToString(),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    HeightRequest = 30,
                    FontFamily = (string)Application.Current.Resources["RegularFont"]
                };

                // Placed in cell (0,0) of the navigation bar grid, alongside what is already
                // there.
                this.NavigationBarGrid.Children.Add(label, 0, 0);
            }
        }

        /// <summary>
        /// A huis can contain multiple zorginstellingen (onderdelen), each zorginstelling can have unique information.
        /// The information equaly applies to all doelgroepregelings. Adds the unique information to the page.
        /// If a zorginstelling has unique information it shows this information in the page's footer.
        /// </summary>
        private void AddAdditionBibliographyToFooter(Tuple<List<Label>,List<Label>> footerBorder)
        {
            if(footerBorder.Item1.Count > 0)
            {
                foreach (Label label in footerBorder.Item1)
                {
                    ToeslagenOnderdeelStackLayout.Children.Add(label);
                }
            }

            // The conditional section only becomes visible when there are labels for it; otherwise
            // it keeps its XAML visibility.
            if (footerBorder.Item2.Count > 0 )
            {
                ConditionalBibliographyStackLayout.IsVisible = true;

                foreach (Label label in footerBorder.Item2)
                {
                    ToeslagenBorderStackLayout.Children.Add(label);
                }
            }
        }
    }
}
