/*
 * Builds in code one entry view for the overview page: a one-pixel border line above a horizontal
 * row holding the name, a small dot indicator, a differences badge and a trailing arrow image.
 * Tapping the row runs the page's AfgenomenOpvangCommand. Its parameter is built by a multi-value
 * converter from three values: BSN from the given child layout, Id from the entry and Toeslagjaar
 * from the page. The dot and the badge are shown or hidden by boolean properties of the entry's
 * binding context. Resources are looked up on the page first and then on the application.
 */
namespace SELRANEX.Net.View.Pages.Toeslagen
{
    using SELRANEX.Net.i18n;
    using SELRANEX.Net.View.Pages.Framework;
    using Xamarin.Forms;

    public partial class KotOverzichtPage : MasterPage
    {
        /// <summary>
        /// The returned layout takes the entry as its binding context from whatever parent it is
        /// added to, while kindLayout only has to carry a BindingContext exposing BSN.
        /// </summary>
        private View CreateActueleInstellingLayout(BindableObject kindLayout)
        {
            // Checks the page's own dictionary with TryGetValue first. The fallback uses the
            // application dictionary's indexer, which throws KeyNotFoundException when the key is
            // in neither dictionary.
            object FindResource(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var value))
                {
                    return value;
                }

                return Application.Current.Resources[key];
            }

            var actueleInstellingLayout = new StackLayout
            {
                StyleId = "ActueleInstellingLayout",
                Spacing = 0
            };
            // Binding to "." copies the inherited context onto this layout explicitly, so the Id
            // binding in the tap parameter can use this layout as its source and read the entry.
            actueleInstellingLayout.SetBinding(BindableObject.BindingContextProperty, ".");

            var border = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // A dynamic resource rather than a fixed colour lets the border follow resource
            // changes at runtime.
            border.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
            actueleInstellingLayout.Children.Add(border);

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The command is read from the page's BindingContext rather than the entry's, because
            // the entry is this row's binding context.
            tapGestureRecognizer.SetBinding(
                TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.AfgenomenOpvangCommand", source: this));
            // The converter receives the values in this order: BSN, Id, Toeslagjaar. Reordering
            // the bindings changes what the converter sees. The cast throws if the resource is not
            // an IMultiValueConverter.
            tapGestureRecognizer.SetBinding(
                TapGestureRecognizer.CommandParameterProperty,
                new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindResource("AfgenomenUrenKooPeriodeInfoConverter"),
                    Bindings =
                    {
                        new Binding("BindingContext.BSN", source: kindLayout),
                        new Binding("BindingContext.Id", source: actueleInstellingLayout),
                        new Binding("BindingContext.Toeslagjaar", source: this)
                    }
                });

            var naamLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 18),
                VerticalOptions = LayoutOptions.Center
            };
            // The converter turns IsUnknownInKlantBeeld into a font family, so the name's style
            // reflects that flag.
            naamLabel.SetBinding(
                Label.FontFamilyProperty,
                new Binding(
                    "IsUnknownInKlantBeeld",
                    converter: (IValueConverter)FindResource("BoolToItalicFontConverter")));
            naamLabel.SetBinding(Label.TextProperty, "Naam");

            // One converter instance serves both inverted bindings on the dot.
            var inverseBoolConverter = (IValueConverter)FindResource("InverseBoolConverter");

            var nieuwIndicator = new BoxView
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = new CornerRadius(5),
                HeightRequest = 10,
                WidthRequest = 10,
                Margin = new Thickness(0, 0, 5, 0)
            };
            Grid.SetColumn(nieuwIndicator, 0);
            // The dot shows only when there are no differences, and its grid shows only when
            // HasNewKooAfgenomenOpvang is true. So it appears for new entries without differences.
            // If both flags are true, the badge shows instead. Accessibility follows visibility.
            nieuwIndicator.SetBinding(
                VisualElement.IsVisibleProperty,
                new Binding("HasDifferencesKooAfgenomenOpvangAndKlantBeeld", converter: inverseBoolConverter));
            nieuwIndicator.SetBinding(
                AutomationProperties.IsInAccessibleTreeProperty,
                new Binding("HasDifferencesKooAfgenomenOpvangAndKlantBeeld", converter: inverseBoolConverter));
            nieuwIndicator.SetDynamicResource(VisualElement.BackgroundColorProperty, "InteractiveColor");

            var nieuwGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children =
                {
                    nieuwIndicator
                }
            };
            // Hiding the grid also hides the dot inside it, whatever the dot's own visibility is.
            nieuwGrid.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, "HasNewKooAfgenomenOpvang");
            nieuwGrid.SetBinding(VisualElement.IsVisibleProperty, "HasNewKooAfgenomenOpvang");

            var verschillenLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)FindResource("LightTextColor"),
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(7, 2),
                Text = (string)new TranslateExtension { Text = "LA278" }.ProvideValue(null),
                VerticalOptions = LayoutOptions.Center
            };

            var verschillenFrame = new Frame
            {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                CornerRadius = 10,
                Margin = new Thickness(0, 0, 5, 0),
                Content = verschillenLabel
            };
            Grid.SetColumn(verschillenFrame, 0);
            verschillenFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "InteractiveColor");

            var verschillenGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children =
                {
                    verschillenFrame
                }
            };
            // The badge and its accessibility entry appear exactly when the dot's bindings hide
            // it.
            verschillenGrid.SetBinding(VisualElement.IsVisibleProperty, "HasDifferencesKooAfgenomenOpvangAndKlantBeeld");
            verschillenGrid.SetBinding(
                AutomationProperties.IsInAccessibleTreeProperty,
                "HasDifferencesKooAfgenomenOpvangAndKlantBeeld");

            var volgendeImage = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 20, 0),
                Source = "icon_next_grey.png"
            };
            // The arrow is only decorative, so it is kept out of the accessibility tree.
            AutomationProperties.SetIsInAccessibleTree(volgendeImage, false);

            // The tap recognizer sits on the whole row, so a tap anywhere on the name, the
            // indicators or the arrow fires the command, but a tap on the border line does not.
            var rij = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                GestureRecognizers =
                {
                    tapGestureRecognizer
                },
                Children =
                {
                    naamLabel,
                    nieuwGrid,
                    verschillenGrid,
                    volgendeImage
                }
            };
            actueleInstellingLayout.Children.Add(rij);

            return actueleInstellingLayout;
        }
    }
}
