/*
 * Builds, in code, the view tree for one child's card in a data template, so that each item in the
 * list gets its own copy of the layout. The card's top layout binds to the item, and every nested
 * element inherits it. Page-level commands and flags are reached through root's BindingContext
 * instead. Each command receives the child item as its parameter. The card holds a header with a
 * photo tap area, the name and the StarredBSN value, then a message for the GeenActueleKot case.
 * Next come two variants of the provider list, switched by IsMpoPilotEnabled, then a
 * month-overview row and two buttons. FindStaticResource resolves styles, converters and fonts as
 * the tree is built, starting from parentValues.
 */
using System.Linq;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
public partial class KotOverzichtPage : global::SELRANEX.Net.View.Pages.Framework.MasterPage
{
private sealed partial class KindTemplate
{
	/// <summary>
	/// Holds the enclosing elements searched by FindStaticResource, nearest first. It must be
	/// assigned before LoadDataTemplate runs, because every static lookup iterates it.
	/// </summary>
	internal object[] parentValues;
	/// <summary>
	/// The page that owns the template. Bindings with source: root read the page's BindingContext,
	/// and the provider rows are built by its methods. It must be set before LoadDataTemplate is
	/// called.
	/// </summary>
	internal KotOverzichtPage root;

	internal object LoadDataTemplate()
	{
		var KindLayout = new StackLayout {StyleId="KindLayout"};
		// The "." path binds the BindingContext to the inherited context, which is the list item.
		// All relative paths below, such as HasFoto or KotGehadDitJaar, resolve against that child
		// object.
		KindLayout.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
		// SetDynamicResource keeps the colour linked to the resource key, so replacing
		// BlockBackgroundColor at runtime recolours existing cards. Values fetched through
		// FindStaticResource are read once at build time and stay fixed.
		KindLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");
		KindLayout.Spacing = 0;

		var kopLayout = new StackLayout {Orientation=StackOrientation.Horizontal};
		kopLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BlockBackgroundColor");

		var fotoLayout = new StackLayout {Orientation=StackOrientation.Horizontal};
		// The whole photo area is one accessible button whose name comes from A11YWijzigFoto. Its
		// images are read through that single element.
		fotoLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
		fotoLayout.SetBinding(AutomationProperties.NameProperty, new Binding("A11YWijzigFoto"));
		fotoLayout.SetValue(global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTraitsProperty, global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTrait.Button);
		fotoLayout.HorizontalOptions = LayoutOptions.Start;
		var fotoTap = new TapGestureRecognizer();
		// The source root makes the path resolve on the page's view model, so FotoCommand is
		// shared by every card. The parameter at the next line passes this card's child item.
		fotoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.FotoCommand", source: root));
		fotoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
		fotoLayout.GestureRecognizers.Add(fotoTap);

		var bewerkImage = new Image {Source=ImageSource.FromFile("button_edit.png")};
		// The edit icon shows only when there is no photo, and fotoImage only when there is one, so
		// exactly one of them fills the tap area.
		bewerkImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasFoto", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
		// The right margin of -5 pulls the following name grid 5 units closer to the edit icon.
		bewerkImage.Margin = new Thickness(15,15,-5,15);
		bewerkImage.HorizontalOptions = LayoutOptions.Center;
		bewerkImage.VerticalOptions = LayoutOptions.CenterAndExpand;
		bewerkImage.Aspect = Aspect.AspectFit;
		fotoLayout.Children.Add(bewerkImage);

		var fotoImage = new Image();
		fotoImage.SetBinding(Image.SourceProperty, new Binding("Foto"));
		fotoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasFoto"));
		fotoImage.WidthRequest = 40;
		fotoImage.HeightRequest = 40;
		fotoImage.Margin = new Thickness(20,15,0,15);
		fotoImage.HorizontalOptions = LayoutOptions.Center;
		fotoImage.VerticalOptions = LayoutOptions.CenterAndExpand;
		fotoImage.Aspect = Aspect.AspectFill;
		// The centre at (20,20) and both radii of 20 fit the 40 by 40 size requested above. This
		// clips the photo to a circle touching all four edges.
		var ellipseGeometry = new global::Xamarin.Forms.Shapes.EllipseGeometry {Center=new Point(20,20),RadiusX=20,RadiusY=20};
		fotoImage.Clip = ellipseGeometry;
		fotoLayout.Children.Add(fotoImage);
		kopLayout.Children.Add(fotoLayout);

