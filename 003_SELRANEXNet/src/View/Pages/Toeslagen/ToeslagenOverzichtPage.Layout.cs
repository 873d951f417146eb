using System.CodeDom.Compiler;
using System.Reflection;
using SELRANEX.Net.i18n;
using SELRANEX.Net.View.Controls;
using SELRANEX.Net.View.Controls.Views;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Triggers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen {
    [XamlFilePath("View/Pages/Toeslagen/ToeslagenOverzichtPage.xaml")]
    public partial class ToeslagenOverzichtPage : MasterPage {
        private ToeslagenOverzichtPage Page;
        private ColumnDefinition LeftLandscapeSpace;
        private ColumnDefinition LandscapeArea;
        private ColumnDefinition RightLandscapeSpace;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            var leftLandscapeSpace = new ColumnDefinition { Width = GridLength.Star };
            var landscapeArea = new ColumnDefinition();
            var rightLandscapeSpace = new ColumnDefinition { Width = GridLength.Star };

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("Page", this);
            if (StyleId == null) { StyleId = "Page"; }
            nameScope.RegisterName("LeftLandscapeSpace", leftLandscapeSpace);
            nameScope.RegisterName("LandscapeArea", landscapeArea);
            nameScope.RegisterName("RightLandscapeSpace", rightLandscapeSpace);
            Page = this;
            LeftLandscapeSpace = leftLandscapeSpace;
            LandscapeArea = landscapeArea;
            RightLandscapeSpace = rightLandscapeSpace;

            SetBinding(NavigationProperty, new Binding("Navigation", BindingMode.OneWayToSource));
            SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            Title = (string)new TranslateExtension { Text = "LA335" }.ProvideValue(null);

            var appearingTrigger = new EventTrigger { Event = "Appearing" };
            appearingTrigger.Actions.Add(new TriggerCommand { BindingContextCommandName = "AppearingCommand" });
            Triggers.Add(appearingTrigger);

            var settingsItem = new ToolbarItem { IconImageSource = "icon_settings" };
            AutomationProperties.SetHelpText(settingsItem, "Instellingen");
            settingsItem.SetBinding(MenuItem.CommandProperty, "InstellingenCommand");
            ToolbarItems.Add(settingsItem);

            var rootGrid = new Grid {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0d,
                ColumnSpacing = 0d
            };
            rootGrid.RowDefinitions.Add(new RowDefinition());
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var refreshView = new RefreshView();
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsBusy");
            refreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");

            var scrollView = new ScrollView {
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(scrollView, 0);

            var contentGrid = new Grid {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0d,
                ColumnSpacing = 0d
            };
            contentGrid.ColumnDefinitions.Add(leftLandscapeSpace);
            landscapeArea.Width = (GridLength)GetStaticResource("TabletContentWidth");
            contentGrid.ColumnDefinitions.Add(landscapeArea);
            contentGrid.ColumnDefinitions.Add(rightLandscapeSpace);

            var mainStack = new StackLayout {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 10d
            };
            Grid.SetColumn(mainStack, 1);

            // Uitbetaaldatum banner
            var uitbetaalBanner = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                Padding = new Thickness(15)
            };
            uitbetaalBanner.SetDynamicResource(BackgroundColorProperty, "BlockBackgroundColor");
            uitbetaalBanner.SetBinding(IsVisibleProperty, "ShowUitbetaalDatumBanner");

            var uitbetaalFrame = new Frame { CornerRadius = 10f, HasShadow = false };
            uitbetaalFrame.SetDynamicResource(BackgroundColorProperty, "UitbetaalDatumBannerBgColor");

            var uitbetaalContent = new StackLayout { Orientation = StackOrientation.Horizontal };
            var uitbetaalTexts = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(20),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var uitbetaalTitle = new Label();
            uitbetaalTitle.SetBinding(Label.TextProperty, "UitbetaalDatumTitle");
            uitbetaalTexts.Children.Add(uitbetaalTitle);
            var uitbetaalSubtitle = new Label();
            uitbetaalSubtitle.SetDynamicResource(Label.StyleProperty, "LabelBoldStyle");
            uitbetaalSubtitle.SetBinding(Label.TextProperty, "UitbetaalDatumSubtitle");
            uitbetaalSubtitle.SetDynamicResource(Label.TextColorProperty, "UitbetaalDatumBannerTextColor");
            uitbetaalTexts.Children.Add(uitbetaalSubtitle);
            uitbetaalContent.Children.Add(uitbetaalTexts);
            uitbetaalContent.Children.Add(new Image {
                Source = "illustration_wekker",
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(20, 0)
            });
            uitbetaalFrame.Content = uitbetaalContent;
            uitbetaalBanner.Children.Add(uitbetaalFrame);
            mainStack.Children.Add(uitbetaalBanner);

            // Toeslag aanvragen banner
            var aanvragenBanner = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                Padding = new Thickness(10, 10, 10, 0)
            };
            aanvragenBanner.SetBinding(IsVisibleProperty, "ShowToeslagAanvragenBanner");

            var aanvragenFrame = new Frame { CornerRadius = 10f, HasShadow = false };
            aanvragenFrame.SetDynamicResource(BackgroundColorProperty, "ToeslagAanvragenBannerBgColor");

            var aanvragenContent = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0d };
            aanvragenContent.Children.Add(new Image {
                Source = "icon_huurbanner",
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(15, 0, 0, 0)
            });
            var aanvragenTexts = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(15),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var aanvragenTitle = new Label();
            aanvragenTitle.SetBinding(Label.TextProperty, "ToeslagAanvragenTitle");
            aanvragenTitle.SetDynamicResource(Label.StyleProperty, "LabelBoldStyle");
            aanvragenTexts.Children.Add(aanvragenTitle);
            var aanvragenSubtitle = new Label();
            aanvragenSubtitle.SetBinding(Label.TextProperty, "ToeslagAanvragenSubtitle");
            aanvragenSubtitle.SetDynamicResource(Label.StyleProperty, "MultiLineLabel");
            aanvragenTexts.Children.Add(aanvragenSubtitle);
            aanvragenContent.Children.Add(aanvragenTexts);
            aanvragenContent.Children.Add(new Image {
                Source = "icon_externe_link_grey",
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 15, 0)
            });
            aanvragenFrame.Content = aanvragenContent;
            aanvragenBanner.Children.Add(aanvragenFrame);
            mainStack.Children.Add(aanvragenBanner);

            // Toeslagen block
            var toeslagenBlock = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                Padding = new Thickness(0, 15, 0, 0)
            };
            toeslagenBlock.SetDynamicResource(BackgroundColorProperty, "BlockBackgroundColor");

            var yearSelector = new Grid {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(10, -10, 10, 10)
            };
            yearSelector.SetBinding(IsVisibleProperty, "ShowYearSelector");
            yearSelector.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });
            yearSelector.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            yearSelector.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            yearSelector.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });
            yearSelector.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });

            var segmentedControl = new CustomSegmentedBackgroundControl {
                Margin = new Thickness(0, 8),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(segmentedControl, 1);
            Grid.SetColumnSpan(segmentedControl, 2);
            segmentedControl.SetDynamicResource(CustomSegmentedBackgroundControl.SecondaryColorProperty, "SegmentedControlUnselectedColor");
            segmentedControl.SetDynamicResource(CustomSegmentedBackgroundControl.PrimaryColorProperty, "SegmentedControlSelectedColor");
            segmentedControl.SetValue(CustomSegmentedBackgroundControl.NumberOfSegmentsProperty, 2);
            segmentedControl.SetBinding(CustomSegmentedBackgroundControl.SelectedSegmentProperty, "SelectedSegment");
            yearSelector.Children.Add(segmentedControl);

            var firstYearLabel = new Label {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            AutomationProperties.SetIsInAccessibleTree(firstYearLabel, false);
            Grid.SetColumn(firstYearLabel, 1);
            firstYearLabel.SetBinding(Label.TextProperty, "FirstYear");
            firstYearLabel.SetBinding(Label.FontFamilyProperty, new Binding("SelectedSegment", converter: (IValueConverter)GetStaticResource("BoolToBoldFontConverter"), converterParameter: "0"));
            yearSelector.Children.Add(firstYearLabel);

            var lastYearLabel = new Label {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            AutomationProperties.SetIsInAccessibleTree(lastYearLabel, false);
            Grid.SetColumn(lastYearLabel, 2);
            lastYearLabel.SetBinding(Label.TextProperty, "LastYear");
            lastYearLabel.SetBinding(Label.FontFamilyProperty, new Binding("SelectedSegment", converter: (IValueConverter)GetStaticResource("BoolToBoldFontConverter"), converterParameter: "1"));
            yearSelector.Children.Add(lastYearLabel);

            var firstYearButton = new Button();
            if (Device.RuntimePlatform == Device.Android) { firstYearButton.Opacity = 0.00001; }
            firstYearButton.SetBinding(AutomationProperties.NameProperty, "A11YFirstYear");
            Grid.SetColumn(firstYearButton, 1);
            firstYearButton.SetBinding(Button.CommandProperty, "SelectSegmentCommand");
            firstYearButton.SetBinding(Button.CommandParameterProperty, "FirstYear");
            yearSelector.Children.Add(firstYearButton);

            var lastYearButton = new Button();
            if (Device.RuntimePlatform == Device.Android) { lastYearButton.Opacity = 0.00001; }
            lastYearButton.SetBinding(AutomationProperties.NameProperty, "A11YLastYear");
            Grid.SetColumn(lastYearButton, 2);
            lastYearButton.SetBinding(Button.CommandProperty, "SelectSegmentCommand");
            lastYearButton.SetBinding(Button.CommandParameterProperty, "LastYear");
            yearSelector.Children.Add(lastYearButton);
            toeslagenBlock.Children.Add(yearSelector);

            var meldingenStack = new StackLayout { Spacing = 0d };
            meldingenStack.SetBinding(IsVisibleProperty, "HasOpenstaandeMeldingen");
            meldingenStack.Children.Add(new MeldingenInBehandelingView { Margin = new Thickness(15, 0) });
            var meldingenDivider = new BoxView {
                Margin = new Thickness(15, 15, 0, 15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1d
            };
            Grid.SetColumnSpan(meldingenDivider, 3);
            Grid.SetRow(meldingenDivider, 1);
            meldingenDivider.SetDynamicResource(BackgroundColorProperty, "BorderColor");
            meldingenStack.Children.Add(meldingenDivider);
            toeslagenBlock.Children.Add(meldingenStack);

            var noToeslagenInfo = new StackLayout {
                Margin = new Thickness(20, 0, 20, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 15d,
                Padding = new Thickness(15)
            };
            noToeslagenInfo.SetDynamicResource(BackgroundColorProperty, "InfoBackgroundColor");
            noToeslagenInfo.SetBinding(IsVisibleProperty, new Binding("HasToeslagenInChosenYear", converter: (IValueConverter)GetStaticResource("InverseBoolConverter")));
            var noToeslagenIcon = new Image {
                Margin = new Thickness(0),
                Source = "icon_info.png",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };
            AutomationProperties.SetIsInAccessibleTree(noToeslagenIcon, false);
            noToeslagenInfo.Children.Add(noToeslagenIcon);
            var noToeslagenLabel = new Label {
                Margin = new Thickness(0, -5, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            noToeslagenLabel.SetDynamicResource(Label.StyleProperty, "InfoMessageLabel");
            noToeslagenLabel.SetBinding(Label.TextProperty, "NoToeslagenInfoText");
            noToeslagenInfo.Children.Add(noToeslagenLabel);
            toeslagenBlock.Children.Add(noToeslagenInfo);

            var differentYearBlock = new StackLayout {
                Spacing = 0d,
                Padding = new Thickness(20, 0, 20, 20)
            };
            differentYearBlock.SetDynamicResource(BackgroundColorProperty, "BlockBackgroundColor");
            differentYearBlock.SetBinding(IsVisibleProperty, "ShowDifferentYearMessage");
            var differentYearInfo = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 15d,
                Padding = new Thickness(15)
            };
            differentYearInfo.SetDynamicResource(BackgroundColorProperty, "InfoBackgroundColor");
            differentYearInfo.SetBinding(IsVisibleProperty, "ShowDifferentYearMessage");
            differentYearInfo.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, "ShowDifferentYearMessage");
            differentYearInfo.SetBinding(AutomationProperties.NameProperty, "DifferentYearMessage");
            var differentYearIcon = new Image {
                Margin = new Thickness(0),
                Source = "icon_info.png",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };
            AutomationProperties.SetIsInAccessibleTree(differentYearIcon, false);
            differentYearInfo.Children.Add(differentYearIcon);
            var differentYearLabel = new Label {
                Style = (Style)GetStaticResource("InfoMessageLabel"),
                Margin = new Thickness(0, -5, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            differentYearLabel.SetBinding(Label.TextProperty, "DifferentYearMessage");
            AutomationProperties.SetIsInAccessibleTree(differentYearLabel, false);
            differentYearInfo.Children.Add(differentYearLabel);
            differentYearBlock.Children.Add(differentYearInfo);
            toeslagenBlock.Children.Add(differentYearBlock);

            var toeslagenList = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                Margin = new Thickness(0, -15, 0, 0)
            };
            toeslagenList.SetBinding(BindableLayout.ItemsSourceProperty, "OntvangenToeslagen");
            toeslagenList.SetBinding(IsVisibleProperty, "HasToeslagenInChosenYear");
            var toeslagTemplate = CreateToeslagTemplate();
            BindableLayout.SetItemTemplate(toeslagenList, toeslagTemplate);
            toeslagenBlock.Children.Add(toeslagenList);
            mainStack.Children.Add(toeslagenBlock);

            // Inkomen option
            var inkomenOption = new StackLayout();
            inkomenOption.SetBinding(IsVisibleProperty, "ShowInkomenOption");
            var inkomenBlock = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                Padding = new Thickness(15)
            };
            inkomenBlock.SetDynamicResource(BackgroundColorProperty, "BlockBackgroundColor");
            var inkomenGrid = new Grid { ColumnSpacing = 15d };
            inkomenGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            inkomenGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            inkomenGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var inkomenTap = new TapGestureRecognizer();
            inkomenTap.SetBinding(TapGestureRecognizer.CommandProperty, "InkomenWijzigenCommand");
            inkomenGrid.GestureRecognizers.Add(inkomenTap);

            var inkomenIcon = new Image {
                Source = "icon_jaarinkomen",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(inkomenIcon, 0);
            Grid.SetRow(inkomenIcon, 0);
            inkomenGrid.Children.Add(inkomenIcon);

            var inkomenTexts = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(inkomenTexts, 1);
            Grid.SetRow(inkomenTexts, 0);
            var inkomenTitle = new Label { VerticalOptions = LayoutOptions.Center };
            inkomenTitle.SetBinding(Label.TextProperty, "JaarinkomenTitle");
            inkomenTexts.Children.Add(inkomenTitle);
            inkomenGrid.Children.Add(inkomenTexts);

            var inkomenNext = new Image {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Source = "icon_next_grey"
            };
            Grid.SetColumn(inkomenNext, 2);
            Grid.SetRow(inkomenNext, 0);
            AutomationProperties.SetIsInAccessibleTree(inkomenNext, false);
            inkomenGrid.Children.Add(inkomenNext);

            inkomenBlock.Children.Add(inkomenGrid);
            inkomenOption.Children.Add(inkomenBlock);
            mainStack.Children.Add(inkomenOption);

            contentGrid.Children.Add(mainStack);
            scrollView.Content = contentGrid;
            refreshView.Content = scrollView;
            rootGrid.Children.Add(refreshView);
            SetValue(ContentPage.ContentProperty, rootGrid);
        }

        private object GetStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
