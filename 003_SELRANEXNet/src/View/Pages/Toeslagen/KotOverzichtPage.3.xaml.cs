using System.Linq;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
public partial class KotOverzichtPage : global::SELRANEX.Net.View.Pages.Framework.MasterPage
{
private sealed partial class KindTemplate
{
	internal object[] parentValues;
	internal KotOverzichtPage root;

	internal object LoadDataTemplate()
	{
		var KindLayout = new StackLayout {StyleId="KindLayout"};
		// The card's context is the inherited list item, bound explicitly so the nested templates
		// receive the same child.
		KindLayout.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
		KindLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");
		KindLayout.Spacing = 0;

		var row1 = new StackLayout {Orientation=StackOrientation.Horizontal};
		row1.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");

		var fotoLayout = new StackLayout {Orientation=StackOrientation.Horizontal};
		fotoLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
		fotoLayout.SetBinding(AutomationProperties.NameProperty, new Binding("A11YWijzigFoto"));
		fotoLayout.SetValue(global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTraitsProperty, global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTrait.Button);
		fotoLayout.HorizontalOptions = LayoutOptions.Start;
		var fotoTap = new TapGestureRecognizer();
		// The command comes from the page's view model through root, not from the child item. The
		// child itself is passed as the parameter, so one command serves every card.
		fotoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.FotoCommand", source: root));
		fotoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
		fotoLayout.GestureRecognizers.Add(fotoTap);

		var row2 = new Image {Source=ImageSource.FromFile("button_edit.png")};
		// The edit icon shows only when there is no photo, and row3 only when there is one, so
		// exactly one of them fills the tap area.
		row2.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasFoto", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
		// The negative right margin of -5 pulls the name grid closer to the icon.
		row2.Margin = new Thickness(15,15,-5,15);
		row2.HorizontalOptions = LayoutOptions.Center;
		row2.VerticalOptions = LayoutOptions.CenterAndExpand;
		row2.Aspect = Aspect.AspectFit;
		fotoLayout.Children.Add(row2);

		var row3 = new Image();
		row3.SetBinding(Image.SourceProperty, new Binding("Foto"));
		row3.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasFoto"));
		row3.WidthRequest = 40;
		row3.HeightRequest = 40;
		row3.Margin = new Thickness(20,15,0,15);
		row3.HorizontalOptions = LayoutOptions.Center;
		row3.VerticalOptions = LayoutOptions.CenterAndExpand;
		row3.Aspect = Aspect.AspectFill;
		// The clip ellipse must match the 40x40 request: centre (20,20) with radius 20 gives a
		// full circle. Resizing the image without updating these values crops the photo
		// off-centre.
		var ellipseGeometry = new global::Xamarin.Forms.Shapes.EllipseGeometry {Center=new Point(20,20),RadiusX=20,RadiusY=20};
		row3.Clip = ellipseGeometry;
		fotoLayout.Children.Add(row3);
		row1.Children.Add(fotoLayout);

		var row2_5 = new Grid {HorizontalOptions=LayoutOptions.FillAndExpand,Padding=new Thickness(5,15,20,15),ColumnDefinitions={new ColumnDefinition{Width=GridLength.Star},new ColumnDefinition{Width=GridLength.Auto}}};
		row2_5.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
		row2_5.SetBinding(AutomationProperties.NameProperty, new Binding("A11YVolledigeNaam"));
		row2_5.SetValue(global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTraitsProperty, global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTrait.Header);

		var KindNaam = new Label {StyleId="KindNaam",LineBreakMode=LineBreakMode.WordWrap,HorizontalOptions=LayoutOptions.Start,VerticalTextAlignment=TextAlignment.Center};
		Grid.SetColumn(KindNaam, 0);
		// The labels are kept out of the accessibility tree so the grid announces the name once,
		// as a header, through A11YVolledigeNaam.
		KindNaam.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
		KindNaam.Style = (Style)FindStaticResource("HeaderTextStyle");
		KindNaam.SetBinding(Label.TextProperty, new Binding("VolledigeNaam"));
		row2_5.Children.Add(KindNaam);

		var KindBsn = new Label {StyleId="KindBsn",HorizontalTextAlignment=TextAlignment.End,HorizontalOptions=LayoutOptions.EndAndExpand,VerticalTextAlignment=TextAlignment.Center};
		Grid.SetColumn(KindBsn, 1);
		KindBsn.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
		KindBsn.Style = (Style)FindStaticResource("FadedText");
		KindBsn.SetBinding(Label.TextProperty, new Binding("StarredBSN"));
		row2_5.Children.Add(KindBsn);
		row1.Children.Add(row2_5);
		KindLayout.Children.Add(row1);

