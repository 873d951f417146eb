// What the phone's screen shows, as text: the app's front page (title, toolbar items, tabs, then its content in
// order: texts, buttons, entries, switches, pickers, dates, list items, tappable areas), the popups and dialogs
// over it, or the other app in front (browser, dialer) or the home screen; and the notification shade. What can be
// tapped or typed into is numbered; only the front layer (dialog, else popup, else page) and the shade take input.
// Read it on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Application = Xamarin.Forms.Application;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;
using ATextView = Android.Widget.TextView;

namespace SELRANEX.Stubs.Device
{
    public sealed class Screen
    {
        readonly StringBuilder _text = new StringBuilder();
        readonly Dictionary<int, Target> _targets = new Dictionary<int, Target>();
        bool _active;

        // Inside a tappable area, whose texts its line already shows.
        bool _summarized;

        Screen()
        {
        }

        public string Text => _text.ToString();

        public IReadOnlyDictionary<int, Target> Targets => _targets;

        public override string ToString() => Text;

        /// <summary>
        /// The number of the first target whose description contains the text; 0 when there is none.
        /// </summary>
        public int Find(string text) => _targets.Where(t => t.Value.Description.Contains(text, StringComparison.OrdinalIgnoreCase)).Select(t => t.Key).FirstOrDefault();

        public sealed class Target
        {
            internal Target(string description, Action tap, Action<string> type)
            {
                Description = description;
                Tap = tap;
                Type = type;
            }

            public string Description { get; }

            public Action Tap { get; }

            /// <summary>
            /// Null where nothing can be typed.
            /// </summary>
            public Action<string> Type { get; }
        }

        public static Screen Read()
        {
            var screen = new Screen();
            var outside = StandIn.Device.Outside;
            var page = Application.Current?.MainPage;
            if (outside.Count > 0)
            {
                screen.Line($"== {outside.Last()} ==");
                screen.Line("   (another app is in front; back returns to the app)");
                if (outside.Last().StartsWith("settings ", StringComparison.Ordinal))
                {
                    // The settings page of another app offers only two switches, for notifications
                    // and photos, each flipping one permission; the app settings page on a real
                    // Android phone lists more permissions and other controls.
                    screen._active = true;
                    foreach (var (name, permission) in new[] { ("notifications", StandIn.Device.PostNotifications), ("photos", StandIn.Device.ReadExternalStorage) })
                    {
                        var allowed = StandIn.Device.IsGranted(permission);
                        screen.Add($"switch {name} {(allowed ? "on" : "off")}", () => StandIn.Device.SetGranted(permission, !allowed));
                    }
                }
            }
            else if (StandIn.Device.ForegroundActivity == null)
            {
                screen.Line("== home screen ==");
                screen.Line(StandIn.Device.Activities.Count > 0 ? "   (the app is in the background; resume returns to it)" : "   (the app is not running)");
            }
            else if (page != null)
            {
                var dialogs = StandIn.Device.Dialogs;
                var popups = PopupNavigation.Instance.PopupStack;
                screen._active = dialogs.Count == 0 && popups.Count == 0;
                screen.Page(page.Navigation.ModalStack.LastOrDefault() ?? page, new List<Page>());
                for (var i = 0; i < popups.Count; i++)
                {
                    screen._active = dialogs.Count == 0 && i == popups.Count - 1;
                    screen.Line("-- popup --");
                    screen.Element(popups[i]);
                }
                for (var i = 0; i < dialogs.Count; i++)
                {
                    screen._active = i == dialogs.Count - 1;
                    screen.Dialog(dialogs[i]);
                }
            }
            var notifications = StandIn.Device.Notifications;
            if (notifications.Count > 0)
            {
                screen._active = true;
                screen.Line("-- notifications --");
                foreach (var notification in notifications)
                {
                    screen.Add($"{notification.Title}: {notification.Text}", () => StandIn.Device.TapNotification(notification));
                }
            }
            return screen;
        }

        void Line(string text) => _text.Append(text).Append('\n');

        void Add(string description, Action tap, Action<string> type = null)
        {
            if (!_active)
            {
                Line("   " + description);
                return;
            }
            var n = _targets.Count + 1;
            _targets[n] = new Target(description, tap, type);
            Line($"   [{n}] {description}");
        }