		// The Star column takes the width left over after the Auto column has been sized to the
		// BSN text. A long name therefore wraps (WordWrap) while the BSN stays on one line at the
		// right.
		var naamGrid = new Grid {HorizontalOptions=LayoutOptions.FillAndExpand,Padding=new Thickness(5,15,20,15),ColumnDefinitions={new ColumnDefinition{Width=GridLength.Star},new ColumnDefinition{Width=GridLength.Auto}}};
		// The grid is one accessible header named by A11YVolledigeNaam. Both labels inside are
		// removed from the accessibility tree so a screen reader does not announce the name twice.
		naamGrid.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
		naamGrid.SetBinding(AutomationProperties.NameProperty, new Binding("A11YVolledigeNaam"));
		naamGrid.SetValue(global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTraitsProperty, global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTrait.Header);

		var KindNaam = new Label {StyleId="KindNaam",LineBreakMode=LineBreakMode.WordWrap,HorizontalOptions=LayoutOptions.Start,VerticalTextAlignment=TextAlignment.Center};
		Grid.SetColumn(KindNaam, 0);
		KindNaam.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
		KindNaam.Style = (Style)FindStaticResource("HeaderTextStyle");
		KindNaam.SetBinding(Label.TextProperty, new Binding("VolledigeNaam"));
		naamGrid.Children.Add(KindNaam);

		var KindBsn = new Label {StyleId="KindBsn",HorizontalTextAlignment=TextAlignment.End,HorizontalOptions=LayoutOptions.EndAndExpand,VerticalTextAlignment=TextAlignment.Center};
		Grid.SetColumn(KindBsn, 1);
		KindBsn.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
		KindBsn.Style = (Style)FindStaticResource("FadedText");
		KindBsn.SetBinding(Label.TextProperty, new Binding("StarredBSN"));
		naamGrid.Children.Add(KindBsn);
		kopLayout.Children.Add(naamGrid);
		KindLayout.Children.Add(kopLayout);

		var geenActueleKotLayout = new StackLayout();
		// The same GeenActueleKot value drives both visibility and accessibility, so the hidden
		// block is neither drawn nor announced. This pattern repeats on most toggled elements
		// below.
		geenActueleKotLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("GeenActueleKot"));
		geenActueleKotLayout.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("GeenActueleKot"));
		geenActueleKotLayout.SetBinding(AutomationProperties.NameProperty, new Binding("GeenActueleKotTekst"));
		geenActueleKotLayout.Margin = new Thickness(20,0,0,0);
		geenActueleKotLayout.Spacing = 0;
		var geenActueleKotDivider = new BoxView {HeightRequest=1,HorizontalOptions=LayoutOptions.FillAndExpand,Margin=new Thickness(0),VerticalOptions=LayoutOptions.CenterAndExpand};
		geenActueleKotDivider.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
		geenActueleKotLayout.Children.Add(geenActueleKotDivider);
		var geenActueleKotLabel = new Label();
		geenActueleKotLabel.SetDynamicResource(Label.FontFamilyProperty, "ItalicFont");
		geenActueleKotLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
		geenActueleKotLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
		geenActueleKotLabel.Margin = new Thickness(0,18);
		geenActueleKotLabel.SetBinding(Label.TextProperty, new Binding("GeenActueleKotTekst"));
		geenActueleKotLabel.VerticalOptions = LayoutOptions.Center;
		geenActueleKotLayout.Children.Add(geenActueleKotLabel);
		KindLayout.Children.Add(geenActueleKotLayout);

