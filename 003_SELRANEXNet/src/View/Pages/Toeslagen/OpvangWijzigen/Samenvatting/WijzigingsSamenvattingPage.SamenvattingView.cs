/*
 * Builds the summary section of the page in code. A thin divider and a padded header block are
 * both bound to ShowSubtitle, so they show or hide together. Below them comes a stack of rows
 * built from Regels. All bindings take their data from whatever BindingContext the returned view
 * inherits.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Samenvatting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WijzigingsSamenvattingPage : ContentPage
	{
        /// <summary>
        /// Returns a new StackLayout on each call, so the caller must place it on the page for the
        /// bindings to find ShowSubtitle, Subtitle and Regels.
        /// </summary>
        private Xamarin.Forms.View CreateSamenvattingView()
        {
            // Zero spacing keeps the divider, header and rows flush against each other.
            var container = new StackLayout { Spacing = 0 };

            var divider = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1
            };
            divider.SetBinding(VisualElement.IsVisibleProperty, "ShowSubtitle");
            // A dynamic resource makes the colour follow BorderColor if that resource is replaced
            // at runtime.
            divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
            container.Children.Add(divider);

            var subtitleBlock = new StackLayout
            {
                Padding = new Thickness(20),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            subtitleBlock.SetBinding(VisualElement.IsVisibleProperty, "ShowSubtitle");
            subtitleBlock.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");

            var subtitle = new Label();
            subtitle.SetBinding(Label.TextProperty, "Subtitle");
            // The "as" cast gives null rather than throwing when the resource is not a Style.
            subtitle.Style = FindStaticResource("HeaderTextStyle") as Style;
            subtitle.HorizontalOptions = LayoutOptions.StartAndExpand;
            subtitle.VerticalOptions = LayoutOptions.Center;
            subtitleBlock.Children.Add(subtitle);
            container.Children.Add(subtitleBlock);

            var regels = new StackLayout();
            // The selector picks a template for each item, so different kinds of rows can render
            // differently in one list.
            BindableLayout.SetItemTemplateSelector(regels, FindStaticResource("SamenvattingTemplateSelector") as DataTemplateSelector);
            regels.SetBinding(BindableLayout.ItemsSourceProperty, "Regels");
            regels.Spacing = 0;
            container.Children.Add(regels);

            return container;
        }
    }
}
