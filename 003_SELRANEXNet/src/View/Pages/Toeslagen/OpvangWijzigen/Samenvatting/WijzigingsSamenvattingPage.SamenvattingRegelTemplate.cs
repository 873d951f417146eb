/*
 * Sets up the change summary page: once the markup is loaded, it takes the template selector from
 * the page resources, gives it a template for each kind of row, and then sets the item template
 * for the changes layout. The summary row built here is a divider, a two-column label and value
 * grid, and a second divider. Its styles come from a lookup that tries the page resources before
 * the application's.
 */
using SELRANEX.Net.View.Templating;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Samenvatting
{
	public partial class WijzigingsSamenvattingPage : ContentPage
	{
        public WijzigingsSamenvattingPage()
		{
			// This must run first because the selector is read from Resources, which the markup
			// fills; a missing key throws KeyNotFoundException and a wrong type throws
			// InvalidCastException.
			InitializeComponent();

			// The rows of a change and the changes themselves are built by the templates in code.
			var selector = (SamenvattingTemplateSelector)Resources["SamenvattingTemplateSelector"];
			selector.FirstItemTemplate = CreateSamenvattingRegelTemplate();
			selector.DefaultItemTemplate = CreateWijzigingRegelTemplate();
			selector.ValueOnlyTemplate = new DataTemplate(new SamenvattingItemTemplate().LoadDataTemplate);
			selector.InfoItemTemplate = CreateInfoBlokTemplate();
			selector.WarningWithLabelItemTemplate = new DataTemplate(LoadDataTemplate);
			BindableLayout.SetItemTemplate(WijzigingenLayout, new DataTemplate(CreateSamenvattingView));
		}

		// Template for one summary row: a label and its value between two divider lines.
		private DataTemplate CreateSamenvattingRegelTemplate()
		{
			// DataTemplate calls this function for every item it renders, so each row gets its own
			// new controls.
			return new DataTemplate(() =>
			{
				var regel = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Vertical
				};
				regel.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");

				// The 20-unit left margin matches the grid's 20-unit side margin, so the lines
				// start where the text starts.
				var bovenLijn = new BoxView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 1d,
					Margin = new Thickness(20d, 0d, 0d, 0d)
				};
				bovenLijn.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
				regel.Children.Add(bovenLijn);

				var grid = new Grid
				{
					Margin = new Thickness(20d, 15d),
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// Only the grid is exposed to screen readers, named through A11yLabel; both labels
				// are hidden below, so the row is read once.
				AutomationProperties.SetIsInAccessibleTree(grid, true);
				grid.SetBinding(AutomationProperties.NameProperty, "A11yLabel");
				// The 1* and 2* widths split the grid one third to two thirds: a 340-wide row
				// leaves 300 after margins, giving 100 and 200.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) });

				var labelLabel = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					LineBreakMode = LineBreakMode.WordWrap,
					Style = ZoekResource("MultiLineLabel") as Style
				};
				Grid.SetColumn(labelLabel, 0);
				labelLabel.SetBinding(Label.TextProperty, "Label");
				AutomationProperties.SetIsInAccessibleTree(labelLabel, false);
				grid.Children.Add(labelLabel);

				var waardeLabel = new Label
				{
					HorizontalOptions = LayoutOptions.End,
					HorizontalTextAlignment = TextAlignment.End,
					VerticalOptions = LayoutOptions.Center,
					LineBreakMode = LineBreakMode.WordWrap,
					Style = ZoekResource("MultiLineLabel") as Style
				};
				Grid.SetColumn(waardeLabel, 1);
				waardeLabel.SetBinding(Label.TextProperty, "Waarde");
				AutomationProperties.SetIsInAccessibleTree(waardeLabel, false);
				grid.Children.Add(waardeLabel);

				regel.Children.Add(grid);

				var onderLijn = new BoxView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 1d,
					Margin = new Thickness(20d, 0d, 0d, 0d)
				};
				onderLijn.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
				regel.Children.Add(onderLijn);

				return regel;
			});
		}

		private object ZoekResource(string key)
		{
			// Page resources take precedence; if neither dictionary has the key, null is returned
			// and the "as Style" casts leave the default style.
			if (Resources != null && Resources.TryGetValue(key, out var waarde))
				return waarde;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out waarde))
				return waarde;
			return null;
		}
	}
}
