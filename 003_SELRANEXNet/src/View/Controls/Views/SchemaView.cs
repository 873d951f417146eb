/*
 * Renders a year chart as a grid with a title column and 24 half-month columns. For each
 * KoiSchemaViewModel it adds a header row, then one row per swimlane, and after all of them a
 * footer row. Assigning ItemsSource triggers Render, which clears the view and builds a fresh grid
 * into the _grid field. It then calls the row methods in order, passing a running row index.
 * CalculateRange places each range in a swimlane, and the range is drawn as a tappable frame that
 * passes its Parameter to EntryTappedCommand. Colours and styles are looked up by key in the
 * application resources.
 */
using System;
using System.Collections.Generic;
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Resources;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Views
{
    public class SchemaView : StackLayout
    {
        /// <summary>
        /// This property has no change callback. Tap handlers read EntryTappedCommand when a tap
        /// happens, so assigning a new command takes effect without re-rendering.
        /// </summary>
        public static readonly BindableProperty EntryTappedCommandProperty = BindableProperty.Create(
            propertyName: "Command",
            returnType: typeof(System.Windows.Input.ICommand),
            declaringType: typeof(SchemaView),
            defaultValue: null);

        /// <summary>
        /// A change calls OnItemsSourceChanged, which rebuilds the whole view. Only a new list
        /// reference counts as a change, so adding to or removing from the current list does not
        /// redraw.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource),
            typeof(List<KoiSchemaViewModel>),
            typeof(SchemaView),
            propertyChanged: OnItemsSourceChanged);

        /// <summary>
        /// Created by Render and filled by RenderHeaderRow, RenderSwimlane and RenderFooterRow,
        /// which assume Render has already created it in the current pass.
        /// </summary>
        private Grid _grid;
        /// <summary>
        /// Used as both width and height of the square triangle marker placed at the start of a
        /// range's frame.
        /// </summary>
        private const int TriangleWidth = 21;

        public SchemaView()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = 0;
        }

        public System.Windows.Input.ICommand EntryTappedCommand
        {
            get => (System.Windows.Input.ICommand) GetValue(EntryTappedCommandProperty);
            set
            {
                // Assigning the same command again skips SetValue and the extra change
                // notification.
                if (Equals(EntryTappedCommand, value))
                {
                    return;
                }

                SetValue(EntryTappedCommandProperty, value);
                OnPropertyChanged(nameof(EntryTappedCommand));
            }
        }

        public List<KoiSchemaViewModel> ItemsSource
        {
            get => (List<KoiSchemaViewModel>) GetValue(ItemsSourceProperty);
            set
            {
                // Reassigning the same list instance returns early, so no re-render happens.
                if (Equals(ItemsSource, value))
                {
                    return;
                }

                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        /// <summary>
        /// BindableProperty needs a static callback, so this one forwards to the instance whose
        /// value changed.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SchemaView) bindable).Render();
        }

        private void Render()
        {
            // Every call rebuilds everything from scratch, and a null ItemsSource leaves the view
            // empty.
            Children.Clear();

            if (ItemsSource == null)
            {
                return;
            }

            _grid = new Grid {ColumnSpacing = 0, RowSpacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand};
            // Column 0 sizes to its widest content. Month m later occupies columns 2m-1 and 2m, so
            // March is columns 5 and 6.
            _grid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
            Children.Add(_grid);

            // Measures the three-letter abbreviation of month 8 in the bold schema style through
            // the ICalculateButtonWidth service. If it is wider than 50, every half-month column
            // is 50 wide, otherwise 25.
            var month = new Label {Style = (Style) Application.Current.Resources["SchemaBoldValueLabel"]};
            month.Text = new DateTime(1900, 8, 1).ToString("MMM").Substring(0, 3);
            var width = ServiceContainer.Resolve<ICalculateButtonWidth>()
                .CalculateWidth(month.Text, month.FontSize, false);

            for (var i = 0; i < 24; i++)
            {
                _grid.ColumnDefinitions.Add(new ColumnDefinition
                    {Width = width > 50 ? 50 : 25});
            }

            // rowIndex advances once per header and once per swimlane. Two items with 3 lanes and
            // 1 lane fill rows 0 to 5, and the footer goes in row 6.
            var rowIndex = 0;
            foreach (var koiSchemaViewModel in ItemsSource)
            {
                RenderHeaderRow(koiSchemaViewModel, rowIndex);
                rowIndex++;
                for (var i = 0; i < koiSchemaViewModel.Swimlanes.Count; i++)
                {
                    // first marks the lane directly under the header. isOneLane selects the
                    // fixed-height row and the fuller borders.
                    RenderSwimlane(koiSchemaViewModel.Swimlanes[i], rowIndex, i == 0,
                        koiSchemaViewModel.Swimlanes.Count == 1);
                    rowIndex++;
                }
            }

            RenderFooterRow(rowIndex);
        }

        private void RenderFooterRow(int rowIndex)
        {
            // A 10-high strip of border-coloured month blocks, each spanning both half-month
            // columns with a 1-unit right margin, so the gaps between months continue below the
            // last lane.
            _grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(10)
            });

            for (var i = 1; i <= 12; i++)
            {
                var borderBox = new BoxView
                {
                    Margin = new Thickness(0, 0, 1, 0),
                    BackgroundColor = (Color) Application.Current.Resources["BorderColor"],
                };

                _grid.Children.Add(borderBox, i * 2 - 1, rowIndex);
                Grid.SetColumnSpan(borderBox, 2);
            }
        }

        private void RenderSwimlane(SwimlaneViewModel swimlane, int rowIndex, bool first, bool isOneLane)
        {
            // A lone lane gets a fixed height of 70, while lanes in a group size to their content.
            if (isOneLane)
            {
                _grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(70)
                });
            }
            else
            {
                _grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });
            }

            var stack = new StackLayout();
            var title = new Label {Text = swimlane.Title, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(0, 0, 20, 0)};
            AutomationProperties.SetIsInAccessibleTree(title, false);
            stack.Children.Add(title);
            _grid.Children.Add(stack, 0, rowIndex);
            // The rule under the title is drawn for every lane except the first of several, and a
            // single lane always gets it.
            if (!first | isOneLane)
            {
                stack.Children.Add(new BoxView
                {
                    BackgroundColor = (Color) Application.Current.Resources["BorderColor"], HeightRequest = 1,
                    VerticalOptions = LayoutOptions.End
                });
            }

            for (var i = 1; i <= 12; i++)
            {
                // Month background: a border-coloured cell whose end-aligned, 1-wide box in the
                // block colour draws a divider at the month's right edge.
                var cellStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)Application.Current.Resources["BorderColor"]
                };
                cellStack.Children.Add(new BoxView
                {
                    BackgroundColor = (Color) Application.Current.Resources["BlockBackgroundColor"],
                    HorizontalOptions = LayoutOptions.End,WidthRequest = 1,
                    VerticalOptions = LayoutOptions.FillAndExpand
                });

                _grid.Children.Add(cellStack, i * 2 - 1, rowIndex);
                Grid.SetColumnSpan(cellStack, 2);
            }

            foreach (var range in swimlane.Ranges)
            {
                // Turns the range's dates into a first column and a span; see CalculateRange for
                // the day rules.
                CalculateRange(range, out var startIndex, out var colspan);

                // The triangle marker appears only in the first lane, and only when the range has
                // IsAfgetopt set or is narrower than 3 columns, which is also the width below
                // which the value label is left out.
                var showTriangle = first && (range.IsAfgetopt || colspan < 3);

                var gestureRecognizer = new TapGestureRecognizer();
                // Each handler captures its own range, because a foreach variable is scoped per
                // iteration, and it always reports IsClickable as true.
                gestureRecognizer.Tapped +=
                    (s, e) =>
                    {
                        EntryTappedCommand?.Execute(new SchemaViewEntryTappedParameter {Parameter =  range.Parameter, IsClickable = true});
                    };

                // The frame's block-coloured background shows through its padding around the inner
                // layout, drawing a 1-unit edge on each padded side.
                var frame = new Frame {CornerRadius = 0, HasShadow = false, BackgroundColor = (Color) Application.Current.Resources["BlockBackgroundColor"]};
                frame.GestureRecognizers.Add(gestureRecognizer);

                var stackLayout = new StackLayout {Spacing = 0, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = (Color)Application.Current.Resources["TableBackgroundColor"]};

                if (showTriangle)
                {
                    // InfoBackgroundColor when ChangeBackgroundAndTextColor is set, otherwise
                    // InteractiveColor.
                    var triangleColor = range.ChangeBackgroundAndTextColor
                        ? (Color) Application.Current.Resources["InfoBackgroundColor"]
                        : (Color) Application.Current.Resources["InteractiveColor"];
                    var triangleControl = new TriangleControl
                    {
                        WidthRequest = TriangleWidth, 
                        HeightRequest = TriangleWidth, 
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        PrimaryColor = triangleColor
                    };
                    stackLayout.Children.Add(triangleControl);
                }

                // Ranges that span 1 or 2 columns get no value text.
                if (colspan > 2)
                {
                    var day = new Label
                    {
                        Text = range.Value,
                        Margin = new Thickness(0),
                        Style = (Style) Application.Current.Resources["SchemaValueLabel"],
                        HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand
                    };
                    day.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
                    stackLayout.Children.Add(day);
                }

                // The child labels are kept out of the accessibility tree, so with A11yText set
                // the inner layout becomes the single accessible element, named by that text and
                // given a shared help text.
                if (!string.IsNullOrEmpty(range.A11yText))
                {
                    stackLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                    stackLayout.SetValue(AutomationProperties.NameProperty, range.A11yText);
                    stackLayout.SetValue(AutomationProperties.HelpTextProperty, SELRANEX.Net.Resources.Resources.AC022);
                }

                // True when startIndex is odd, meaning the range starts in the first half of a
                // month (column 5 for early March), which drops the left padding to 0.
                var even = startIndex % 2 == 1;

                if (isOneLane)
                {
                    // A lone lane gets top and bottom edges as well.
                    frame.Padding = new Thickness(even ? 0 : 1, 1, 1, 1);
                }
                else
                {
                    // In a group of lanes, the first lane gets a top edge but no bottom edge, and
                    // every later lane gets a bottom edge but no top edge.
                    frame.Padding = new Thickness(even ? 0 : 1, first ? 1 : 0, 1, first ? 0 : 1);
                }

                frame.Content = stackLayout;

                // Added after the month cells of the same row, so the frame is drawn over them.
                _grid.Children.Add(frame, startIndex, rowIndex);
                Grid.SetColumnSpan(frame, colspan);
            }
        }

        /// <summary>
        /// Maps a date range onto half-month columns. Months of a later year count on after
        /// December, so ranges crossing a year end run past the last month column. Example:
        /// 10 March to 20 May gives start 6 and span 4, which is columns 6 to 9.
        /// </summary>
        private void CalculateRange(SwimlaneRangeViewModel range, out int startIndex, out int colspan)
        {
            // Starts at the first half of the start month, since month m maps to column 2m-1.
            startIndex = range.StartDate.Month * 2 - 1;
            colspan = 1;
            // Counts the end month from January of the start year, so an end in February of the
            // next year gives 14.
            var endMonth = range.EndDate.Month + (range.EndDate.Year - range.StartDate.Year) * 12;

            // Only the month numbers are compared here. With start day 1-7 and end day 16-31 the
            // range fills both halves; a later start with end day 16-31 takes only the second
            // half; any end before the 16th keeps the first half alone. For example, 3 to 10 June
            // gives start 11 and span 1.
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
                    startIndex++;
                }
            }
            else if (endMonth == range.StartDate.Month + 1 && range.StartDate.Day >= 23 &&
                     range.StartDate.Day <= 31)
            {
                // A start on the 23rd or later moves to the first half of the next month, and an
                // end on the 23rd or later widens the range to that whole month. For example, 25
                // January to 28 February gives start 3 and span 2.
                startIndex += 2;
                if (range.EndDate.Day >= 23 && range.EndDate.Day <= 31)
                {
                    colspan = 2;
                }
            }
            else
            {
                // General case: two columns for each month from start to end month, then adjusted
                // by which bucket the start and end days fall in (1-7, 8-22, or 23 and later). For
                // example, 5 January to 25 March gives start 1 and span 4 + 2 = 6, covering
                // January through March.
                colspan = (endMonth - range.StartDate.Month) * 2;
                if (range.StartDate.Day <= 7)
                {
                    if (range.EndDate.Day >= 7 && range.EndDate.Day <= 22)
                    {
                        colspan++;
                    }
                    else if (range.EndDate.Day >= 23)
                    {
                        colspan += 2;
                    }
                }
                else if (range.StartDate.Day >= 8 && range.StartDate.Day <= 22)
                {
                    // For example, 10 April to 5 May gives start 8 and span 2 - 1 = 1, which is
                    // only the second half of April.
                    startIndex++;
                    if (range.EndDate.Day <= 7)
                    {
                        colspan--;
                    }
                    else if (!(range.EndDate.Day >= 8 && range.EndDate.Day <= 22))
                    {
                        colspan++;
                    }
                }
                else if (range.StartDate.Day >= 23)
                {
                    // For example, 25 April to 10 June gives start 9 (the first half of May) and
                    // span 4 - 1 = 3, which ends with the first half of June.
                    startIndex += 2;
                    if (range.EndDate.Day <= 7)
                    {
                        colspan -= 2;
                    }
                    else if (range.EndDate.Day <= 22)
                    {
                        colspan--;
                    }
                }
            }
        }

        private void RenderHeaderRow(KoiSchemaViewModel koiSchemaViewModel, int rowIndex)
        {
            _grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });

            // The fixed width of 210 sets a minimum width for the auto-sized title column.
            var headerStack = new StackLayout
            {
                Spacing = 0,
                WidthRequest = 210,
            };

            var nameStackLayout = new StackLayout {VerticalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(0, 10)};
            var nameLabel = new Label {LineBreakMode = LineBreakMode.WordWrap, Style = (Style) Application.Current.Resources["LabelBoldStyle"], Text = koiSchemaViewModel.Naam, VerticalOptions = LayoutOptions.CenterAndExpand, Padding = 0, Margin = new Thickness(0, 0, 10, 0)};
            
            var lrkLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                Text = koiSchemaViewModel.Lrk,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = (Color)Application.Current.Resources["SecondaryTextColor"],
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                Margin = new Thickness(0, 0, 10, 0)
            };
            AutomationProperties.SetIsInAccessibleTree(nameLabel, false);
            AutomationProperties.SetIsInAccessibleTree(lrkLabel, false);

            nameStackLayout.Children.Add(nameLabel);
            nameStackLayout.Children.Add(lrkLabel);
            headerStack.Children.Add(nameStackLayout);
            _grid.Children.Add(headerStack, 0, rowIndex);

            // Border line
            headerStack.Children.Add(new BoxView
                {
                    BackgroundColor = (Color) Application.Current.Resources["BorderColor"],
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.End
                });

            for (var i = 1; i <= 12; i++)
            {
                // The transparent frame with a 1-unit right padding leaves a visible gap between
                // neighbouring months.
                var border = new Frame
                {
                    Padding = new Thickness(0, 0, 1, 0),
                    HasShadow = false,
                    CornerRadius = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent
                };
                var borderStackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Only the header in row 0 shows month names above a 7-high bar. Later headers
                // fill their month cells with the border colour instead.
                if (rowIndex == 0)
                {
                    // Only the month of this date matters: "MMM" gives month i's abbreviation in
                    // the current culture, cut to 3 characters.
                    var date = new DateTime(1900, i, 1);
                    var label = new Label
                    {
                        Style = (Style) Application.Current.Resources["SchemaBoldValueLabel"],
                        Text = date.ToString("MMM").Substring(0, 3),
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.EndAndExpand
                    };
                    AutomationProperties.SetIsInAccessibleTree(label, false);
                    borderStackLayout.Children.Add(label);
                    borderStackLayout.Children.Add(new BoxView
                    {
                        BackgroundColor = (Color) Application.Current.Resources["BorderColor"],
                        HeightRequest = 7
                    });
                }
                else
                {
                    borderStackLayout.Children.Add(new BoxView
                    {
                        BackgroundColor = (Color) Application.Current.Resources["BorderColor"],
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    });
                }

                border.Content = borderStackLayout;
                _grid.Children.Add(border, i * 2 - 1, rowIndex);
                Grid.SetColumnSpan(border, 2);
            }
        }
    }

    /// <summary>
    /// One header row of the chart: Naam and Lrk fill the title column, and each swimlane adds one
    /// row beneath it.
    /// </summary>
    public class KoiSchemaViewModel
    {
        public string Naam { get; set; }
        public string Lrk { get; set; }
        public bool ShowIcon { get; set; }
        /// <summary>
        /// Get-only, so lanes are added to this existing list. List order is row order, and only
        /// the first lane can show triangle markers.
        /// </summary>
        public List<SwimlaneViewModel> Swimlanes { get; } = new List<SwimlaneViewModel>();
    }

    public class SwimlaneViewModel
    {
        public string Title { get; set; }
        public string FontFamily { get; set; } = Fonts.FontRegular;

        /// <summary>
        /// Each range becomes one frame in the lane's row, and where ranges overlap, later ones are
        /// drawn over earlier ones.
        /// </summary>
        public List<SwimlaneRangeViewModel> Ranges { get; } = new List<SwimlaneRangeViewModel>();
    }

    /// <summary>
    /// Start and end dates are used for their month and day; the year only matters when a period
    /// ends in a later year than it starts.
    /// </summary>
    public class SwimlaneRangeViewModel
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Value { get; set; }
        public string Information { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Passed to EntryTappedCommand when the range is tapped.
        /// </summary>
        public object Parameter { get; set; }
        /// <summary>
        /// Forces the triangle marker when the range is in a first lane.
        /// </summary>
        public bool IsAfgetopt { get; set; }
        /// <summary>
        /// When it is non-empty, it becomes the accessible name of the range's inner layout.
        /// </summary>
        public string A11yText { get; set; }
        /// <summary>
        /// Chooses the triangle colour: InfoBackgroundColor when true, InteractiveColor otherwise.
        /// </summary>
        public bool ChangeBackgroundAndTextColor { get; set; }
        public bool IsClickableDeeljaar { get; set; }
        public bool IsOutOfBoundsValue { get; set; }
        public bool IsMissingValue { get; set; }
        public bool IsKooDefinitieveStop { get; set; }
        public bool AreKooAndKlantbeeldGastouderTypesIncompatible { get; set; }
    }

    /// <summary>
    /// The argument SchemaView passes to EntryTappedCommand. SchemaView always sets IsClickable to
    /// true.
    /// </summary>
    public class SchemaViewEntryTappedParameter
    {
        public object Parameter { get; set; }
        public bool IsClickable { get; set; }
    }
}