        void Page(Page page, List<Page> chain)
        {
            chain.Add(page);
            switch (page)
            {
                case NavigationPage navigation when navigation.CurrentPage != null:
                    Page(navigation.CurrentPage, chain);
                    return;
                case TabbedPage tabbed when tabbed.CurrentPage != null:
                    Page(tabbed.CurrentPage, chain);
                    var tabs = tabbed.Children.ToList();
                    Line("-- tabs --");
                    foreach (var tab in tabs)
                    {
                        var badge = Plugin.Badge.Abstractions.TabBadge.GetBadgeText(tab);
                        Add($"tab \"{tab.Title}\"{(string.IsNullOrEmpty(badge) ? "" : $" ({badge})")}{(tab == tabbed.CurrentPage ? " *" : "")}",
                            () => tabbed.CurrentPage = tab);
                    }
                    return;
                case FlyoutPage flyout:
                    Add(flyout.IsPresented ? "close menu" : "menu", () => flyout.IsPresented = !flyout.IsPresented);
                    Page(flyout.IsPresented ? flyout.Flyout : flyout.Detail, chain);
                    return;
            }

            var depth = chain.OfType<NavigationPage>().Select(n => n.StackDepth).DefaultIfEmpty(1).Max();
            Line($"== {(depth > 1 ? "< " : "")}{(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ==");
            foreach (var item in chain.SelectMany(p => p.ToolbarItems).Where(i => i.IsEnabled || i.Text != null).Distinct())
            {
                Add($"toolbar \"{item.Text ?? ImageName(item.IconImageSource)}\"", () => ((IMenuItemController)item).Activate());
            }
            if (FormsPlatform.GetRenderer(page) == null)
            {
                Line("   (not shown yet)");
            }
            foreach (var child in ((IElementController)page).LogicalChildren)
            {
                Element(child);
            }
        }

        void Element(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            switch (element)
            {
                case Label label:
                    Label(label);
                    return;
                case Button button:
                    var text = string.IsNullOrEmpty(button.Text) ? AutomationProperties.GetName(button) ?? ImageName(button.ImageSource) : button.Text;
                    Add($"button \"{text}\"{Disabled(button)}", () => Click(button));
                    return;
                case Entry entry:
                    Add($"entry \"{entry.Placeholder}\": \"{(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}\"{Disabled(entry)}",
                        () => entry.Focus(), text => TypeInto(entry, text));
                    return;
                case Editor editor:
                    Add($"editor \"{editor.Placeholder}\": \"{editor.Text}\"{Disabled(editor)}", () => editor.Focus(), text => TypeInto(editor, text));
                    return;
                case Switch toggle:
                    Add($"switch {(toggle.IsToggled ? "on" : "off")}{Disabled(toggle)}", () =>
                    {
                        if (toggle.IsEnabled)
                        {
                            toggle.IsToggled = !toggle.IsToggled;
                        }
                    });
                    return;
                case CheckBox check:
                    Add($"checkbox [{(check.IsChecked ? "x" : " ")}]{Disabled(check)}", () =>
                    {
                        if (check.IsEnabled)
                        {
                            check.IsChecked = !check.IsChecked;
                        }
                    });
                    return;
                case RadioButton radio:
                    Add($"radio ({(radio.IsChecked ? "o" : " ")}) {radio.Content}{Disabled(radio)}", () =>
                    {
                        if (radio.IsEnabled)
                        {
                            radio.IsChecked = true;
                        }
                    });
                    return;
                case Picker picker:
                    Add($"picker \"{picker.Title}\": {NativeText(picker) ?? picker.SelectedItem?.ToString()}{Disabled(picker)}", () => Click(picker), text =>
                    {
                        var index = picker.Items.IndexOf(text);
                        ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index >= 0 ? index : int.Parse(text));
                    });
                    return;
                case DatePicker date:
                    Add($"date {NativeText(date) ?? date.Date.ToString(date.Format)}{Disabled(date)}", () => Click(date));
                    return;
                case WebView web:
                    Line($"   [web page] {(web.Source as UrlWebViewSource)?.Url ?? Strip((web.Source as HtmlWebViewSource)?.Html)}");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Line("   (busy)");
                    }
                    return;
            }