		var row7 = new StackLayout();
		// The notice is only in the accessibility tree while it is visible. Its label is excluded
		// so the text is not read twice.
		row7.SetBinding(VisualElement.IsVisibleProperty, new Binding("GeenActueleKot"));
		row7.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("GeenActueleKot"));
		row7.SetBinding(AutomationProperties.NameProperty, new Binding("GeenActueleKotTekst"));
		row7.Margin = new Thickness(20,0,0,0);
		row7.Spacing = 0;
		var row6 = new BoxView {HeightRequest=1,HorizontalOptions=LayoutOptions.FillAndExpand,Margin=new Thickness(0),VerticalOptions=LayoutOptions.CenterAndExpand};
		row6.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
		row7.Children.Add(row6);
		var row8 = new Label();
		row8.SetDynamicResource(Label.FontFamilyProperty, "ItalicFont");
		row8.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
		row8.HorizontalOptions = LayoutOptions.StartAndExpand;
		row8.Margin = new Thickness(0,18);
		row8.SetBinding(Label.TextProperty, new Binding("GeenActueleKotTekst"));
		row8.VerticalOptions = LayoutOptions.Center;
		row7.Children.Add(row8);
		KindLayout.Children.Add(row7);

		var row4 = new StackLayout {Spacing=0};
		// row4 and row15 are switched by the same page flag, inverted here, so exactly one list of
		// providers shows. Both read ActueleInstellingen, and keeping the two bindings in step
		// avoids showing the list twice or not at all.
		row4.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsMpoPilotEnabled", converter: (IValueConverter)FindStaticResource("InverseBoolConverter"), source: root));
		// The accessibility tree follows visibility so a screen reader does not read the hidden
		// branch.
		row4.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("BindingContext.IsMpoPilotEnabled", converter: (IValueConverter)FindStaticResource("InverseBoolConverter"), source: root));

		var row10 = new StackLayout {Margin=new Thickness(20,0,0,0),Spacing=0};
		row10.SetBinding(VisualElement.IsVisibleProperty, new Binding("HeeftActueleKot"));
		row10.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ActueleInstellingen"));
		var row11 = root.LoadDataTemplate();
		BindableLayout.SetItemTemplate(row10, row11);
		row4.Children.Add(row10);

		var row11_5 = new BoxView {HeightRequest=1,HorizontalOptions=LayoutOptions.FillAndExpand,Margin=new Thickness(20,0,0,0),VerticalOptions=LayoutOptions.CenterAndExpand};
		row11_5.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
		// The divider and the month-overview link depend on KotGehadDitJaar, not HeeftActueleKot,
		// so the link stays available for childcare earlier this year.
		row11_5.SetBinding(VisualElement.IsVisibleProperty, new Binding("KotGehadDitJaar"));
		row4.Children.Add(row11_5);

