/*
 * Builds the item template for a selector list on this page. Each item becomes a horizontal row
 * with a radio-style image and a word-wrapped label bound to the item's "Naam". Two data triggers
 * on the item's "Selected" value switch the image source. The row gives screen readers one name
 * from "A11YText" and hides its children from them.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit
{
	public partial class EditStep2Page : MasterPage
    {
        private DataTemplate CreateSelectorItemTemplate()
        {
            // The factory runs for each item the list realizes, so every row gets its own views
            // and triggers.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Margin = new Thickness(0, 18),
                    Spacing = 16,
                    Orientation = StackOrientation.Horizontal,
                    Style = FindStyle("SelectorCollectionView")
                };
                layout.SetBinding(AutomationProperties.NameProperty, new Binding("A11YText"));
                // The row is the only accessible element, so the reader announces A11YText once
                // instead of reading the image and label separately.
                AutomationProperties.SetIsInAccessibleTree(layout, true);

                // The image has no default Source, so it shows nothing when Selected matches
                // neither trigger value.
                var image = new Image { VerticalOptions = LayoutOptions.Center };
                AutomationProperties.SetIsInAccessibleTree(image, false);

                var selectedTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("Selected"),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = Image.SourceProperty,
                    Value = ImageSource.FromFile("icon_radio_checked_disabled")
                });
                image.Triggers.Add(selectedTrigger);

                var unselectedTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("Selected"),
                    Value = "False"
                };
                unselectedTrigger.Setters.Add(new Setter
                {
                    Property = Image.SourceProperty,
                    Value = ImageSource.FromFile("icon_radio_unchecked")
                });
                image.Triggers.Add(unselectedTrigger);

                layout.Children.Add(image);

                var label = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                label.SetBinding(Label.TextProperty, new Binding("Naam"));
                AutomationProperties.SetIsInAccessibleTree(label, false);

                layout.Children.Add(label);

                return layout;
            });
        }
    }
}
