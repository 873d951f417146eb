// Stand-in for Android.Views (+ .Accessibility): views and view groups as plain objects that keep what is set on
// them (padding, background, flags, accessibility), with click and focus events that a tap or the keyboard raise;
// the activity's window with its flags and status bar; the accessibility services of a phone on which no screen
// reader runs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views.Accessibility;

namespace Android.Views
{
    public interface IViewParent
    {
    }

    public interface IContextMenu
    {
    }

    public interface IContextMenuContextMenuInfo
    {
    }

    public enum ImportantForAccessibility
    {
        Auto = 0,
        Yes = 1,
        No = 2,
        NoHideDescendants = 4,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        CenterVertical = 16,
        Center = 17,
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Secure = 0x2000,
        Fullscreen = 0x400,
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    public class View : Java.Lang.Object
    {
        AccessibilityDelegate _accessibilityDelegate;

        public View()
        {
        }

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; internal set; }

        public IViewParent Parent { get; internal set; }

        public Drawable Background { get; set; }

        public void SetBackground(Drawable background) => Background = background;

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            (PaddingLeft, PaddingTop, PaddingRight, PaddingBottom) = (left, top, right, bottom);
        }

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Clickable { get; set; }

        public bool Focusable { get; set; }

        public bool IsFocused { get; private set; }

        public bool IsAccessibilityFocused { get; internal set; }

        public bool AccessibilityHeading { get; set; }

        public ImportantForAccessibility ImportantForAccessibility { get; set; }

        public string ContentDescription { get; set; }

        public float Elevation { get; set; }

        public Android.Animation.StateListAnimator StateListAnimator { get; set; }

        public event EventHandler Click;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary>
        /// A tap on the view: its click listeners run. False when it has none.
        /// </summary>
        public bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }
            Click(this, EventArgs.Empty);
            return true;
        }

        public bool RequestFocus()
        {
            if (!IsFocused)
            {
                IsFocused = true;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            }
            return true;
        }

        public void ClearFocus()
        {
            if (IsFocused)
            {
                IsFocused = false;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
            }
        }

        public void SetAccessibilityDelegate(AccessibilityDelegate accessibilityDelegate) => _accessibilityDelegate = accessibilityDelegate;

        /// <summary>
        /// What a screen reader is told about the view (its class name, after the delegate's say).
        /// </summary>
        public AccessibilityNodeInfo CreateAccessibilityNodeInfo()
        {
            var info = new AccessibilityNodeInfo { ClassName = GetType().FullName };
            (_accessibilityDelegate ?? new AccessibilityDelegate()).OnInitializeAccessibilityNodeInfo(this, info);
            return info;
        }

        /// <summary>
        /// Announcements are spoken by a screen reader; none runs on this device, so nothing is spoken.
        /// </summary>
        public void AnnounceForAccessibility(string text)
        {
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class AccessibilityDelegate : Java.Lang.Object
        {
            public virtual void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info)
            {
            }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child)
        {
            (child.Parent as ViewGroup)?.RemoveView(child);
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children)
            {
                child.Parent = null;
            }
            _children.Clear();
        }

        /// <summary>
        /// Places the group and then its children (no pixels here: the bounds are the screen's).
        /// </summary>
        public void Layout(int l, int t, int r, int b) => OnLayout(true, l, t, r, b);

        protected virtual void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var child in _children.ToArray())
            {
                (child as ViewGroup)?.Layout(l, t, r, b);
            }
        }
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View();

        public WindowManagerFlags Flags { get; private set; }

        /// <summary>
        /// The status bar's colour as the app last set it.
        /// </summary>
        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }
}

namespace Android.Views.Accessibility
{
    public class AccessibilityManager : Java.Lang.Object
    {
        /// <summary>
        /// Touch exploration is the screen reader's mode; no screen reader is switched on here.
        /// </summary>
        public bool IsTouchExplorationEnabled => false;

        /// <summary>
        /// Events go to the running accessibility services; there are none.
        /// </summary>
        public void SendAccessibilityEvent(AccessibilityEvent e)
        {
        }
    }

    public enum EventTypes
    {
        ViewFocused = 8,
        WindowsChanged = 4194304,
    }

    public class AccessibilityEvent : Java.Lang.Object
    {
        public EventTypes EventType { get; set; }
        public long EventTime { get; set; }
        public bool FullScreen { get; set; }
        public View Source { get; private set; }

        public void SetSource(View source) => Source = source;
    }

    public class AccessibilityNodeInfo : Java.Lang.Object
    {
        public string ClassName { get; set; }
    }
}
