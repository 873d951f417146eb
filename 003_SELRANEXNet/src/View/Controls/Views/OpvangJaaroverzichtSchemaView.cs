/*
 * Draws a year overview as a grid: a title column followed by 24 half-month columns. Each item of
 * a bound collection adds a header row and then one row per swimlane, and each lane's date ranges
 * are placed as framed blocks over twelve month background cells. Setting ItemsSource subscribes
 * to the collection's change events, and both the replacement and every later change call Render,
 * which throws away and rebuilds the whole grid. Render creates the shared _grid field before
 * RenderHeaderRow and RenderSwimlane add rows and children to it, so those two depend on being
 * called from inside Render. CalculateRange turns each range's start and end dates into a start
 * column and a column span. Taps on header info icons and on range blocks are passed to the
 * bindable command properties, which are read when the tap happens.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Helpers;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Views
{
    public class OpvangJaaroverzichtSchemaView : StackLayout
    {
        /// <summary>
        /// Width of one half-month column, used unless the measured month label is wider than 50,
        /// in which case every half-month column is 50 wide.
        /// </summary>
        private const int HalfColumnWidth = 25;
        /// <summary>
        /// Side length of the corner triangle markers drawn in range blocks.
        /// </summary>
        private const int TriangleWidth = 21;

        /// <summary>
        /// Command run with a null parameter when the info icon of a header row is tapped, and only
        /// if CanExecute(null) returns true.
        /// </summary>
        public static readonly BindableProperty KoiTappedCommandProperty =
            BindableProperty.Create(
                "Command",
                typeof(ICommand),
                typeof(OpvangJaaroverzichtSchemaView));

        /// <summary>
        /// Command run for range blocks marked IsClickableDeeljaar; it gets a
        /// SchemaViewEntryTappedParameter holding that range's Parameter.
        /// </summary>
        public static readonly BindableProperty EntryTappedCommandProperty =
            BindableProperty.Create(
                "Command",
                typeof(ICommand),
                typeof(OpvangJaaroverzichtSchemaView));

        /// <summary>
        /// Command run for range blocks flagged as out of bounds, missing, a definitive stop or
        /// with incompatible types, with the same parameter shape as EntryTappedCommand.
        /// </summary>
        public static readonly BindableProperty KOOHoursEntryTappedCommandProperty =
            BindableProperty.Create(
                "Command",
                typeof(ICommand),
                typeof(OpvangJaaroverzichtSchemaView));

        /// <summary>
        /// Any change of this property, including to null, goes through OnItemsSourceChanged and
        /// ends in a full re-render.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                "ItemsSource",
                typeof(ObservableCollection<KoiSchemaViewModel>),
                typeof(OpvangJaaroverzichtSchemaView),
                propertyChanged: OnItemsSourceChanged);

        /// <summary>
        /// Replaced on every Render; the render helpers add rows and cells to whichever instance is
        /// current.
        /// </summary>
        private Grid _grid;

        /// <summary>
        /// Children are laid out side by side with no gaps; after rendering, the rebuilt grid is
        /// the only child.
        /// </summary>
        public OpvangJaaroverzichtSchemaView()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = 0;
        }

        public ICommand EntryTappedCommand
        {
            get => (ICommand) GetValue(EntryTappedCommandProperty);
            set
            {
                // The equality check only skips redundant sets made through this wrapper; bindings
                // set the BindableProperty directly and do not pass through here.
                if (Equals(EntryTappedCommand, value))
                {
                    return;
                }

                SetValue(EntryTappedCommandProperty, value);
                OnPropertyChanged(nameof(EntryTappedCommand));
            }
        }

        public ICommand KoiTappedCommand
        {
            get => (ICommand) GetValue(KoiTappedCommandProperty);
            set
            {
                if (Equals(KoiTappedCommand, value))
                {
                    return;
                }

                SetValue(KoiTappedCommandProperty, value);
                OnPropertyChanged(nameof(KoiTappedCommand));
            }
        }

        public ICommand KOOHoursEntryTappedCommand
        {
            get => (ICommand) GetValue(KOOHoursEntryTappedCommandProperty);
            set
            {
                if (Equals(KOOHoursEntryTappedCommand, value))
                {
                    return;
                }

                SetValue(KOOHoursEntryTappedCommandProperty, value);
                OnPropertyChanged(nameof(KOOHoursEntryTappedCommand));
            }
        }

        public ObservableCollection<KoiSchemaViewModel> ItemsSource
        {
            get => (ObservableCollection<KoiSchemaViewModel>) GetValue(ItemsSourceProperty);
            set
            {
                if (Equals(ItemsSource, value))
                {
                    return;
                }

                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one, so only
        /// the current collection can trigger re-renders, then redraws once for the replacement
        /// itself. When newValue is null nothing is subscribed and Render leaves the view empty.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            OpvangJaaroverzichtSchemaView control = (OpvangJaaroverzichtSchemaView) bindable;
            if(oldValue is ObservableCollection<KoiSchemaViewModel> oldItems)
            {
                oldItems.CollectionChanged -= control.OnItemsSourceCollectionChanged;
            }

            if(newValue is ObservableCollection<KoiSchemaViewModel> newItems)
            {
                newItems.CollectionChanged += control.OnItemsSourceCollectionChanged;
            }
            control.Render();
        }

        /// <summary>
        /// Any add, remove, replace, move or reset rebuilds the whole grid rather than updating the
        /// affected rows.
        /// </summary>
        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Render();
        }

        private void Render()
        {
            // Clearing before the null check means a null ItemsSource leaves the control empty
            // instead of showing the previous grid.
            Children.Clear();

            if (ItemsSource == null) return;

            _grid = new Grid
                     {
                         ColumnSpacing = 0,
                         RowSpacing = 0,
                         HorizontalOptions = LayoutOptions.FillAndExpand
                     };

            // Column 0 holds the header names and lane titles and sizes itself to them.
            _grid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});

            Children.Add(_grid);

            // A sample month abbreviation, August formatted with "MMM" in the current culture, is
            // measured to decide whether the half-month columns must be widened.
            var labelOfMonth = new Label
            {
                Style = (Style)Application.Current.Resources["SchemaBoldValueLabel"],
                Text = new DateTime(1900, 8, 1).ToString("MMM").Substring(0, 3).FirstCharToUpper()
            };

            // Width reported by the ICalculateButtonWidth service for the label text at the
            // label's font size.
            var calculator =
                ServiceContainer.Resolve<ICalculateButtonWidth>()
                        .CalculateWidth(
                             labelOfMonth.Text,
                             labelOfMonth.FontSize);

            // 24 columns, two per month. A measured width of 38 gives 25-wide columns and 56 gives
            // 50-wide ones; exactly 50 still gives 25.
            for (int i = 0; i < 24; i++)
            {
                _grid.ColumnDefinitions.Add(
                    new ColumnDefinition {Width = calculator > 50 ? 50 : HalfColumnWidth});
            }

            // Rows are numbered without gaps across all items: an item with two lanes takes rows 0
            // to 2, and the next item's header is row 3. Only row 0 gets month names.
            var rowIndex = 0;
            foreach (var koiSchemaViewModel in ItemsSource)
            {
                RenderHeaderRow(koiSchemaViewModel, rowIndex);
                rowIndex++;

                for (var j = 0; j < koiSchemaViewModel.Swimlanes.Count; j++)
                {
                    var lanesCount = koiSchemaViewModel.Swimlanes.Count;
                    // The first and last flags steer borders and padding; a lone lane passes true
                    // for first, last and isOneLane together.
                    RenderSwimlane(koiSchemaViewModel.Swimlanes[j], rowIndex, j == 0, j == lanesCount - 1,
                                   koiSchemaViewModel.Swimlanes.Count == 1);
                    rowIndex++;
                }
            }
        }

        /// <summary>
        /// Adds one grid row for a lane: the title in column 0, twelve background month cells, and
        /// one framed block per range placed by CalculateRange.
        /// </summary>
        private void RenderSwimlane(SwimlaneViewModel swimlane, int rowIndex, bool first, bool last, bool isOneLane)
        {
            // A lone lane gets a fixed height of 70; lanes in a group size to their content.
            if (isOneLane)
            {
                _grid.RowDefinitions.Add(new RowDefinition {Height = 70});
            }
            else
            {
                _grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            }

            var labelStack = new StackLayout();
            var label = new Label
                        {
                            Text = swimlane.Title,
                            FontFamily = swimlane.FontFamily,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Margin = new Thickness(0, 0, 20, 0),
                            Style = (Style)Application.Current.Resources["MultiLineLabel"]
                        };

            // The lane title is kept out of the accessibility tree; ranges can expose their own
            // description through A11yText below.
            AutomationProperties.SetIsInAccessibleTree(label, false);
            labelStack.Children.Add(label);

            _grid.Children.Add(labelStack, 0, rowIndex);

            // A bottom line goes under the title only for middle lanes or a lone lane, so in a
            // group of two neither lane gets one. The single | gives the same result as || here
            // because both sides are plain bools.
            if ((!first && !last) | isOneLane)
            {
                labelStack.Children.Add(
                    new BoxView
                    {
                        BackgroundColor = (Color) Application.Current.Resources["BorderColor"],
                        HeightRequest = 1,
                        VerticalOptions = LayoutOptions.End
                    });
            }

            // Month i covers columns 2i-1 and 2i, so each background cell spans both halves, and
            // its 1-wide BoxView at the right end draws the divider between months.
            for (int i = 1; i <= 12; i++)
            {
                var dayStack = new StackLayout
                               {
                                   HorizontalOptions = LayoutOptions.FillAndExpand,
                                   VerticalOptions = LayoutOptions.FillAndExpand,
                                   BackgroundColor = (Color) Application.Current.Resources["EntryInactiveColor"]
                               };

                dayStack.Children.Add(
                    new BoxView
                    {
                        BackgroundColor = (Color) Application.Current.Resources["BlockBackgroundColor"],
                        HorizontalOptions = LayoutOptions.End,
                        WidthRequest = 1,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    });

                _grid.Children.Add(dayStack, i * 2 - 1, rowIndex);
                Grid.SetColumnSpan(dayStack, 2);
            }

            // Ranges are added after the background cells of the same row, so they are placed over
            // them.
            foreach (var range in swimlane.Ranges)
            {
                CalculateRange(range, out var startIndex, out var colspan);
                // The corner triangle appears only in the first lane, and only for ranges marked
                // IsAfgetopt or spanning fewer than three half-month columns.
                var hideTopLine = first && (range.IsAfgetopt || colspan < 3);

                // The frame's BlockBackgroundColor shows only through the padding set further
                // down, so that padding forms a thin edge around the coloured content.
                var frame = new Frame
                            {
                                BackgroundColor = (Color) Application.Current.Resources["BlockBackgroundColor"],
                                CornerRadius = 0,
                                HasShadow = false
                            };

                if (range.IsClickableDeeljaar)
                {
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    // The handler captures this iteration's range, so each block sends its own
                    // Parameter, and EntryTappedCommand is read only when the tap happens.
                    tapGestureRecognizer.Tapped += (s, e) =>
                                                   {
                                                       EntryTappedCommand?.Execute(
                                                           new SchemaViewEntryTappedParameter()
                                                           {
                                                               Parameter = range.Parameter,
                                                               IsClickable = true
                                                           });
                                                   };

                    frame.GestureRecognizers.Add(tapGestureRecognizer);
                }

                // A block that is clickable and also flagged gets both this recognizer and the one
                // above on the same frame.
                if (range.IsOutOfBoundsValue || range.IsMissingValue || range.IsKooDefinitieveStop || range.AreKooAndKlantbeeldGastouderTypesIncompatible)
                {
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += (s, e) =>
                        KOOHoursEntryTappedCommand?.Execute(
                                                            new SchemaViewEntryTappedParameter
                                                            {
                                                                Parameter = range.Parameter,
                                                                IsClickable = true
                                                            });
                    frame.GestureRecognizers.Add(tapGestureRecognizer);
                }

                // ChangeBackgroundAndTextColor switches the fill to InteractiveTextColor, and
                // further down it also switches the label style and both triangle colours.
                var color = range.ChangeBackgroundAndTextColor
                                ? (Color) Application.Current.Resources["InteractiveTextColor"]
                                : (Color) Application.Current.Resources["TableBackgroundColor"];

                var child = new StackLayout
                            {
                                Spacing = 0,
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = color
                            };

                // The inner grid lets the triangles lie over the content stack in the same cell.
                var grid = new Grid {Padding = 0, Margin = 0, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand};

                grid.Children.Add(child);

                if (hideTopLine)
                {
                    Color lineColor = range.ChangeBackgroundAndTextColor
                                          ? (Color) Application.Current.Resources["InfoBackgroundColor"]
                                          : (Color) Application.Current.Resources["InteractiveColor"];

                    var triangle = new TriangleControl
                    {
                        WidthRequest = TriangleWidth,
                        HeightRequest = TriangleWidth,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        PrimaryColor = lineColor
                    };

                    grid.Children.Add(triangle);
                }

                // Uses the same flags that attach the KOOHoursEntryTappedCommand recognizer. The
                // triangle is added after any hideTopLine triangle, so both sit in the top-left
                // corner and this one is added last.
                if (range.IsMissingValue || range.IsOutOfBoundsValue || range.IsKooDefinitieveStop || range.AreKooAndKlantbeeldGastouderTypesIncompatible)
                {
                    Color infoColor = range.ChangeBackgroundAndTextColor
                                          ? (Color) Application.Current.Resources["InfoBackgroundColor"]
                                          : (Color) Application.Current.Resources["TableTriangleColor"];

                    var infoIcon = new TriangleControl
                    {
                        WidthRequest = TriangleWidth,
                        HeightRequest = TriangleWidth,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        PrimaryColor = infoColor
                    };

                    grid.Children.Add(infoIcon);
                }
                // Blocks with a colspan of 1 show only their colour and triangles, with no icon or
                // value.
                if (colspan >= 2)
                {
                    var labelStyle = range.ChangeBackgroundAndTextColor
                                         ? (Style) Application.Current.Resources["SchemaBoldWhiteValueLabel"]
                                         : (Style) Application.Current.Resources["SchemaValueLabel"];

                    // Out-of-bounds and incompatible-type ranges show an icon instead of their
                    // value; missing values and definitive stops still show range.Value.
                    if (range.IsOutOfBoundsValue || range.AreKooAndKlantbeeldGastouderTypesIncompatible)
                    {
                        var invalidIcon = new Image
                        {
                            Source = "icon_invalid.png",
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        };

                        invalidIcon.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);

                        child.Children.Add(invalidIcon);
                    }
                    else
                     {
                        var childLabel = new Label
                                         {
                                             Text = range.Value,
                                             Margin = new Thickness(0),
                                             Style = labelStyle,
                                             HorizontalOptions = LayoutOptions.CenterAndExpand,
                                             VerticalOptions = LayoutOptions.CenterAndExpand
                                         };

                         childLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
                         
                         child.Children.Add(childLabel);
                     }
                }

                // Only ranges with A11yText become accessible elements, using that text as the
                // name and the AC022 resource as help text; the icon and value label stay out of
                // the tree.
                if (!string.IsNullOrEmpty(range.A11yText))
                {
                    child.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                    child.SetValue(AutomationProperties.NameProperty,
                                   range.A11yText);
                    child.SetValue(AutomationProperties.HelpTextProperty, SELRANEX.Net.Resources.Resources.AC022);
                }


                // An odd startIndex means the block starts in the first half of a month, right
                // after the previous month's background divider, so it gets no left padding; a
                // block that starts in a second half gets a 1-wide left edge.
                var isEven = startIndex % 2 == 1;

                if (isOneLane)
                {
                    // A lone lane's block has a 1-wide edge at the top, right and bottom.
                    frame.Padding = new Thickness(isEven? 0 : 1, 1, 1, 1);
                }
                else
                {
                    // In a group the first lane gets only top padding and the later lanes only
                    // bottom padding: with three lanes, lanes 1 and 2 share no line between them,
                    // while lane 2's bottom edge separates it from lane 3.
                    frame.Padding = new Thickness(isEven? 0 : 1,  first? 1 : 0, 1, first? 0 : 1);
                }

                frame.Content = grid;
                // Span from CalculateRange; for example startIndex 5 with colspan 3 covers all of
                // March and the first half of April.
                _grid.Children.Add(frame, startIndex, rowIndex);
                Grid.SetColumnSpan(frame, colspan);
            }
        }

        /// <summary>
        /// Maps a date range onto half-month columns. Column 0 holds the titles, and month m fills
        /// columns 2m-1 and 2m. Months of a later year count on after December.
        /// </summary>
        private void CalculateRange(SwimlaneRangeViewModel range, out int startIndex, out int colspan)
        {
            // Month m starts at column 2m-1, so March gives 5; the default span is one half-month
            // column.
            startIndex = range.StartDate.Month * 2 - 1;
            colspan = 1;
            // End month counted from the start year: a range that ends in February of the
            // following year gives 14.
            var endMonth = range.EndDate.Month + (range.EndDate.Year - range.StartDate.Year) * 12;

            // Only the month numbers are compared. Start on days 1–7 with end on day 16 or later
            // fills both halves: 3–20 March gives startIndex 5 and colspan 2. A start on day 8 or
            // later with end on day 16 or later moves to the second half: 10–20 March gives 6 and
            // 1. Any other pair, such as 3–10 March, keeps 5 and 1.
            if (range.StartDate.Month == range.EndDate.Month)
            {
                if (range.StartDate.Day >= 1 && range.StartDate.Day <= 7 && range.EndDate.Day >= 16 &&
                    range.EndDate.Day <= 31)
                {
                    colspan = 2;
                }
                else if (range.StartDate.Day >= 8 && range.StartDate.Day <= 31 && range.EndDate.Day >= 16 &&
                         range.EndDate.Day <= 31)
                {
                    startIndex = startIndex + 1;
                }
            }
            else if (endMonth == range.StartDate.Month + 1 && range.StartDate.Day >= 23 &&
                     range.StartDate.Day <= 31)
            {
                startIndex = startIndex + 2;

                if (range.EndDate.Day >= 23 && range.EndDate.Day <= 31)
                {
                    colspan = 2;
                }
                else
                {
                    return;
                }
            }
            else
            {
               
                // Other ranges start with two columns for each month from the start month up to,
                // but not including, the end month, then adjust by days. For 3 March to 20 May:
                // (5-3)*2 = 4, and an end day of 7–22 adds May's first half for 5. An end day of
                // 23 or later adds both halves of May, and an end day of 1–6 adds nothing.
                colspan = (endMonth - range.StartDate.Month) * 2;

                if (range.StartDate.Day >= 1 && range.StartDate.Day <= 7)
                {
                    if (range.EndDate.Day >= 7 && range.EndDate.Day <= 22)
                    {
                          colspan++;
                    }
                    else if (range.EndDate.Day >= 23)
                    {
                         colspan = colspan + 2;
                    }

                }
                else if (range.StartDate.Day >= 8 && range.StartDate.Day <= 22)
                {
                    // A start on days 8–22 begins in the second half of the start month: 10 March
                    // to 5 May gives startIndex 6 and colspan 4-1 = 3, ending with April. 10 March
                    // to 28 May gives 5.
                    startIndex = startIndex + 1;

                    if (range.EndDate.Day <= 7)
                    {
                        colspan--;
                    }
                    else if (range.EndDate.Day > 7 && range.EndDate.Day <= 22)
                    {
                        // nothing
                    }
                    else
                    {
                        colspan++;
                    }
                }
                else if (range.StartDate.Day >= 23)
                {
                    // A start on day 23 or later skips the start month: 25 March to 5 May gives
                    // startIndex 7 and colspan 2, which is April only. An end day of 23 or later
                    // keeps the span as computed, covering April and May.
                    startIndex = startIndex + 2;

                    if (range.EndDate.Day <= 7)
                    {
                        colspan = colspan - 2;
                    }
                    else if (range.EndDate.Day > 7 && range.EndDate.Day <= 22)
                    {
                        colspan--;
                    }
                }
            }
        }

        /// <summary>
        /// Adds an auto-height row with the item's name, validation icon and info icon in column 0,
        /// plus twelve month cells spanning the half-month columns.
        /// </summary>
        private void RenderHeaderRow(KoiSchemaViewModel koiSchemaViewModel, int rowIndex)
        {
            _grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

            // Requests a width of 210 for the header content, which the auto-sized column 0 takes
            // into account.
            var stackLayout = new StackLayout
                              {
                                  Spacing = 0,
                                  WidthRequest = 210
                              };

            // The command is read when the tap happens, so a KoiTappedCommand set after rendering
            // is still used.
            var recognizer = new TapGestureRecognizer();
            // KoiTappedCommand is read and checked with CanExecute(null) at tap time, so a command
            // bound after rendering still works.
            recognizer.Tapped += (s, e) =>
                                 {
                                     var command = KoiTappedCommand;
                                     if (command != null && command.CanExecute(null))
                                     {
                                         command.Execute(null);
                                     }
                                 };

            var childStack = new StackLayout {Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(0, 10)};

            var childStackImage = new Image {Source = "icon_validation.png"};
            childStackImage.IsVisible = koiSchemaViewModel.ShowIcon;
            childStackImage.Margin = new Thickness(0, 0, 10, 0);

            var childStackLabel = new Label
                                  {
                                      Style = (Style) Application.Current.Resources["BoldMultiLineLabelStyle"],
                                      Text = koiSchemaViewModel.Naam,
                                      VerticalOptions = LayoutOptions.CenterAndExpand,
                                      Padding = 0,
                                      Margin = new Thickness(0, 0, 10, 0),
                                      LineBreakMode = LineBreakMode.WordWrap
                                  };

            var infoImage = new Image { Source = "button_info.png" };

            // Both icons are exposed to accessibility and the name label is hidden.
            AutomationProperties.SetIsInAccessibleTree(childStackImage, true);
            AutomationProperties.SetIsInAccessibleTree(childStackLabel, false);
            AutomationProperties.SetIsInAccessibleTree(infoImage, true);

            // Only the info image reacts to taps; the name and the rest of the row do not.
            infoImage.GestureRecognizers.Add(recognizer);

            childStack.Children.Add(childStackImage);
            childStack.Children.Add(childStackLabel);
            childStack.Children.Add(infoImage);
            stackLayout.Children.Add(childStack);
            _grid.Children.Add(stackLayout, 0, rowIndex);

            stackLayout.Children.Add(
                new BoxView
                        {
                            BackgroundColor = (Color) Application.Current.Resources["BorderColor"],
                            HeightRequest = 1,
                            VerticalOptions = LayoutOptions.End
                        });

            for (int i = 1; i <= 12; i++)
            {
                // Right padding of 1 on a transparent frame leaves a 1-wide gap at the right of
                // each month cell.
                var frame = new Frame
                            {
                                Padding = new Thickness(0, 0, 1, 0),
                                HasShadow = false,
                                CornerRadius = 0,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.Transparent
                            };

                var cellStack = new StackLayout
                                {
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand
                                };

                // Only the first item's header row, which is row 0, shows month names; later
                // header rows get a filled cell instead.
                if (rowIndex == 0)
                {
                    // Year 1900 is fixed and only the month is used; the abbreviation is formatted
                    // the same way as the measured label in Render.
                    var date = new DateTime(1900, i, 1);
                    var cellStackLabel = new Label
                                         {
                                             Style = (Style)Application.Current.Resources["SchemaBoldValueLabel"],
                                             Text = date.ToString("MMM").Substring(0, 3).FirstCharToUpper(),
                                             HorizontalTextAlignment = TextAlignment.Center,
                                             VerticalOptions = LayoutOptions.EndAndExpand,
                                             Margin = new Thickness(0, 9)
                                         };

                    AutomationProperties.SetIsInAccessibleTree(cellStackLabel, false);
                    cellStack.Children.Add(cellStackLabel);
                }
                else
                {
                    // The BoxView fills the cell with BorderColor, so later header rows show a
                    // solid band across the months, broken only by the 1-wide gaps.
                    cellStack.Children.Add(new BoxView
                                           {
                                               BackgroundColor = (Color) Application.Current.Resources["BorderColor"],
                                               HorizontalOptions = LayoutOptions.FillAndExpand,
                                               VerticalOptions = LayoutOptions.FillAndExpand
                                           });
                }

                frame.Content = cellStack;
                _grid.Children.Add(frame, i * 2 - 1, rowIndex);
                Grid.SetColumnSpan(frame, 2);
            }
        }
    }
}
