/*
 * Builds in code the display block for one child in a bound list: a header with photo and name,
 * then sections chosen by bindings for no current childcare, current childcare without the pilot,
 * or with it, and finally a change or new-childcare button. Relative bindings resolve against the
 * child item, while commands, page-wide flags and labels are read through root's BindingContext.
 * FindResource supplies styles and converters from the page first and the application second, and
 * Translate fills static button texts. Each call registers the block's named elements in a fresh
 * name scope.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELRANEX.Net.View.Controls;
using SELRANEX.Net.View.Controls.Buttons;
using SELRANEX.Net.i18n;
using SELRANEX.Net.View.Effects;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToeslagenPage : Framework.MasterPage
    {
        private sealed partial class KindTemplate
        {
            /// <summary>
            /// Each call builds a new, independent tree and returns its outer StackLayout, so the
            /// method can serve as a DataTemplate factory, the same way the nested item templates
            /// below are passed.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // FindResource returns null when the key exists in neither dictionary; the cast
                // then yields null and the bindings below get no converter.
                var inverseBoolConverter = (IValueConverter)FindResource("InverseBoolConverter");

                // Block per child
                var kindLayout = new StackLayout { Spacing = 0d };
                // Binding "." makes the child item itself the block's context, so paths such as
                // HasFoto, VolledigeNaam and KotGehadDitJaar resolve against the child, while
                // bindings with source root bypass it.
                kindLayout.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
                // A dynamic resource follows later changes to BlockBackgroundColor, unlike the
                // values read once through FindResource.
                kindLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");

                var headerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                headerLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");

                // Photo of the child, tap to change it
                var fotoLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start
                };
                // The container is exposed to screen readers as one element named by
                // A11YWijzigFoto with a button trait, so the photo and edit icon inside it read as
                // a single control.
                AutomationProperties.SetIsInAccessibleTree(fotoLayout, true);
                fotoLayout.SetBinding(AutomationProperties.NameProperty, new Binding("A11YWijzigFoto"));
                fotoLayout.SetValue(Accessibility.AccessibilityTraitsProperty, Accessibility.AccessibilityTrait.Button);
                var fotoTap = new TapGestureRecognizer();
                // With source root, the path is resolved on the page's BindingContext, so
                // FotoCommand lives there; the parameter "." hands the command the child item
                // whose photo was tapped.
                fotoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.FotoCommand", source: root));
                fotoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                fotoLayout.GestureRecognizers.Add(fotoTap);

                // The negative right margin of -5 pulls the next element 5 units closer to the
                // icon.
                var editImage = new Image
                {
                    Source = "button_edit.png",
                    Margin = new Thickness(15d, 15d, -5d, 15d),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Aspect = Aspect.AspectFit
                };
                // Through the inverting converter the edit icon shows only when HasFoto is false,
                // while fotoImage binds HasFoto directly, so the two images show for opposite
                // values.
                editImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasFoto", converter: inverseBoolConverter));
                fotoLayout.Children.Add(editImage);

                // The ellipse centred at (20,20) with both radii 20 exactly fills the 40 by 40
                // request, so the photo is cut to a circle; changing the size needs the clip
                // changed with it.
                var fotoImage = new Image
                {
                    WidthRequest = 40d,
                    HeightRequest = 40d,
                    Margin = new Thickness(20d, 15d, 0d, 15d),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Aspect = Aspect.AspectFill,
                    Clip = new Xamarin.Forms.Shapes.EllipseGeometry
                    {
                        Center = new Point(20d, 20d),
                        RadiusX = 20d,
                        RadiusY = 20d
                    }
                };
                fotoImage.SetBinding(Image.SourceProperty, new Binding("Foto"));
                fotoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasFoto"));
                fotoLayout.Children.Add(fotoImage);
                headerLayout.Children.Add(fotoLayout);

                // Name and BSN of the child
                var naamGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5d, 15d, 20d, 15d),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                // The grid is read as one header named A11YVolledigeNaam; its two labels are taken
                // out of the accessible tree below so the name is not read twice.
                AutomationProperties.SetIsInAccessibleTree(naamGrid, true);
                naamGrid.SetBinding(AutomationProperties.NameProperty, new Binding("A11YVolledigeNaam"));
                naamGrid.SetValue(Accessibility.AccessibilityTraitsProperty, Accessibility.AccessibilityTrait.Header);

                var kindNaam = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.Start,
                    Style = (Style)FindResource("HeaderTextStyle"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Column 0 is a star column that takes the width left after the auto-sized BSN
                // column, so a long name wraps instead of pushing the BSN off screen.
                Grid.SetColumn(kindNaam, 0);
                AutomationProperties.SetIsInAccessibleTree(kindNaam, false);
                kindNaam.SetBinding(Label.TextProperty, new Binding("VolledigeNaam"));
                naamGrid.Children.Add(kindNaam);

                var kindBsn = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = (Style)FindResource("FadedText"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(kindBsn, 1);
                AutomationProperties.SetIsInAccessibleTree(kindBsn, false);
                // StarredBSN is shown as bound; no masking happens here.
                kindBsn.SetBinding(Label.TextProperty, new Binding("StarredBSN"));
                naamGrid.Children.Add(kindBsn);

                headerLayout.Children.Add(naamGrid);
                kindLayout.Children.Add(headerLayout);

                // No current childcare
                var geenKotLayout = new StackLayout
                {
                    Margin = new Thickness(20d, 0d, 0d, 0d),
                    Spacing = 0d
                };
                // Visibility and accessibility use the same flag, so when hidden the section is
                // also gone for screen readers, which read it by the same text the label shows.
                geenKotLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("GeenActueleKot"));
                geenKotLayout.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("GeenActueleKot"));
                geenKotLayout.SetBinding(AutomationProperties.NameProperty, new Binding("GeenActueleKotTekst"));

                var geenKotLijn = new BoxView
                {
                    HeightRequest = 1d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0d),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                geenKotLijn.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
                geenKotLayout.Children.Add(geenKotLijn);

                var geenKotLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(0d, 18d),
                    VerticalOptions = LayoutOptions.Center
                };
                // The italic font is a dynamic resource, so it follows runtime changes to
                // ItalicFont.
                geenKotLabel.SetDynamicResource(Label.FontFamilyProperty, "ItalicFont");
                AutomationProperties.SetIsInAccessibleTree(geenKotLabel, false);
                geenKotLabel.SetBinding(Label.TextProperty, new Binding("GeenActueleKotTekst"));
                geenKotLayout.Children.Add(geenKotLabel);
                kindLayout.Children.Add(geenKotLayout);

                // Current childcare without the pilot
                var kotLayout = new StackLayout { Spacing = 0d };
                // With the inverter this section shows only when the page's IsMpoPilotEnabled is
                // false; pilotLayout binds the same flag without it, so the two sections show for
                // opposite values.
                kotLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsMpoPilotEnabled", converter: inverseBoolConverter, source: root));
                kotLayout.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("BindingContext.IsMpoPilotEnabled", converter: inverseBoolConverter, source: root));

                var instellingenLayout = new StackLayout
                {
                    Margin = new Thickness(20d, 0d, 0d, 0d),
                    Spacing = 0d
                };
                // The list appears only when HeeftActueleKot is true, and gets one template
                // instance per item of ActueleInstellingen.
                instellingenLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HeeftActueleKot"));
                instellingenLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ActueleInstellingen"));
                // The nested item template receives the same parentValues and root, so its own
                // bindings and resource lookups can reach the page.
                BindableLayout.SetItemTemplate(instellingenLayout, new DataTemplate(new mn { parentValues = parentValues, root = root }.LoadDataTemplate));
                kotLayout.Children.Add(instellingenLayout);

                var overzichtLijn = new BoxView
                {
                    HeightRequest = 1d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20d, 0d, 0d, 0d),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                overzichtLijn.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
                // The separator and the overview link below both bind KotGehadDitJaar, so they
                // appear and disappear together.
                overzichtLijn.SetBinding(VisualElement.IsVisibleProperty, new Binding("KotGehadDitJaar"));
                kotLayout.Children.Add(overzichtLijn);

                // Link to the monthly overview
                var overzichtLayout = new StackLayout
                {
                    Margin = new Thickness(0d),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0d
                };
                // The accessible name and the label text come from the page's MaandoverzichtLabel,
                // so every child shows the same text; only the command parameter differs per
                // child.
                overzichtLayout.SetBinding(AutomationProperties.NameProperty, new Binding("BindingContext.MaandoverzichtLabel", source: root));
                overzichtLayout.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("KotGehadDitJaar"));
                overzichtLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("KotGehadDitJaar"));
                overzichtLayout.SetValue(Accessibility.AccessibilityTraitsProperty, Accessibility.AccessibilityTrait.Button);
                var jaaroverzichtTap = new TapGestureRecognizer();
                jaaroverzichtTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.JaaroverzichtCommand", source: root));
                // The parameter "." tells JaaroverzichtCommand which child's overview to open.
                jaaroverzichtTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                overzichtLayout.GestureRecognizers.Add(jaaroverzichtTap);

                // BoldFont is read once here as a string, so unlike ItalicFont above it does not
                // follow a later change of the resource; a missing key gives a null font family.
                var overzichtLabel = new Label
                {
                    FontFamily = (string)FindResource("BoldFont"),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(20d, 18d, 0d, 18d),
                    VerticalOptions = LayoutOptions.Center
                };
                // The label and arrow are hidden from screen readers because the tappable row
                // already carries the name and button trait.
                AutomationProperties.SetIsInAccessibleTree(overzichtLabel, false);
                overzichtLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.MaandoverzichtLabel", source: root));
                overzichtLayout.Children.Add(overzichtLabel);

                var overzichtImage = new Image
                {
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(20d, 0d, 20d, 0d),
                    Source = "icon_next_grey.png"
                };
                AutomationProperties.SetIsInAccessibleTree(overzichtImage, false);
                overzichtLayout.Children.Add(overzichtImage);

                kotLayout.Children.Add(overzichtLayout);
                kindLayout.Children.Add(kotLayout);

                // Current childcare with the pilot
                var pilotLayout = new StackLayout { Spacing = 0d };
                pilotLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsMpoPilotEnabled", source: root));
                pilotLayout.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("BindingContext.IsMpoPilotEnabled", source: root));

                var pilotInstellingenLayout = new StackLayout
                {
                    Margin = new Thickness(20d, 0d, 0d, 0d),
                    Spacing = 0d
                };
                pilotInstellingenLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HeeftActueleKot"));
                pilotInstellingenLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ActueleInstellingen"));
                // Same visibility flag and item source as the non-pilot list; only the item
                // template differs.
                BindableLayout.SetItemTemplate(pilotInstellingenLayout, new DataTemplate(new mo { parentValues = parentValues, root = root }.LoadDataTemplate));
                pilotLayout.Children.Add(pilotInstellingenLayout);
                kindLayout.Children.Add(pilotLayout);

                // The bottom separator is always shown, whichever section above is visible.
                var onderLijn = new BoxView
                {
                    HeightRequest = 1d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0d),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                onderLijn.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
                kindLayout.Children.Add(onderLijn);

                // Change childcare
                var wijzigButton = new MinSizeButton
                {
                    Text = Translate("KN014"),
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0d, 15d, 20d, 15d),
                    Style = (Style)FindResource("SecondaryButton")
                };
                // This button shows when KotGehadDitJaar is true and the one below when
                // GeenKotGehadDitJaar is true; both run the page's WijzigOpvang with the child as
                // parameter, so the command receives the same item from either button.
                wijzigButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("KotGehadDitJaar"));
                wijzigButton.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("KotGehadDitJaar"));
                wijzigButton.SetBinding(AutomationProperties.NameProperty, new Binding("A11YOpvangWijzigen"));
                wijzigButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.WijzigOpvang", source: root));
                wijzigButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                kindLayout.Children.Add(wijzigButton);

                // New childcare
                var nieuwButton = new MinSizeButton
                {
                    Text = Translate("KN021"),
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0d, 15d, 20d, 15d),
                    Style = (Style)FindResource("SecondaryButton")
                };
                nieuwButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("GeenKotGehadDitJaar"));
                nieuwButton.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("GeenKotGehadDitJaar"));
                nieuwButton.SetBinding(AutomationProperties.NameProperty, new Binding("A11YNieuweOpvang"));
                nieuwButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.WijzigOpvang", source: root));
                nieuwButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                kindLayout.Children.Add(nieuwButton);

                // A new name scope per call lets every child's block register the same names
                // without colliding with the other blocks.
                var nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(kindLayout, nameScope);
                RegisterName(nameScope, "KindLayout", kindLayout);
                RegisterName(nameScope, "KindNaam", kindNaam);
                RegisterName(nameScope, "KindBsn", kindBsn);
                // The tap recognizer is registered too, so it can be looked up by name like the
                // visual elements.
                RegisterName(nameScope, "JaaroverzichtID", jaaroverzichtTap);

                return kindLayout;
            }

            /// <summary>
            /// Looks in root's resources first and the application's second, so a page key shadows
            /// an application key of the same name; returns null if neither has it.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                // When root is not a VisualElement, page is null and the lookup goes straight to
                // the application resources.
                var page = root as VisualElement;
                if (page?.Resources != null && page.Resources.TryGetValue(key, out value))
                    return value;
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }

            private static string Translate(string key)
            {
                // The key, such as "KN014", is resolved by the extension with a null service
                // provider, and the result is cast to string.
                return (string)new TranslateExtension { Text = key }.ProvideValue(null);
            }

            private static void RegisterName(Xamarin.Forms.Internals.INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                // An already set StyleId is kept; only an unset one takes the registered name.
                if (element.StyleId == null)
                    element.StyleId = name;
            }
        }
    }
}
