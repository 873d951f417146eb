// Stand-in for the Rg.Plugins.Popup package (not served here): PopupPage, FadeAnimation and the popup stack
// PopupNavigation.Instance, with the members the app calls. Pushing sets the page's parent to the application,
// so its resources resolve, gives it a renderer on the activity Popup.Init was given (Popup.Android.cs) and sends
// Appearing; popping sends Disappearing and takes the renderer away. The screen shows PopupStack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// Runs while a popup page comes onto or leaves the screen.
    /// </summary>
    public interface IPopupAnimation
    {
        Task Appearing(PopupPage page);

        Task Disappearing(PopupPage page);
    }

    /// <summary>
    /// Fades the page in from transparent on push and out to transparent on pop.
    /// </summary>
    public class FadeAnimation : IPopupAnimation
    {
        private const uint Duration = 200;

        public async Task Appearing(PopupPage page)
        {
            page.Opacity = 0;
            await page.FadeTo(1, Duration);
        }

        public async Task Disappearing(PopupPage page)
        {
            await page.FadeTo(0, Duration);
            // The page is off the screen now; it shows whole again if it is pushed once more.
            page.Opacity = 1;
        }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the current page on the popup stack.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AndroidTalkbackAccessibilityWorkaroundProperty =
            BindableProperty.Create(nameof(AndroidTalkbackAccessibilityWorkaround), typeof(bool), typeof(PopupPage), false);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

        /// <summary>
        /// Whether the system bars' space is kept free around the content.
        /// </summary>
        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        /// <summary>
        /// Whether a tap beside the content closes the popup.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>
        /// Whether the page below is hidden from TalkBack while the popup is open.
        /// </summary>
        public bool AndroidTalkbackAccessibilityWorkaround
        {
            get => (bool)GetValue(AndroidTalkbackAccessibilityWorkaroundProperty);
            set => SetValue(AndroidTalkbackAccessibilityWorkaroundProperty, value);
        }

        /// <summary>
        /// Played on an animated push or pop; none when null.
        /// </summary>
        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// The popup stack: the last page pushed is on top.
    /// </summary>
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        private PopupNavigation()
        {
        }

        /// <summary>
        /// A copy of the stack, bottom first, so it can be walked while popups come and go.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_popupStack)
                {
                    return _popupStack.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Puts the page on top of the stack; completes once it is shown (and animated in).
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(async () =>
            {
                lock (_popupStack)
                {
                    if (_popupStack.Contains(page))
                    {
                        throw new InvalidOperationException("The page has already been pushed.");
                    }

                    _popupStack.Add(page);
                }

                page.Parent = Application.Current;
                Popup.Attach(page);
                page.SendAppearing();
                if (animate && page.Animation != null)
                {
                    await page.Animation.Appearing(page);
                }
            });
        }

        /// <summary>
        /// Takes every page off the stack at once, then lets them leave the screen together (top
        /// first). Without animation all of it is done before this returns.
        /// </summary>
        public Task PopAllAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                List<PopupPage> pages;
                lock (_popupStack)
                {
                    pages = _popupStack.AsEnumerable().Reverse().ToList();
                    _popupStack.Clear();
                }

                return Task.WhenAll(pages.Select(page => LeaveScreen(page, animate)));
            });
        }

        /// <summary>
        /// Takes this one page off the stack, wherever it lies, and lets it leave the screen.
        /// </summary>
        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(() =>
            {
                lock (_popupStack)
                {
                    if (!_popupStack.Remove(page))
                    {
                        throw new InvalidOperationException("The page is not on the popup stack.");
                    }
                }

                return LeaveScreen(page, animate);
            });
        }

        /// <summary>
        /// A page taken off the stack is animated out, sent Disappearing and loses its renderer.
        /// </summary>
        private static async Task LeaveScreen(PopupPage page, bool animate)
        {
            if (animate && page.Animation != null)
            {
                await page.Animation.Disappearing(page);
            }

            page.SendDisappearing();
            Popup.Detach(page);
            page.Parent = null;
        }

        /// <summary>
        /// Runs the step at once on the main thread, and posts it there from any other thread.
        /// </summary>
        private static Task OnMainThread(Func<Task> step)
        {
            return Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(step) : step();
        }
    }
}
