/*
 * Builds, in code, the visual tree for one item: a horizontal label-and-value row, a warning block
 * with icon, title and message, and a thin separator, all bound to properties of the item's
 * binding context. FindResource looks up styles and the bold font once, checking the page's own
 * resources before the application's. Background colors are attached as dynamic resources, so they
 * follow later changes to those resource keys. Each call to LoadDataTemplate creates a new set of
 * controls and returns a new root.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Samenvatting
{
    public partial class WijzigingsSamenvattingPage : ContentPage
    {
        /// <summary>
        /// Looks in the page's own resources first, so a page-level entry overrides an
        /// application-wide entry with the same key.
        /// </summary>
        object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Falls back to the application dictionary, whose indexer throws KeyNotFoundException
            // if the key is absent there as well.
            return Application.Current.Resources[key];
        }

        object LoadDataTemplate()
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("MultiLineLabel")
            };
            // Binding paths here and below resolve against the BindingContext the root receives,
            // not against the page.
            label.SetBinding(Label.TextProperty, "Label");
            // Both text labels are hidden from screen readers because the row below is exposed as
            // a single accessible element instead.
            AutomationProperties.SetIsInAccessibleTree(label, false);

            var waarde = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("MultiLineLabel")
            };
            waarde.SetBinding(Label.TextProperty, "Waarde");
            AutomationProperties.SetIsInAccessibleTree(waarde, false);

            // The bottom margin of 15 separates the row from the warning block under it.
            var row = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 15),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    label,
                    waarde
                }
            };
            AutomationProperties.SetIsInAccessibleTree(row, true);
            // Screen readers announce the row by its A11yLabel value rather than reading the label
            // and value separately.
            row.SetBinding(AutomationProperties.NameProperty, "A11yLabel");

            var warningIcon = new Image
            {
                Margin = new Thickness(0),
                Source = "icon_warning.png",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };
            // The icon is decorative, and the bound title and message carry the warning text.
            AutomationProperties.SetIsInAccessibleTree(warningIcon, false);

            var infoTitle = new Label
            {
                FontFamily = (string)FindResource("BoldFont"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            infoTitle.SetBinding(Label.TextProperty, "InfoBlokTitle");

            var infoMessage = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineHeight = 1.3
            };
            infoMessage.SetBinding(Label.TextProperty, "InfoBlokMessage");

            var warningFrame = new Frame
            {
                CornerRadius = 0,
                HasShadow = false,
                Content = new StackLayout
                {
                    Spacing = 10,
                    Padding = new Thickness(15),
                    Children =
                    {
                        new StackLayout
                        {
                            // Puts the icon beside a vertical stack of title and message, with 10
                            // units between them.
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 10,
                            Children =
                            {
                                warningIcon,
                                new StackLayout
                                {
                                    Spacing = 0,
                                    Children =
                                    {
                                        infoTitle,
                                        infoMessage
                                    }
                                }
                            }
                        }
                    }
                }
            };
            // A dynamic resource, unlike a FindResource lookup, is re-applied when the resource
            // behind the key changes.
            warningFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "WarningBackgroundColor");

            var separator = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                Triggers =
                {
                    new DataTrigger(typeof(BoxView))
                    {
                        // The two triggers choose the separator margin from IsLastListItem: any
                        // item not marked last gets a left inset of 20, and the last item gets
                        // none.
                        Binding = new Binding("IsLastListItem"),
                        Value = "False",
                        Setters =
                        {
                            new Setter
                            {
                                // The inset of 20 matches the inner content margin of 20, so
                                // separators between items line up with the text. Only the
                                // separator under the last item spans the full width.
                                Property = Xamarin.Forms.View.MarginProperty,
                                Value = new Thickness(20, 0, 0, 0)
                            }
                        }
                    },
                    new DataTrigger(typeof(BoxView))
                    {
                        Binding = new Binding("IsLastListItem"),
                        Value = "True",
                        Setters =
                        {
                            new Setter
                            {
                                Property = Xamarin.Forms.View.MarginProperty,
                                Value = new Thickness(0)
                            }
                        }
                    }
                }
            };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");

            var root = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new StackLayout
                    {
                        // The margin is 20 horizontally and 15 vertically. The separator sits
                        // outside this stack, so this margin does not apply to it.
                        Margin = new Thickness(20, 15),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            row,
                            warningFrame
                        }
                    },
                    separator
                }
            };
            // The root background is also dynamic, so the whole item follows changes to the
            // BlockBackgroundColor resource.
            root.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");

            return root;
        }
    }
}