		var instellingenLayout = new StackLayout {Spacing=0};
		// instellingenLayout and pilotInstellingenLayout are switched by the same page flag,
		// inverted here, so exactly one list of providers shows. Both read ActueleInstellingen,
		// and keeping the two bindings in step avoids showing the list twice or not at all.
		instellingenLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsMpoPilotEnabled", converter: (IValueConverter)FindStaticResource("InverseBoolConverter"), source: root));
		instellingenLayout.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("BindingContext.IsMpoPilotEnabled", converter: (IValueConverter)FindStaticResource("InverseBoolConverter"), source: root));

		var actueleInstellingenLayout = new StackLayout {Margin=new Thickness(20,0,0,0),Spacing=0};
		actueleInstellingenLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HeeftActueleKot"));
		actueleInstellingenLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ActueleInstellingen"));
		// The row template comes from root.LoadDataTemplate() once per card and is used for every
		// row of ActueleInstellingen. The pilot list instead creates each row through a factory
		// lambda.
		var instellingTemplate = root.LoadDataTemplate();
		BindableLayout.SetItemTemplate(actueleInstellingenLayout, instellingTemplate);
		instellingenLayout.Children.Add(actueleInstellingenLayout);

		var maandoverzichtDivider = new BoxView {HeightRequest=1,HorizontalOptions=LayoutOptions.FillAndExpand,Margin=new Thickness(20,0,0,0),VerticalOptions=LayoutOptions.CenterAndExpand};
		maandoverzichtDivider.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
		// The divider, the month-overview row and the edit button all follow KotGehadDitJaar, so
		// they appear and disappear together.
		maandoverzichtDivider.SetBinding(VisualElement.IsVisibleProperty, new Binding("KotGehadDitJaar"));
		instellingenLayout.Children.Add(maandoverzichtDivider);

		var maandoverzichtLayout = new StackLayout {Margin=new Thickness(0),Orientation=StackOrientation.Horizontal,Spacing=0};
		// The accessible name and the visible text both come from the page's MaandoverzichtLabel,
		// so every card shows the same label text. Tapping the row passes the child item to
		// JaaroverzichtCommand.
		maandoverzichtLayout.SetBinding(AutomationProperties.NameProperty, new Binding("BindingContext.MaandoverzichtLabel", source: root));
		maandoverzichtLayout.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("KotGehadDitJaar"));
		maandoverzichtLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("KotGehadDitJaar"));
		maandoverzichtLayout.SetValue(global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTraitsProperty, global::SELRANEX.Net.View.Effects.Accessibility.AccessibilityTrait.Button);
		var jaaroverzichtTap = new TapGestureRecognizer {StyleId="JaaroverzichtID"};
		jaaroverzichtTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.JaaroverzichtCommand", source: root));
		jaaroverzichtTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
		maandoverzichtLayout.GestureRecognizers.Add(jaaroverzichtTap);

		var maandoverzichtKindLabel = new Label();
		maandoverzichtKindLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
		// The string cast means the BoldFont resource must be a string. If it is another type, the
		// cast throws while the card is being built.
		maandoverzichtKindLabel.FontFamily = (string)FindStaticResource("BoldFont");
		maandoverzichtKindLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
		maandoverzichtKindLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
		maandoverzichtKindLabel.Margin = new Thickness(20,18,0,18);
		maandoverzichtKindLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.MaandoverzichtLabel", source: root));
		maandoverzichtKindLabel.VerticalOptions = LayoutOptions.Center;
		maandoverzichtLayout.Children.Add(maandoverzichtKindLabel);

		// The grey arrow is decoration only and is hidden from accessibility, because the row
		// itself carries the button trait and the name.
		var maandoverzichtImage = new Image {HorizontalOptions=LayoutOptions.End,Margin=new Thickness(20,0,20,0),Source=ImageSource.FromFile("icon_next_grey.png")};
		maandoverzichtImage.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
		maandoverzichtLayout.Children.Add(maandoverzichtImage);
		instellingenLayout.Children.Add(maandoverzichtLayout);
		KindLayout.Children.Add(instellingenLayout);

		var pilotInstellingenLayout = new StackLayout {Spacing=0};
		// This binding uses the same flag as instellingenLayout but without the inverse converter,
		// which makes this the pilot branch of that switch.
		pilotInstellingenLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsMpoPilotEnabled", source: root));
		pilotInstellingenLayout.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("BindingContext.IsMpoPilotEnabled", source: root));

		var pilotActueleInstellingenLayout = new StackLayout {Margin=new Thickness(20,0,0,0),Spacing=0};
		pilotActueleInstellingenLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HeeftActueleKot"));
		pilotActueleInstellingenLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ActueleInstellingen"));
		// Each row reads the child's BSN from this card's context.
		var pilotInstellingTemplate = new DataTemplate(() => root.CreateActueleInstellingLayout(KindLayout));
		BindableLayout.SetItemTemplate(pilotActueleInstellingenLayout, pilotInstellingTemplate);
		pilotInstellingenLayout.Children.Add(pilotActueleInstellingenLayout);
		KindLayout.Children.Add(pilotInstellingenLayout);

		var kindDivider = new BoxView {HeightRequest=1,HorizontalOptions=LayoutOptions.FillAndExpand,Margin=new Thickness(0),VerticalOptions=LayoutOptions.CenterAndExpand};
		kindDivider.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderColor");
		KindLayout.Children.Add(kindDivider);

		var wijzigOpvangKnop = new global::SELRANEX.Net.View.Controls.Buttons.MinSizeButton();
		// The text is resolved once by calling ProvideValue with a null service provider and is
		// assigned, not bound. It does not change after the card has been built.
		wijzigOpvangKnop.Text = (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)new global::SELRANEX.Net.i18n.TranslateExtension {Text="KN014"}).ProvideValue(null);
		wijzigOpvangKnop.SetBinding(VisualElement.IsVisibleProperty, new Binding("KotGehadDitJaar"));
		wijzigOpvangKnop.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("KotGehadDitJaar"));
		wijzigOpvangKnop.SetBinding(AutomationProperties.NameProperty, new Binding("A11YOpvangWijzigen"));
		wijzigOpvangKnop.SetBinding(Button.CommandProperty, new Binding("BindingContext.WijzigOpvang", source: root));
		wijzigOpvangKnop.SetBinding(Button.CommandParameterProperty, new Binding("."));
		wijzigOpvangKnop.HorizontalOptions = LayoutOptions.End;
		wijzigOpvangKnop.Margin = new Thickness(0,15,20,15);
		wijzigOpvangKnop.Style = (Style)FindStaticResource("SecondaryButton");
		KindLayout.Children.Add(wijzigOpvangKnop);

		var nieuweOpvangKnop = new global::SELRANEX.Net.View.Controls.Buttons.MinSizeButton();
		nieuweOpvangKnop.Text = (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)new global::SELRANEX.Net.i18n.TranslateExtension {Text="KN021"}).ProvideValue(null);
		// This button uses GeenKotGehadDitJaar, a separate property from KotGehadDitJaar, rather
		// than an inverted binding. It fires the same WijzigOpvang command with the child item as
		// the edit button does.
		nieuweOpvangKnop.SetBinding(VisualElement.IsVisibleProperty, new Binding("GeenKotGehadDitJaar"));
		nieuweOpvangKnop.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("GeenKotGehadDitJaar"));
		nieuweOpvangKnop.SetBinding(AutomationProperties.NameProperty, new Binding("A11YNieuweOpvang"));
		nieuweOpvangKnop.SetBinding(Button.CommandProperty, new Binding("BindingContext.WijzigOpvang", source: root));
		nieuweOpvangKnop.SetBinding(Button.CommandParameterProperty, new Binding("."));
		nieuweOpvangKnop.HorizontalOptions = LayoutOptions.End;
		nieuweOpvangKnop.Margin = new Thickness(0,15,20,15);
		nieuweOpvangKnop.Style = (Style)FindStaticResource("SecondaryButton");
		KindLayout.Children.Add(nieuweOpvangKnop);

		// The StackLayout is returned as object because callers use it as the content produced by
		// the data template.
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
		// OfType skips entries in parentValues that are not VisualElements, such as plain objects,
		// since only VisualElements expose Resources. Because the search stops at the first match,
		// a key defined closer to the card shadows the same key defined further out.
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
