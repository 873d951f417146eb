/*
 * Builds this page's view tree in code: a pull-to-refresh view wraps a scroll view holding a
 * three-column grid whose middle column shows notice, yearly amount, children, income and target
 * group blocks bound to the binding context.
 */
using SELRANEX.Net.Helpers;
using SELRANEX.Net.i18n;
using SELRANEX.Net.View.Controls.Buttons;
using SELRANEX.Net.View.Controls.Views;
using SELRANEX.Net.View.Effects;
using SELRANEX.Net.View.Triggers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen
{
    public partial class KotOverzichtPage : Framework.MasterPage
    {
        private KotOverzichtPage Page;
        private ScrollView ScrollView;
        private ColumnDefinition LeftLandscapeSpace;
        private ColumnDefinition LandscapeArea;
        private ColumnDefinition RightLandscapeSpace;
        private MinSizeButton WijzigInkomenId;
        private MinSizeButton WijzigSituatie;

        /// <summary>
        /// Fields are created first so each can be registered by name and get a StyleId when it has
        /// none.
        /// </summary>
        private void InitializeComponent()
        {
            var rootStack = new StackLayout();
            var refreshView = new RefreshView();
            var grid = new Grid();
            var content = new StackLayout();

            Page = this;
            ScrollView = new ScrollView();
            LeftLandscapeSpace = new ColumnDefinition();
            LandscapeArea = new ColumnDefinition();
            RightLandscapeSpace = new ColumnDefinition();
            WijzigInkomenId = new MinSizeButton();
            WijzigSituatie = new MinSizeButton();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("Page", this);
            if (StyleId == null)
                StyleId = "Page";
            nameScope.RegisterName("ScrollView", ScrollView);
            if (ScrollView.StyleId == null)
                ScrollView.StyleId = "ScrollView";
            nameScope.RegisterName("LeftLandscapeSpace", LeftLandscapeSpace);
            nameScope.RegisterName("LandscapeArea", LandscapeArea);
            nameScope.RegisterName("RightLandscapeSpace", RightLandscapeSpace);
            nameScope.RegisterName("WijzigInkomenId", WijzigInkomenId);
            if (WijzigInkomenId.StyleId == null)
                WijzigInkomenId.StyleId = "WijzigInkomenId";
            nameScope.RegisterName("WijzigSituatie", WijzigSituatie);
            if (WijzigSituatie.StyleId == null)
                WijzigSituatie.StyleId = "WijzigSituatie";

            // Page
            SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            SetBinding(NavigationProperty, new Binding("Navigation", BindingMode.OneWayToSource));
            if (Device.RuntimePlatform == Device.Android)
                SetValue(NavigationPage.BackButtonTitleProperty, Translate("AC023"));
            else if (Device.RuntimePlatform == Device.iOS)
                SetValue(NavigationPage.BackButtonTitleProperty, "");
            this.SetBinding(TitleProperty, "PageTitle");
            SetValue(DebugRainbow.IsDebugProperty, false);
            var appearingTrigger = new EventTrigger { Event = "Appearing" };
            appearingTrigger.Actions.Add(new TriggerCommand { BindingContextCommandName = "AppearingCommand" });
            Triggers.Add(appearingTrigger);

            rootStack.Spacing = 0;
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsBusy");
            refreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");

            // Grid with landscape columns
            grid.RowSpacing = 0;
            grid.ColumnSpacing = 0;
            LeftLandscapeSpace.Width = GridLength.Star;
            grid.ColumnDefinitions.Add(LeftLandscapeSpace);
            ((IDynamicResourceHandler)LandscapeArea).SetDynamicResource(ColumnDefinition.WidthProperty, "TabletContentWidth");
            grid.ColumnDefinitions.Add(LandscapeArea);
            RightLandscapeSpace.Width = GridLength.Star;
            grid.ColumnDefinitions.Add(RightLandscapeSpace);

            Grid.SetColumn(content, 1);
            content.Margin = new Thickness(0, 10, 0, 0);
            content.SetBinding(VisualElement.IsVisibleProperty, "HasLoadedForFirstTime");
            content.Padding = new Thickness(0, 0, 0, 20);
            content.Spacing = 10;

            // Pending notices
            var meldingenBlock = new StackLayout();
            meldingenBlock.SetDynamicResource(BackgroundColorProperty, "BlockBackgroundColor");
            meldingenBlock.Spacing = 15;
            meldingenBlock.Padding = new Thickness(15);
            meldingenBlock.Margin = new Thickness(0, -10, 0, 0);
            meldingenBlock.SetBinding(VisualElement.IsVisibleProperty, "HasOpenstaandeMeldingen");
            meldingenBlock.Children.Add(new MeldingenInBehandelingView());
            content.Children.Add(meldingenBlock);

            // Different year message
            var differentYearBlock = new StackLayout();
            differentYearBlock.SetDynamicResource(BackgroundColorProperty, "BlockBackgroundColor");
            differentYearBlock.Spacing = 0;
            differentYearBlock.Padding = new Thickness(10);
            differentYearBlock.SetBinding(VisualElement.IsVisibleProperty, "ShowDifferentYearMessage");

            var differentYearInfo = new StackLayout();
            differentYearInfo.HorizontalOptions = LayoutOptions.FillAndExpand;
            differentYearInfo.Orientation = StackOrientation.Horizontal;
            differentYearInfo.Spacing = 15;
            differentYearInfo.Padding = new Thickness(15);
            differentYearInfo.SetDynamicResource(BackgroundColorProperty, "InfoBackgroundColor");
            differentYearInfo.SetBinding(VisualElement.IsVisibleProperty, "ShowDifferentYearMessage");
            differentYearInfo.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, "ShowDifferentYearMessage");
            differentYearInfo.SetBinding(AutomationProperties.NameProperty, "DifferentYearMessage");

            var differentYearIcon = new Image();
            AutomationProperties.SetIsInAccessibleTree(differentYearIcon, false);
            differentYearIcon.Margin = new Thickness(0);
            differentYearIcon.Source = "icon_info.png";
            differentYearIcon.VerticalOptions = LayoutOptions.Start;
            differentYearIcon.HorizontalOptions = LayoutOptions.Start;
            differentYearInfo.Children.Add(differentYearIcon);

            var differentYearLabel = new Label();
            differentYearLabel.Style = (Style)GetStaticResource("InfoMessageLabel");
            differentYearLabel.Margin = new Thickness(0, -5, 0, 0);
            differentYearLabel.VerticalOptions = LayoutOptions.StartAndExpand;
            differentYearLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            differentYearLabel.SetBinding(Label.TextProperty, "DifferentYearMessage");
            AutomationProperties.SetIsInAccessibleTree(differentYearLabel, false);
            differentYearInfo.Children.Add(differentYearLabel);
            differentYearBlock.Children.Add(differentYearInfo);
            content.Children.Add(differentYearBlock);

            // Yearly amount
            var jaarbedragView = new OverzichtJaarbedragView();
            jaarbedragView.SetBinding(OverzichtJaarbedragView.MaandOverzichtCommandProperty, "MaandoverzichtCommand");
            jaarbedragView.SetBinding(OverzichtJaarbedragView.JaarbedragProperty, "Totaalbedrag");
            jaarbedragView.SetValue(OverzichtJaarbedragView.ToeslagImageSourceProperty, "icon_jaarbedrag_kinderopvangtoeslag");
            content.Children.Add(jaarbedragView);

            // Children
            var kinderenBlock = new StackLayout();
            kinderenBlock.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            kinderenBlock.Spacing = 15;
            var kinderenStack = new StackLayout();
            kinderenStack.SetBinding(BindableLayout.ItemsSourceProperty, "Kinderen");
            kinderenStack.Spacing = 15;
            var kinderenTemplate = new DataTemplate();
            var kinderenLoader = new KindTemplate();
            kinderenLoader.parentValues = new object[] { kinderenTemplate, kinderenStack, kinderenBlock, content, grid, ScrollView, refreshView, rootStack, this };
            kinderenLoader.root = this;
            ((IDataTemplate)kinderenTemplate).LoadTemplate = kinderenLoader.LoadDataTemplate;
            BindableLayout.SetItemTemplate(kinderenStack, kinderenTemplate);
            kinderenBlock.Children.Add(kinderenStack);
            content.Children.Add(kinderenBlock);

            // Allowance information
            var kotInfoBlock = new StackLayout();
            kotInfoBlock.SetDynamicResource(BackgroundColorProperty, "BlockBackgroundColor");
            kotInfoBlock.Spacing = 0;
            kotInfoBlock.Padding = new Thickness(15);

            var kotInfo = new StackLayout();
            kotInfo.HorizontalOptions = LayoutOptions.FillAndExpand;
            kotInfo.Orientation = StackOrientation.Horizontal;
            kotInfo.Spacing = 15;
            kotInfo.Padding = new Thickness(15);
            kotInfo.SetDynamicResource(BackgroundColorProperty, "InfoBackgroundColor");

            var kotInfoIcon = new Image();
            AutomationProperties.SetIsInAccessibleTree(kotInfoIcon, false);
            kotInfoIcon.Margin = new Thickness(0);
            kotInfoIcon.Source = "icon_info.png";
            kotInfoIcon.VerticalOptions = LayoutOptions.Start;
            kotInfoIcon.HorizontalOptions = LayoutOptions.Start;
            kotInfo.Children.Add(kotInfoIcon);

            var kotInfoLabel = new Label();
            kotInfoLabel.SetDynamicResource(StyleProperty, "InfoMessageLabel");
            kotInfoLabel.Margin = new Thickness(0, -5, 0, 0);
            kotInfoLabel.VerticalOptions = LayoutOptions.StartAndExpand;
            kotInfoLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            kotInfoLabel.Text = (string)Translate("IN019");
            kotInfo.Children.Add(kotInfoLabel);
            kotInfoBlock.Children.Add(kotInfo);
            content.Children.Add(kotInfoBlock);

            // Income per person
            var jaarinkomenBlock = new StackLayout();
            jaarinkomenBlock.SetDynamicResource(BackgroundColorProperty, "BlockBackgroundColor");
            jaarinkomenBlock.Spacing = 0;

            var jaarinkomenHeader = new StackLayout();
            jaarinkomenHeader.Orientation = StackOrientation.Horizontal;
            jaarinkomenHeader.Spacing = 10;

            var jaarinkomenLabel = new Label();
            jaarinkomenLabel.HorizontalOptions = LayoutOptions.Start;
            jaarinkomenLabel.Margin = new Thickness(20, 15, 0, 15);
            jaarinkomenLabel.Style = (Style)GetStaticResource("HeaderTextStyle");
            jaarinkomenLabel.SetBinding(Label.TextProperty, "JaarinkomenLabel");
            jaarinkomenLabel.VerticalTextAlignment = TextAlignment.Center;
            jaarinkomenLabel.SetValue(Accessibility.AccessibilityTraitsProperty, Accessibility.AccessibilityTrait.Header);
            jaarinkomenHeader.Children.Add(jaarinkomenLabel);

            var jaarinkomenHelp = new Image();
            Grid.SetRow(jaarinkomenHelp, 0);
            Grid.SetColumn(jaarinkomenHelp, 1);
            jaarinkomenHelp.Source = "button_help.png";
            jaarinkomenHelp.HorizontalOptions = LayoutOptions.EndAndExpand;
            jaarinkomenHelp.Margin = new Thickness(20, 0);
            jaarinkomenHelp.VerticalOptions = LayoutOptions.Center;
            AutomationProperties.SetIsInAccessibleTree(jaarinkomenHelp, true);
            jaarinkomenHelp.SetValue(AutomationProperties.NameProperty, Translate("AC038"));
            jaarinkomenHelp.SetValue(Accessibility.AccessibilityTraitsProperty, Accessibility.AccessibilityTrait.Button);
            var jaarinkomenHelpTap = new TapGestureRecognizer();
            jaarinkomenHelpTap.SetBinding(TapGestureRecognizer.CommandProperty, "JaarinkomenHelpCommand");
            jaarinkomenHelpTap.CommandParameter = "kinderopvangtoeslag";
            jaarinkomenHelp.GestureRecognizers.Add(jaarinkomenHelpTap);
            jaarinkomenHeader.Children.Add(jaarinkomenHelp);
            jaarinkomenBlock.Children.Add(jaarinkomenHeader);

            var personenStack = new StackLayout();
            personenStack.SetBinding(BindableLayout.ItemsSourceProperty, "Personen");
            var personenTemplate = CreateInkomenTemplate();
            BindableLayout.SetItemTemplate(personenStack, personenTemplate);
            jaarinkomenBlock.Children.Add(personenStack);

            var jaarinkomenLine = new BoxView();
            jaarinkomenLine.SetDynamicResource(BackgroundColorProperty, "BorderColor");
            jaarinkomenLine.HeightRequest = 1;
            jaarinkomenLine.HorizontalOptions = LayoutOptions.FillAndExpand;
            jaarinkomenLine.Margin = new Thickness(20, 0, 0, 0);
            jaarinkomenLine.VerticalOptions = LayoutOptions.CenterAndExpand;
            jaarinkomenBlock.Children.Add(jaarinkomenLine);

            WijzigInkomenId.Text = (string)Translate("KN014");
            WijzigInkomenId.SetValue(AutomationProperties.NameProperty, Translate("LA069"));
            WijzigInkomenId.SetBinding(Button.CommandProperty, "WijzigInkomen");
            WijzigInkomenId.HorizontalOptions = LayoutOptions.End;
            WijzigInkomenId.Margin = new Thickness(0, 15, 20, 15);
            WijzigInkomenId.SetBinding(VisualElement.NavigationProperty, new Binding("Navigation", BindingMode.TwoWay));
            WijzigInkomenId.Style = (Style)GetStaticResource("SecondaryButton");
            jaarinkomenBlock.Children.Add(WijzigInkomenId);
            content.Children.Add(jaarinkomenBlock);

            // Target group information
            var doelgroepBlock = new StackLayout();
            doelgroepBlock.SetDynamicResource(BackgroundColorProperty, "BlockBackgroundColor");
            doelgroepBlock.Spacing = 0;
            doelgroepBlock.SetBinding(VisualElement.IsVisibleProperty, "ShowDoelgroepInfo");

            var doelgroepHeader = new StackLayout();
            doelgroepHeader.Orientation = StackOrientation.Horizontal;
            doelgroepHeader.Spacing = 10;

            var doelgroepLabel = new Label();
            doelgroepLabel.SetValue(Label.FontFamilyProperty, GetStaticResource("BoldFont"));
            doelgroepLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            doelgroepLabel.HorizontalOptions = LayoutOptions.Start;
            doelgroepLabel.Margin = new Thickness(20, 15, 0, 15);
            doelgroepLabel.Style = (Style)GetStaticResource("LabelBoldStyle");
            doelgroepLabel.Text = (string)Translate("LA040");
            doelgroepLabel.VerticalTextAlignment = TextAlignment.Center;
            doelgroepLabel.SetValue(Accessibility.AccessibilityTraitsProperty, Accessibility.AccessibilityTrait.Header);
            doelgroepHeader.Children.Add(doelgroepLabel);
            doelgroepBlock.Children.Add(doelgroepHeader);

            var doelgroepTekstenStack = new StackLayout();
            doelgroepTekstenStack.SetBinding(BindableLayout.ItemsSourceProperty, "DoelgroeperTeksten");
            var doelgroepTekstenTemplate = CreateTekstTemplate();
            BindableLayout.SetItemTemplate(doelgroepTekstenStack, doelgroepTekstenTemplate);
            doelgroepBlock.Children.Add(doelgroepTekstenStack);

            var doelgroepLine = new BoxView();
            doelgroepLine.SetDynamicResource(BackgroundColorProperty, "BorderColor");
            doelgroepLine.HeightRequest = 1;
            doelgroepLine.HorizontalOptions = LayoutOptions.FillAndExpand;
            doelgroepLine.Margin = new Thickness(20, 0, 0, 0);
            doelgroepLine.VerticalOptions = LayoutOptions.CenterAndExpand;
            doelgroepBlock.Children.Add(doelgroepLine);

            WijzigSituatie.Text = (string)Translate("KN014");
            WijzigSituatie.SetValue(AutomationProperties.NameProperty, Translate("AC021"));
            WijzigSituatie.SetBinding(Button.CommandProperty, "DoelgroepStoppenCommand");
            WijzigSituatie.HorizontalOptions = LayoutOptions.End;
            WijzigSituatie.Margin = new Thickness(0, 15, 20, 15);
            WijzigSituatie.SetBinding(VisualElement.NavigationProperty, new Binding("Navigation", BindingMode.TwoWay));
            WijzigSituatie.Style = (Style)GetStaticResource("SecondaryButton");
            doelgroepBlock.Children.Add(WijzigSituatie);
            content.Children.Add(doelgroepBlock);

            grid.Children.Add(content);
            ScrollView.Content = grid;
            refreshView.Content = ScrollView;
            rootStack.Children.Add(refreshView);
            Content = rootStack;
        }

        private static object Translate(string key)
        {
            return ((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Checks the page's own resources first, then the application's, whose indexer throws when
        /// the key is missing.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