		var row12 = new StackLayout {Margin=new Thickness(0),Orientation=StackOrientation.Horizontal,Spacing=0};
		row12.SetBinding(AutomationProperties.NameProperty, new Binding("BindingContext.MaandoverzichtLabel", source: root));
		row12.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("KotGehadDitJaar"));
		row12.SetBinding(VisualElement.IsVisibleProperty, new Binding("KotGehadDitJaar"));
		row12.SetValue(global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTraitsProperty, global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTrait.Button);
		var jaaroverzichtTap = new TapGestureRecognizer {StyleId="JaaroverzichtID"};
		jaaroverzichtTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.JaaroverzichtCommand", source: root));
		jaaroverzichtTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
		row12.GestureRecognizers.Add(jaaroverzichtTap);

		var maandoverzichtKindLabel = new Label();
		maandoverzichtKindLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
		maandoverzichtKindLabel.FontFamily = (string)FindStaticResource("BoldFont");
		maandoverzichtKindLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
		maandoverzichtKindLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
		maandoverzichtKindLabel.Margin = new Thickness(20,18,0,18);
		maandoverzichtKindLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.MaandoverzichtLabel", source: root));
		maandoverzichtKindLabel.VerticalOptions = LayoutOptions.Center;
		row12.Children.Add(maandoverzichtKindLabel);

		var row14 = new Image {HorizontalOptions=LayoutOptions.End,Margin=new Thickness(20,0,20,0),Source=ImageSource.FromFile("icon_next_grey.png")};
		row14.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
		row12.Children.Add(row14);
		row4.Children.Add(row12);
		KindLayout.Children.Add(row4);

		var row15 = new StackLayout {Spacing=0};
		row15.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsMpoPilotEnabled", source: root));
		row15.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("BindingContext.IsMpoPilotEnabled", source: root));

		var row16 = new StackLayout {Margin=new Thickness(20,0,0,0),Spacing=0};
		row16.SetBinding(VisualElement.IsVisibleProperty, new Binding("HeeftActueleKot"));
		row16.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ActueleInstellingen"));
		// Each row reads the child's BSN from this card's context.
		var row17 = new DataTemplate(() => root.CreateActueleInstellingLayout(KindLayout));
		BindableLayout.SetItemTemplate(row16, row17);
		row15.Children.Add(row16);
		KindLayout.Children.Add(row15);

		var row18 = new BoxView {HeightRequest=1,HorizontalOptions=LayoutOptions.FillAndExpand,Margin=new Thickness(0),VerticalOptions=LayoutOptions.CenterAndExpand};
		row18.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
		KindLayout.Children.Add(row18);

		var wijzigOpvangKnop = new global::SELRANEX.Net.View.Controls.Buttons.MinSizeButton();
		// The text is translated once, when the template is built, and the service provider is
		// null. It does not update if the language changes while the card exists.
		wijzigOpvangKnop.Text = (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)new global::SELRANEX.Net.i18n.TranslateExtension {Text="KN014"}).ProvideValue(null);
		wijzigOpvangKnop.SetBinding(VisualElement.IsVisibleProperty, new Binding("KotGehadDitJaar"));
		wijzigOpvangKnop.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("KotGehadDitJaar"));
		wijzigOpvangKnop.SetBinding(AutomationProperties.NameProperty, new Binding("A11YOpvangWijzigen"));
		// Both buttons run WijzigOpvang with the child as the parameter. Only the label and
		// visibility differ: KotGehadDitJaar for this button and GeenKotGehadDitJaar for the
		// other.
		wijzigOpvangKnop.SetBinding(Button.CommandProperty, new Binding("BindingContext.WijzigOpvang", source: root));
		wijzigOpvangKnop.SetBinding(Button.CommandParameterProperty, new Binding("."));
		wijzigOpvangKnop.HorizontalOptions = LayoutOptions.End;
		wijzigOpvangKnop.Margin = new Thickness(0,15,20,15);
		wijzigOpvangKnop.Style = (Style)FindStaticResource("SecondaryButton");
		KindLayout.Children.Add(wijzigOpvangKnop);

		var nieuweOpvangKnop = new global::SELRANEX.Net.View.Controls.Buttons.MinSizeButton();
		nieuweOpvangKnop.Text = (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)new global::SELRANEX.Net.i18n.TranslateExtension {Text="KN021"}).ProvideValue(null);
		// If KotGehadDitJaar and GeenKotGehadDitJaar are ever both true or both false, both
		// buttons or neither will show.
		nieuweOpvangKnop.SetBinding(VisualElement.IsVisibleProperty, new Binding("GeenKotGehadDitJaar"));
		nieuweOpvangKnop.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("GeenKotGehadDitJaar"));
		nieuweOpvangKnop.SetBinding(AutomationProperties.NameProperty, new Binding("A11YNieuweOpvang"));
		nieuweOpvangKnop.SetBinding(Button.CommandProperty, new Binding("BindingContext.WijzigOpvang", source: root));
		nieuweOpvangKnop.SetBinding(Button.CommandParameterProperty, new Binding("."));
		nieuweOpvangKnop.HorizontalOptions = LayoutOptions.End;
		nieuweOpvangKnop.Margin = new Thickness(0,15,20,15);
		nieuweOpvangKnop.Style = (Style)FindStaticResource("SecondaryButton");
		KindLayout.Children.Add(nieuweOpvangKnop);

		return KindLayout;
	}

	/// <summary>
	/// Resolves a StaticResource the way the XAML loader would. It walks parentValues from the
	/// nearest element outward and returns the first dictionary that holds the key. The last step
	/// falls back to the application dictionary, whose indexer throws KeyNotFoundException when the
	/// key is missing.
	/// </summary>
	private object FindStaticResource(string key)
	{
		foreach (var provider in parentValues.OfType<VisualElement>())
		{
			if (provider.Resources.TryGetValue(key, out var value))
				return value;
		}
		return Application.Current.Resources[key];
	}
}
}
}
