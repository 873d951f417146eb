/*
 * Builds the data template for an info block in a list: a themed container holds a margined frame
 * with an info icon, a bold title and a message, followed by a one-unit divider. The title and
 * message bind to InfoBlokTitle and InfoBlokMessage on each item, and IsLastListItem picks the
 * divider's margin. FindStaticResource supplies fonts and styles, looking first in the page's
 * resources and then in the application's.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Samenvatting
{
	public partial class WijzigingsSamenvattingPage : ContentPage
	{
		private DataTemplate CreateInfoBlokTemplate()
		{
			// The factory runs once for each templated item, so every item gets its own views and
			// bindings.
			return new DataTemplate(() =>
			{
				var container = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Vertical
				};
				// Dynamic resources follow later changes to the resource dictionaries, for example
				// a theme switch, unlike the static lookups below.
				container.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");

				var outerLayout = new StackLayout
				{
					Margin = new Thickness(20d, 15d),
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};

				var infoFrame = new Frame
				{
					CornerRadius = 0f,
					HasShadow = false
				};
				infoFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "InfoBackgroundColor");

				var frameContent = new StackLayout
				{
					Spacing = 10d,
					Padding = new Thickness(15d)
				};

				var infoRow = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 10d
				};

				var infoIcon = new Image
				{
					Margin = new Thickness(0d),
					Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("icon_info.png"),
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.Start
				};
				// The icon is only decoration, so screen readers skip it and read just the two
				// labels.
				AutomationProperties.SetIsInAccessibleTree(infoIcon, false);
				infoRow.Children.Add(infoIcon);

				var textLayout = new StackLayout
				{
					Spacing = 0d
				};

				var titleLabel = new Label
				{
					FontFamily = (string)FindStaticResource("BoldFont"),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				titleLabel.SetBinding(Label.TextProperty, "InfoBlokTitle");
				// The FontFamily set above is a local value, which takes precedence over any font
				// the style sets.
				titleLabel.Style = (Style)FindStaticResource("MultiLineLabel");
				textLayout.Children.Add(titleLabel);

				var messageLabel = new Label();
				messageLabel.SetBinding(Label.TextProperty, "InfoBlokMessage");
				messageLabel.VerticalOptions = LayoutOptions.FillAndExpand;
				messageLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
				messageLabel.LineHeight = 1.3;
				messageLabel.Style = (Style)FindStaticResource("MultiLineLabel");
				textLayout.Children.Add(messageLabel);

				infoRow.Children.Add(textLayout);
				frameContent.Children.Add(infoRow);
				infoFrame.Content = frameContent;
				outerLayout.Children.Add(infoFrame);
				container.Children.Add(outerLayout);

				var divider = new BoxView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 1d
				};
				divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");

				// For "False" the divider is inset 20 units on the left, matching the block's
				// horizontal margin; for "True" the margin is zero, so the divider spans the full
				// width.
				var notLastTrigger = new DataTrigger(typeof(BoxView))
				{
					Binding = new Binding("IsLastListItem"),
					Value = "False"
				};
				notLastTrigger.Setters.Add(new Setter
				{
					Property = Xamarin.Forms.View.MarginProperty,
					Value = new Thickness(20d, 0d, 0d, 0d)
				});
				divider.Triggers.Add(notLastTrigger);

				var lastTrigger = new DataTrigger(typeof(BoxView))
				{
					Binding = new Binding("IsLastListItem"),
					Value = "True"
				};
				lastTrigger.Setters.Add(new Setter
				{
					Property = Xamarin.Forms.View.MarginProperty,
					Value = new Thickness(0d)
				});
				divider.Triggers.Add(lastTrigger);

				container.Children.Add(divider);
				return container;
			});
		}

		private object FindStaticResource(string key)
		{
			// Page resources override application resources with the same key; with no match
			// anywhere the result is null, and the casts above then pass null on.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
