/*
 * Builds, in code, the row template for each current setting of a child on the allowances page.
 * Each row holds a separator, the setting's name, an optional indicator and a chevron. Tapping the
 * row runs the page's AfgenomenOpvangCommand with a parameter that a multi-value converter builds
 * from three values: the BSN from the view passed in as kindLayout, the row item's Id and the
 * page's Toeslagjaar. Converters and colours are looked up first in the page's resources and then
 * in the application's resources.
 */
using SELRANEX.Net.Interfaces;
using SELRANEX.Net.Model.DummyData;
using SELRANEX.Net.ViewModels;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.Proeven;
using SELRANEX.Net.i18n;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel.DataAnnotations;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToeslagenPage : MasterPage
    {
        public ToeslagenPage()
        {
            // Loads the XAML part of the page, so the page's own Resources can be used by
            // FindStaticResource after this call.
            InitializeComponent();
        }

        /// <summary>
        /// Each time the template is used, it builds a new row. Every row made from this template
        /// shares the same kindLayout, so all of them read BSN from that one view's context.
        /// </summary>
        private DataTemplate CreateActueleInstellingTemplate(Xamarin.Forms.View kindLayout)
        {
            return new DataTemplate(() => CreateActueleInstellingLayout(kindLayout));
        }

        private Xamarin.Forms.View CreateActueleInstellingLayout(Xamarin.Forms.View kindLayout)
        {
            var actueleInstellingLayout = new StackLayout
            {
                StyleId = "ActueleInstellingLayout",
                Spacing = 0
            };
            // Binds the row's context to the item itself, so the Id binding further down can use
            // this layout as its source.
            actueleInstellingLayout.SetBinding(BindingContextProperty, ".");

            var separator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // A dynamic resource, so the separator colour follows later changes to BorderColor.
            separator.SetDynamicResource(BackgroundColorProperty, "BorderColor");
            actueleInstellingLayout.Children.Add(separator);

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The command is bound through the page rather than the row item, so it is found on
            // the page's BindingContext.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.AfgenomenOpvangCommand", source: this));
            // The parameter is rebuilt by the converter whenever BSN, Id or Toeslagjaar changes.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindStaticResource("AfgenomenUrenKooPeriodeInfoConverter"),
                Bindings =
                {
                    new Binding("BindingContext.BSN", source: kindLayout),
                    new Binding("BindingContext.Id", source: actueleInstellingLayout),
                    new Binding("BindingContext.Toeslagjaar", source: this)
                }
            });
            rowLayout.GestureRecognizers.Add(tapGestureRecognizer);

            var naamLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 18),
                VerticalOptions = LayoutOptions.Center
            };
            // The converter turns IsUnknownInKlantBeeld into a font family, which is how unknown
            // items get their italic style.
            naamLabel.SetBinding(Label.FontFamilyProperty, new Binding("IsUnknownInKlantBeeld", converter: (IValueConverter)FindStaticResource("BoolToItalicFontConverter")));
            naamLabel.SetBinding(Label.TextProperty, "Naam");
            rowLayout.Children.Add(naamLabel);

            var nieuwGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto } }
            };
            // The outer grid is shown only when HasNewKooAfgenomenOpvang is true. The dot inside
            // it then decides whether anything is actually drawn.
            nieuwGrid.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, "HasNewKooAfgenomenOpvang");
            nieuwGrid.SetBinding(IsVisibleProperty, "HasNewKooAfgenomenOpvang");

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
            // The dot is shown only when there are no differences. For example, new = true and
            // differences = false shows the dot. New = true and differences = true hides the dot
            // and shows the badge below instead.
            nieuwIndicator.SetBinding(IsVisibleProperty, new Binding("HasDifferencesKooAfgenomenOpvangAndKlantBeeld", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
            nieuwIndicator.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("HasDifferencesKooAfgenomenOpvangAndKlantBeeld", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
            nieuwIndicator.SetDynamicResource(BackgroundColorProperty, "InteractiveColor");
            nieuwGrid.Children.Add(nieuwIndicator);
            rowLayout.Children.Add(nieuwGrid);

            var verschilGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto } }
            };
            // The badge depends only on the differences flag, so it can appear even when
            // HasNewKooAfgenomenOpvang is false.
            verschilGrid.SetBinding(IsVisibleProperty, "HasDifferencesKooAfgenomenOpvangAndKlantBeeld");
            verschilGrid.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, "HasDifferencesKooAfgenomenOpvangAndKlantBeeld");

            var verschilFrame = new Frame
            {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                CornerRadius = 10f,
                Margin = new Thickness(0, 0, 5, 0)
            };
            Grid.SetColumn(verschilFrame, 0);
            verschilFrame.SetDynamicResource(BackgroundColorProperty, "InteractiveColor");

            // The text comes from the translation extension, called without a service provider. It
            // is assigned once when the row is built and is not bound.
            var verschilLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)FindStaticResource("LightTextColor"),
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(7, 2),
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = "LA278" }).ProvideValue(null),
                VerticalOptions = LayoutOptions.Center
            };
            verschilFrame.Content = verschilLabel;
            verschilGrid.Children.Add(verschilFrame);
            rowLayout.Children.Add(verschilGrid);

            var nextImage = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 20, 0),
                Source = "icon_next_grey.png"
            };
            // Kept out of the accessibility tree, so screen readers skip the chevron.
            nextImage.SetValue(AutomationProperties.IsInAccessibleTreeProperty, (bool?)false);
            rowLayout.Children.Add(nextImage);

            actueleInstellingLayout.Children.Add(rowLayout);
            return actueleInstellingLayout;
        }

        /// <summary>
        /// Looks in the page's dictionary first, then in the application's. The indexer on the
        /// application dictionary throws KeyNotFoundException if the key is in neither. The callers
        /// cast the result directly, so a value of the wrong type fails at that cast.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
