// Stand-in for Xamarin.Forms.Platform.Android.Platform: what shows the app's pages in the activity. It gives every
// element shown a renderer (the one registered with ExportRenderer for its type, else a default one), lays the
// page out on the screen, and sends Appearing/Disappearing as pages come and go: the main page when it is set or
// replaced (once the activity's window shows it), the current page of a navigation or tabbed page when it changes
// (push, pop, tab), modal pages pushed and popped (it is the application's modal navigation). Alerts, action
// sheets and prompts become dialogs over the activity; the back key goes to the front page first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class Platform : BindableObject, INavigation, IDisposable
    {
        public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer),
            typeof(Platform), default(IVisualElementRenderer), propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is VisualElement element)
                {
                    element.IsPlatformEnabled = newValue != null;
                }
            });

        static readonly Dictionary<Page, (PropertyChangingEventHandler Changing, System.ComponentModel.PropertyChangedEventHandler Changed)> Containers =
            new Dictionary<Page, (PropertyChangingEventHandler, System.ComponentModel.PropertyChangedEventHandler)>();

        readonly Context _context;
        readonly List<Page> _modals = new List<Page>();
        Page _root;
        bool _disposed;

        internal Platform(Context context)
        {
            _context = context;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => ShowAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => ShowActionSheet(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => ShowPrompt(args));
            // Here the busy signal only changes a counter. Forms' Android platform also shows or
            // hides the activity's progress indicator whenever the count goes above zero or back
            // to it.
            MessagingCenter.Subscribe<Page, bool>(this, Page.BusySetSignalName, (page, busy) => BusyCount = Math.Max(0, BusyCount + (busy ? 1 : -1)));
        }

        /// <summary>
        /// How many pages show the busy indicator.
        /// </summary>
        internal static int BusyCount { get; private set; }

        internal Page Page => _root;

        Page Top => _modals.Count > 0 ? _modals[_modals.Count - 1] : _root;

        public static IVisualElementRenderer GetRenderer(VisualElement bindable) => (IVisualElementRenderer)bindable?.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue(RendererProperty, value);

        /// <summary>
        /// A new renderer for the element (the registered one, else the default), given the element.
        /// </summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var renderer = CreateRenderer(element, context);
            SetRenderer(element, renderer);
            return renderer;
        }

        static IVisualElementRenderer CreateRenderer(VisualElement element, Context context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context) ?? new DefaultRenderer(context);
            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>
        /// The element's renderer, made (with those of its children) when it has none yet.
        /// </summary>
        internal static IVisualElementRenderer Attach(VisualElement element, Context context)
        {
            var renderer = GetRenderer(element);
            if (renderer != null)
            {
                return renderer;
            }
            renderer = CreateRenderer(element, context);
            SetRenderer(element, renderer);
            if (element is Page page && (page is IPageContainer<Page> || page is FlyoutPage))
            {
                TrackContainer(page);
            }
            return renderer;
        }

        internal static void Detach(VisualElement element)
        {
            var renderer = GetRenderer(element);
            if (renderer == null)
            {
                return;
            }
            if (element is Page page && Containers.TryGetValue(page, out var handlers))
            {
                page.PropertyChanging -= handlers.Changing;
                page.PropertyChanged -= handlers.Changed;
                Containers.Remove(page);
            }
            renderer.Dispose();
            SetRenderer(element, null);
        }

        /// <summary>
        /// Shows a new main page: the old one (and any modal pages) leave the screen, the new one comes on once
        /// the activity's window draws it.
        /// </summary>
        internal void SetPage(Page newRoot)
        {
            if (_root == newRoot)
            {
                return;
            }
            var oldRoots = new List<Page>();
            if (_root != null)
            {
                Disappear(Top);
                oldRoots.Add(_root);
                oldRoots.AddRange(_modals);
            }
            _modals.Clear();
            _root = newRoot;
            if (Application.Current != null)
            {
                Application.Current.NavigationProxy.Inner = this;
            }
            foreach (var old in oldRoots)
            {
                Detach(old);
            }
            if (newRoot == null)
            {
                return;
            }
            Attach(newRoot, _context);
            LayoutOnScreen(newRoot);
            StandIn.Device.Loop.Post(() =>
            {
                if (!_disposed && _root == newRoot && _modals.Count == 0)
                {
                    Appear(newRoot);
                }
            });
        }

        /// <summary>
        /// The front page comes on the screen again (the activity resumes) or leaves it (the activity pauses).
        /// </summary>
        internal void SendAppearing() => Appear(Top);

        internal void SendDisappearing() => Disappear(Top);

        static void LayoutOnScreen(Page page) =>
            page.Layout(new Rectangle(0, 0, StandIn.Device.ScreenWidth / StandIn.Device.Density, StandIn.Device.ScreenHeight / StandIn.Device.Density));

        static void Appear(Page page)
        {
            if (page == null)
            {
                return;
            }
            page.SendAppearing();
            if (page is FlyoutPage flyout)
            {
                Appear(flyout.Flyout);
                Appear(flyout.Detail);
            }
        }

        static void Disappear(Page page)
        {
            if (page == null)
            {
                return;
            }
            if (page is FlyoutPage flyout)
            {
                Disappear(flyout.Detail);
                Disappear(flyout.Flyout);
            }
            page.SendDisappearing();
        }

        /// <summary>
        /// The page is on the screen: it is the front page or on the way from it through current pages.
        /// </summary>
        static bool IsShown(Page page)
        {
            var platform = (Application.Current?.NavigationProxy.Inner as Platform);
            return platform != null && !platform._disposed && Contains(platform.Top, page);
        }

        static bool Contains(Page from, Page page)
        {
            if (from == null)
            {
                return false;
            }
            if (from == page)
            {
                return true;
            }
            if (from is FlyoutPage flyout)
            {
                return Contains(flyout.Flyout, page) || Contains(flyout.Detail, page);
            }
            return from is IPageContainer<Page> container && Contains(container.CurrentPage, page);
        }

        /// <summary>
        /// When the current page (or detail) of a container on the screen changes, the old one leaves and the new
        /// one comes on.
        /// </summary>
        static void TrackContainer(Page container)
        {
            Page before = null;
            string Watched() => container is FlyoutPage ? nameof(FlyoutPage.Detail) : "CurrentPage";
            Page Current() => container is FlyoutPage flyout ? flyout.Detail : ((IPageContainer<Page>)container).CurrentPage;
            PropertyChangingEventHandler changing = (s, e) =>
            {
                if (e.PropertyName == Watched())
                {
                    before = Current();
                }
            };
            System.ComponentModel.PropertyChangedEventHandler changed = (s, e) =>
            {
                if (e.PropertyName != Watched())
                {
                    return;
                }
                var after = Current();
                if (before != after && IsShown(container))
                {
                    Disappear(before);
                    Appear(after);
                }
                before = null;
            };
            container.PropertyChanging += changing;
            container.PropertyChanged += changed;
            Containers[container] = (changing, changed);
        }

        /// <summary>
        /// The back key: the front page decides (a navigation page pops); a modal page it leaves alone is popped.
        /// </summary>
        internal bool SendBackButtonPressed()
        {
            var top = Top;
            if (top == null)
            {
                return false;
            }
            var handled = top.SendBackButtonPressed();
            if (!handled && _modals.Count > 0)
            {
                ((INavigation)this).PopModalAsync();
                handled = true;
            }
            return handled;
        }

        void ShowAlert(AlertArguments args)
        {
            var dialog = new AlertDialog(_context);
            dialog.SetTitle(args.Title);
            dialog.SetMessage(args.Message);
            if (args.Accept != null)
            {
                dialog.SetButton(args.Accept, (s, e) => args.SetResult(true));
            }
            dialog.SetButton2(args.Cancel, (s, e) => args.SetResult(false));
            dialog.CancelEvent += (s, e) => args.SetResult(false);
            dialog.Show();
        }

        void ShowActionSheet(ActionSheetArguments args)
        {
            var dialog = new AlertDialog(_context);
            dialog.SetTitle(args.Title);
            var items = args.Buttons.ToArray();
            dialog.Items = items;
            dialog.ItemsHandler = (s, e) => args.SetResult(items[e.Which]);
            if (args.Cancel != null)
            {
                dialog.SetButton(args.Cancel, (s, e) => args.SetResult(args.Cancel));
            }
            if (args.Destruction != null)
            {
                dialog.SetButton2(args.Destruction, (s, e) => args.SetResult(args.Destruction));
            }
            dialog.CancelEvent += (s, e) => args.SetResult(null);
            dialog.Show();
        }

        void ShowPrompt(PromptArguments args)
        {
            var dialog = new AlertDialog(_context);
            dialog.SetTitle(args.Title);
            dialog.SetMessage(args.Message);
            // Only the placeholder and initial text go to the input box. PromptArguments' keyboard
            // and maximum length are not applied here, unlike Forms, which sets the input type and
            // a length filter from them.
            dialog.Input = new global::Android.Widget.EditText(_context) { Hint = args.Placeholder, Text = args.InitialValue };
            dialog.SetButton(args.Accept, (s, e) => args.SetResult(dialog.Input.Text));
            dialog.SetButton2(args.Cancel, (s, e) => args.SetResult(null));
            dialog.CancelEvent += (s, e) => args.SetResult(null);
            dialog.Show();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            MessagingCenter.Unsubscribe<Page, bool>(this, Page.BusySetSignalName);
            foreach (var page in new[] { _root }.Concat(_modals).Where(p => p != null).ToList())
            {
                Detach(page);
            }
        }

        // ------------------------------------------------ INavigation: the application's modal pages

        IReadOnlyList<Page> INavigation.ModalStack => _modals.ToList();

        IReadOnlyList<Page> INavigation.NavigationStack => new List<Page>();

        Task INavigation.PushModalAsync(Page modal) => ((INavigation)this).PushModalAsync(modal, true);

        /// <summary>
        /// The animated flag is ignored and the task is already complete on return, unlike Forms,
        /// which runs the modal transition before finishing.
        /// </summary>
        Task INavigation.PushModalAsync(Page modal, bool animated)
        {
            Disappear(Top);
            _modals.Add(modal);
            Attach(modal, _context);
            LayoutOnScreen(modal);
            if (Top == modal)
            {
                Appear(modal);
            }
            return Task.CompletedTask;
        }

        Task<Page> INavigation.PopModalAsync() => ((INavigation)this).PopModalAsync(true);

        /// <summary>
        /// The animated flag is ignored here too, and the popped page is returned at once, with no
        /// transition.
        /// </summary>
        Task<Page> INavigation.PopModalAsync(bool animated)
        {
            var modal = _modals[_modals.Count - 1];
            _modals.RemoveAt(_modals.Count - 1);
            Disappear(modal);
            Detach(modal);
            Appear(Top);
            return Task.FromResult(modal);
        }

        void INavigation.InsertPageBefore(Page page, Page before) =>
            throw new InvalidOperationException("InsertPageBefore is not supported globally on Android, please use a NavigationPage.");

        Task<Page> INavigation.PopAsync() => ((INavigation)this).PopAsync(true);

        Task<Page> INavigation.PopAsync(bool animated) =>
            throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");

        Task INavigation.PopToRootAsync() => ((INavigation)this).PopToRootAsync(true);

        Task INavigation.PopToRootAsync(bool animated) =>
            throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");

        Task INavigation.PushAsync(Page page) => ((INavigation)this).PushAsync(page, true);

        Task INavigation.PushAsync(Page page, bool animated) =>
            throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        void INavigation.RemovePage(Page page) =>
            throw new InvalidOperationException("RemovePage is not supported globally on Android, please use a NavigationPage.");
    }
}