            var summarized = _summarized;
            if (element is View view && Tappable(view) is Action tap)
            {
                Add($"{(IsItem(view) ? "item" : "tap")} \"{Summary(view)}\"", tap);
                _summarized = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Element(child);
            }
            _summarized = summarized;
        }

        void Label(Label label)
        {
            var text = label.FormattedText?.ToString() ?? label.Text;
            if (Tappable(label) is Action tap)
            {
                Add($"{(IsItem(label) ? "item" : "link")} \"{text}\"", tap);
            }
            else if (!string.IsNullOrWhiteSpace(text) && !_summarized)
            {
                Line("   " + text.Trim().Replace("\n", "\n   "));
            }
            foreach (var span in label.FormattedText?.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? Enumerable.Empty<Span>())
            {
                Add($"link \"{span.Text}\"", () => span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(g => g.SendTapped(label)));
            }
        }

        void Dialog(Dialog dialog)
        {
            Line($"-- dialog: {dialog.Title} --");
            if (!string.IsNullOrEmpty(dialog.Message))
            {
                Line("   " + dialog.Message.Replace("\n", "\n   "));
            }
            if (dialog is DatePickerDialog dates)
            {
                // Tapping this date line does nothing, so the date changes only by typing it as
                // dd-MM-yyyy; on a real phone the date picker in a dialog is set by touching its
                // calendar or spinners.
                Add($"date {dates.DatePicker.DateTime:dd-MM-yyyy}", () => { }, text =>
                {
                    var date = DateTime.ParseExact(text.Trim(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    dates.DatePicker.UpdateDate(date.Year, date.Month - 1, date.Day);
                });
            }
            for (var i = 0; i < (dialog.Items?.Length ?? 0); i++)
            {
                var index = i;
                Add($"item \"{dialog.Items[i]}\"", () => dialog.ClickItem(index));
            }
            if (dialog.Input != null)
            {
                Add($"entry \"{dialog.Input.Hint}\": \"{dialog.Input.Text}\"", () => dialog.Input.RequestFocus(), text => dialog.Input.Type(text));
            }
            foreach (var (which, text) in dialog.Buttons)
            {
                Add($"button \"{text}\"", () => dialog.Click(which));
            }
        }

        static string ImageName(ImageSource source) => (source as FileImageSource)?.File ?? source?.ToString();

        static string Disabled(VisualElement element) => element.IsEnabled ? "" : " (disabled)";

        /// <summary>
        /// What the element's native control shows, when it has one with text.
        /// </summary>
        static string NativeText(VisualElement element) => ControlOf(element)?.Text;

        static ATextView ControlOf(VisualElement element)
        {
            var view = FormsPlatform.GetRenderer(element)?.ViewGroup;
            for (var i = 0; view != null && i < view.ChildCount; i++)
            {
                if (view.GetChildAt(i) is ATextView text)
                {
                    return text;
                }
            }
            return null;
        }

        /// <summary>
        /// A finger on the element's native control: its click listeners run; without a control, the element's
        /// own action.
        /// </summary>
        static void Click(VisualElement element)
        {
            var control = ControlOf(element);
            if (control != null && control.PerformClick())
            {
                return;
            }
            // When no native text control takes the click, only an enabled Button still gets its
            // Clicked; a Picker or DatePicker without such a control gets nothing, while a real
            // tap on one opens its chooser.
            if (element is Button button && button.IsEnabled)
            {
                ((IButtonController)button).SendClicked();
            }
        }

        /// <summary>
        /// The keyboard types into the element's native field (else into the element), then Done.
        /// </summary>
        static void TypeInto(InputView input, string text)
        {
            if (!input.IsEnabled || input.IsReadOnly)
            {
                return;
            }
            var control = ControlOf(input);
            if (control != null)
            {
                control.Type(text);
                control.ClearFocus();
            }
            else
            {
                input.Text = text;
            }
            (input as Entry)?.SendCompleted();
        }

        /// <summary>
        /// What a tap on the view does: its tap gestures, or the selection of the collection item it is.
        /// </summary>
        static Action Tappable(View view)
        {
            // Only recognizers that need one tap fire; a recognizer set for two taps never fires
            // here, though a real double tap on the phone would set it off.
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(g => g.NumberOfTapsRequired == 1).ToList();
            if (taps.Count > 0)
            {
                return () => taps.ForEach(g => g.SendTapped(view));
            }
            if (IsItem(view))
            {
                var items = (SelectableItemsView)view.Parent;
                var item = view.BindingContext;
                return () =>
                {
                    if (items.SelectionMode == SelectionMode.Single)
                    {
                        items.SelectedItem = item;
                    }
                    else if (!items.SelectedItems.Remove(item))
                    {
                        items.SelectedItems.Add(item);
                    }
                };
            }
            return null;
        }

        /// <summary>
        /// The view is an item of a collection view that selects.
        /// </summary>
        static bool IsItem(View view) =>
            view.Parent is SelectableItemsView items && items.SelectionMode != SelectionMode.None && view.BindingContext != null
            && items.ItemsSource?.Cast<object>().Contains(view.BindingContext) == true;

        static string Summary(Element element)
        {
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement v && !v.IsVisible)
                {
                    return;
                }
                var text = (e as Label)?.FormattedText?.ToString() ?? (e as Label)?.Text ?? (e as Button)?.Text;
                if (!string.IsNullOrWhiteSpace(text))
                {
                    texts.Add(text.Trim());
                }
                foreach (var child in ((IElementController)e).LogicalChildren)
                {
                    Collect(child);
                }
            }
            Collect(element);
            var summary = string.Join(" / ", texts).Replace("\n", " ");
            return summary.Length > 80 ? summary.Substring(0, 77) + "..." : summary;
        }

        static string Strip(string html)
        {
            var text = System.Text.RegularExpressions.Regex.Replace(html ?? "", "<[^>]*>", " ");
            text = System.Text.RegularExpressions.Regex.Replace(System.Net.WebUtility.HtmlDecode(text), "\\s+", " ").Trim();
            return text.Length > 200 ? text.Substring(0, 197) + "..." : text;
        }
    }
}
