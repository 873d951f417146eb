// Stand-in for the renderers of Xamarin.Forms' Android platform, headless. A renderer is a view group that keeps
// its element's children's renderers (made as children come and go) and is the effect control provider of its
// element (platform effects get it as container and its native control as control). The view renderers make the
// native control Android would show and keep it and the element in step both ways: text, placeholder, enabled,
// focus; a click on a button's control clicks the button, on a picker's or date picker's control opens its dialog.
// Collection views realise their items from the item template. Image source handlers load what the app gives
// them (the app ships no image files here, so a file image loads as none).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using AButton = Android.Widget.Button;
using AWebView = Android.Webkit.WebView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Page), typeof(Xamarin.Forms.Platform.Android.PageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.NavigationPage), typeof(Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.TabbedPage), typeof(Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Label), typeof(Xamarin.Forms.Platform.Android.LabelRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Button), typeof(Xamarin.Forms.Platform.Android.ButtonRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(Xamarin.Forms.Platform.Android.EntryRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Editor), typeof(Xamarin.Forms.Platform.Android.EditorRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Picker), typeof(Xamarin.Forms.Platform.Android.PickerRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.DatePicker), typeof(Xamarin.Forms.Platform.Android.DatePickerRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(Xamarin.Forms.Platform.Android.WebViewRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ItemsView), typeof(Xamarin.Forms.Platform.Android.CollectionViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        ViewGroup ViewGroup { get; }

        event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
        {
        }
    }

    public class FormsViewGroup : ViewGroup
    {
        public FormsViewGroup(Context context) : base(context)
        {
        }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
    {
        bool _disposed;

        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        public ViewGroup ViewGroup => this;

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            Element = element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
                Unpackage(oldElement);
            }
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
                Package(element);
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
            if (oldElement != null && oldElement.EffectControlProvider == this)
            {
                oldElement.EffectControlProvider = null;
            }
            if (element != null)
            {
                element.EffectControlProvider = this;
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) =>
            ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(e.OldElement, e.NewElement));

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                OnRegisterEffect(platformEffect);
            }
        }

        protected virtual void OnRegisterEffect(PlatformEffect effect) => effect.SetContainer(this);

        void Package(TElement element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement>().ToList())
            {
                AddChild(child);
            }
            element.ChildAdded += OnChildAdded;
            element.ChildRemoved += OnChildRemoved;
        }

        void Unpackage(TElement element)
        {
            element.ChildAdded -= OnChildAdded;
            element.ChildRemoved -= OnChildRemoved;
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement>().ToList())
            {
                RemoveChild(child);
            }
        }

        void AddChild(VisualElement child)
        {
            var renderer = Platform.Attach(child, Context);
            if (renderer.View.Parent == null)
            {
                AddView(renderer.View);
            }
        }

        void RemoveChild(VisualElement child)
        {
            var renderer = Platform.GetRenderer(child);
            if (renderer != null)
            {
                RemoveView(renderer.View);
                Platform.Detach(child);
            }
        }

        void OnChildAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement child)
            {
                AddChild(child);
            }
        }

        void OnChildRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement child)
            {
                RemoveChild(child);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            if (disposing && Element != null)
            {
                var element = Element;
                element.PropertyChanged -= OnElementPropertyChanged;
                Unpackage(element);
                if (element.EffectControlProvider == this)
                {
                    element.EffectControlProvider = null;
                }
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => default;

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
            {
                Control.FocusChange -= OnNativeFocusChange;
                RemoveView(Control);
            }
            Control = control;
            if (control != null)
            {
                AddView(control);
                control.FocusChange += OnNativeFocusChange;
                control.Enabled = Element?.IsEnabled ?? true;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.OldElement != null)
            {
                e.OldElement.FocusChangeRequested -= OnFocusChangeRequested;
            }
            if (e.NewElement != null)
            {
                e.NewElement.FocusChangeRequested += OnFocusChangeRequested;
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName && Control != null)
            {
                Control.Enabled = Element.IsEnabled;
            }
        }

        protected override void OnRegisterEffect(PlatformEffect effect)
        {
            base.OnRegisterEffect(effect);
            effect.SetControl(Control);
        }

        void OnNativeFocusChange(object sender, AView.FocusChangeEventArgs e) =>
            ((IElementController)Element)?.SetValueFromRenderer(VisualElement.IsFocusedProperty, e.HasFocus);

        void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            if (Control == null)
            {
                return;
            }
            if (e.Focus)
            {
                Control.RequestFocus();
            }
            else
            {
                Control.ClearFocus();
            }
            e.Result = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.FocusChangeRequested -= OnFocusChangeRequested;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The renderer of elements without one of their own (layouts, images, boxes...): the view group alone.
    /// </summary>
    internal class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context)
        {
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context)
        {
        }
    }

    public class FormsTextView : TextView
    {
        public FormsTextView(Context context) : base(context)
        {
        }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        protected override TextView CreateNativeControl() => new FormsTextView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(CreateNativeControl());
            }
            UpdateText();
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName || e.PropertyName == Label.FormattedTextProperty.PropertyName)
            {
                UpdateText();
            }
        }

        void UpdateText()
        {
            if (Control != null && Element != null)
            {
                // Formatted text is set as one plain string here, so span fonts and colours are
                // not applied. The library renderer builds styled spans for the text view.
                Control.Text = Element.FormattedText?.ToString() ?? Element.Text;
            }
        }
    }

    /// <summary>
    /// The legacy button renderer: its control is an Android button whose click clicks the Forms button.
    /// </summary>
    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override AButton CreateNativeControl() => new AButton(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            if (e.NewElement != null && Control == null)
            {
                var button = CreateNativeControl();
                button.Click += OnClick;
                SetNativeControl(button);
            }
            UpdateText();
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Button.TextProperty.PropertyName)
            {
                UpdateText();
            }
        }

        void UpdateText()
        {
            if (Control != null && Element != null)
            {
                Control.Text = Element.Text;
            }
        }

        void OnClick(object sender, EventArgs e)
        {
            if (Element == null || !Element.IsEnabled)
            {
                return;
            }
            // Pressed, released and clicked are all sent together on the click here. The library
            // renderer sends pressed and released from the control's touch events and only clicked
            // from the click.
            var controller = (IButtonController)Element;
            controller.SendPressed();
            controller.SendReleased();
            controller.SendClicked();
        }
    }

    /// <summary>
    /// Entry and editor: the edit text shows the element's text (or its placeholder as hint); what is typed in it
    /// becomes the element's text.
    /// </summary>
    public abstract class EditTextRenderer<TElement> : ViewRenderer<TElement, FormsEditText> where TElement : InputView
    {
        protected EditTextRenderer(Context context) : base(context)
        {
        }

        protected EditText EditText => Control;

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            if (e.NewElement != null && Control == null)
            {
                var editText = CreateNativeControl();
                editText.TextChanged += OnNativeTextChanged;
                SetNativeControl(editText);
            }
            UpdateText();
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == InputView.TextProperty.PropertyName || e.PropertyName == InputView.PlaceholderProperty.PropertyName)
            {
                UpdateText();
            }
        }

        void UpdateText()
        {
            if (Control != null && Element != null)
            {
                Control.Hint = Element.Placeholder;
                if (Control.Text != (Element.Text ?? ""))
                {
                    Control.Text = Element.Text;
                }
            }
        }

        void OnNativeTextChanged(object sender, EventArgs e)
        {
            if (Element != null && (Element.Text ?? "") != Control.Text)
            {
                ((IElementController)Element).SetValueFromRenderer(InputView.TextProperty, Control.Text);
            }
        }
    }

    public class EntryRenderer : EditTextRenderer<Entry>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }

    public class EditorRenderer : EditTextRenderer<Editor>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// The picker shows its selected item; a tap on it opens a list dialog, and the item picked is selected.
    /// </summary>
    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            if (e.NewElement != null && Control == null)
            {
                var editText = CreateNativeControl();
                editText.Click += OnClick;
                SetNativeControl(editText);
            }
            UpdateText();
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Picker.SelectedIndexProperty.PropertyName || e.PropertyName == Picker.TitleProperty.PropertyName)
            {
                UpdateText();
            }
        }

        void UpdateText()
        {
            if (Control != null && Element != null)
            {
                Control.Hint = Element.Title;
                Control.Text = Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : "";
            }
        }

        void OnClick(object sender, EventArgs e)
        {
            if (Element == null || !Element.IsEnabled)
            {
                return;
            }
            var picker = Element;
            ((IElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedProperty, true);
            var dialog = new AlertDialog(Context);
            dialog.SetTitle(picker.Title);
            dialog.Items = picker.Items.ToArray();
            dialog.ItemsHandler = (s, a) => ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, a.Which);
            dialog.SetButton2("Annuleren", null);
            dialog.DismissEvent += (s, a) => ((IElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
            dialog.Show();
        }
    }

    /// <summary>
    /// The date picker shows its date in its format; a tap on it opens the date dialog (CreateDatePickerDialog,
    /// month 0-based), whose date becomes the element's.
    /// </summary>
    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        public DatePickerRenderer(Context context) : base(context)
        {
        }

        protected EditText EditText => Control;

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            if (e.NewElement != null && Control == null)
            {
                var editText = CreateNativeControl();
                editText.Click += OnClick;
                SetNativeControl(editText);
            }
            UpdateDate();
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == DatePicker.DateProperty.PropertyName || e.PropertyName == DatePicker.FormatProperty.PropertyName)
            {
                UpdateDate();
            }
        }

        void UpdateDate()
        {
            if (Control != null && Element != null)
            {
                Control.Text = Element.Date.ToString(Element.Format);
            }
        }

        protected virtual DatePickerDialog CreateDatePickerDialog(int year, int month, int day)
        {
            var view = Element;
            return new DatePickerDialog(Context, (o, e) =>
            {
                view.Date = e.Date;
                ((IElementController)view).SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
                Control.ClearFocus();
            }, year, month, day);
        }

        void OnClick(object sender, EventArgs e)
        {
            if (Element == null || !Element.IsEnabled)
            {
                return;
            }
            ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedProperty, true);
            var date = Element.Date;
            var dialog = CreateDatePickerDialog(date.Year, date.Month - 1, date.Day);
            // The dialog offers only the element's range, as the platform renderer sets it.
            dialog.DatePicker.MinDate = new DateTimeOffset(Element.MinimumDate.Date, TimeSpan.Zero).ToUnixTimeMilliseconds();
            dialog.DatePicker.MaxDate = new DateTimeOffset(Element.MaximumDate.Date, TimeSpan.Zero).ToUnixTimeMilliseconds();
            dialog.Show();
        }
    }

    /// <summary>
    /// The web view loads the element's source (a URL, or HTML with its base URL) and reports navigation.
    /// </summary>
    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        protected override AWebView CreateNativeControl() => new AWebView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                var webView = CreateNativeControl();
                webView.SetWebViewClient(new FormsWebViewClient(this));
                SetNativeControl(webView);
            }
            base.OnElementChanged(e);
            Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
            {
                Load();
            }
        }

        void Load()
        {
            switch (Element?.Source)
            {
                case UrlWebViewSource url:
                    Control.LoadUrl(url.Url);
                    break;
                case HtmlWebViewSource html:
                    Control.LoadDataWithBaseURL(html.BaseUrl, html.Html, "text/html", "UTF-8", null);
                    break;
            }
        }

        internal void SendNavigated(string url) =>
            ((IWebViewController)Element)?.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, Element.Source, url, WebNavigationResult.Success));
    }

    public class FormsWebViewClient : global::Android.Webkit.WebViewClient
    {
        readonly WebViewRenderer _renderer;

        public FormsWebViewClient(WebViewRenderer renderer)
        {
            _renderer = renderer;
        }

        public override void OnPageFinished(AWebView view, string url)
        {
            base.OnPageFinished(view, url);
            _renderer.SendNavigated(url);
        }

        public override bool ShouldOverrideUrlLoading(AWebView view, global::Android.Webkit.IWebResourceRequest request)
        {
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = request.Url.ToString() }, request.Url.ToString());
            ((IWebViewController)_renderer.Element)?.SendNavigating(args);
            return args.Cancel;
        }
    }

    /// <summary>
    /// Collection and carousel views: one view per item of the source, made from the item template (or the
    /// selector's template) with the item as binding context, and the empty view when there are none; made
    /// again when the source or its contents change.
    /// </summary>
    public class CollectionViewRenderer : VisualElementRenderer<ItemsView>
    {
        readonly List<Element> _realized = new List<Element>();
        INotifyCollectionChanged _observed;

        public CollectionViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ItemsView> e)
        {
            base.OnElementChanged(e);
            Realize();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName || e.PropertyName == ItemsView.ItemTemplateProperty.PropertyName
                || e.PropertyName == ItemsView.EmptyViewProperty.PropertyName || e.PropertyName == ItemsView.EmptyViewTemplateProperty.PropertyName)
            {
                Realize();
            }
        }

        /// <summary>
        /// Every item's view is made at once, and the whole set is rebuilt on any change to the
        /// source, template or empty view. The library renderer instead recycles views in a
        /// RecyclerView as items scroll into sight.
        /// </summary>
        void Realize()
        {
            var itemsView = Element;
            foreach (var old in _realized)
            {
                itemsView?.RemoveLogicalChild(old);
            }
            _realized.Clear();
            if (_observed != null)
            {
                _observed.CollectionChanged -= OnCollectionChanged;
                _observed = null;
            }
            if (itemsView == null)
            {
                return;
            }
            _observed = itemsView.ItemsSource as INotifyCollectionChanged;
            if (_observed != null)
            {
                _observed.CollectionChanged += OnCollectionChanged;
            }

            var items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var item in items)
            {
                var template = itemsView.ItemTemplate;
                template = template is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : template;
                var view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                Add(view);
            }
            if (items.Count == 0 && (itemsView.EmptyView != null || itemsView.EmptyViewTemplate != null))
            {
                var empty = itemsView.EmptyViewTemplate?.CreateContent() as View
                    ?? itemsView.EmptyView as View
                    ?? new Label { Text = itemsView.EmptyView?.ToString() };
                if (itemsView.EmptyViewTemplate != null)
                {
                    empty.BindingContext = itemsView.EmptyView;
                }
                Add(empty);
            }
        }

        void Add(View view)
        {
            _realized.Add(view);
            Element.AddLogicalChild(view);
            view.Layout(new Rectangle(0, 0, Math.Max(0, Element.Width), Math.Max(0, view.Measure(Element.Width, double.PositiveInfinity).Request.Height)));
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Realize();

        protected override void Dispose(bool disposing)
        {
            if (disposing && _observed != null)
            {
                _observed.CollectionChanged -= OnCollectionChanged;
                _observed = null;
            }
            base.Dispose(disposing);
        }
    }

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView>
    {
    }

    public interface IImageSourceHandler : IRegisterable
    {
        Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default);
    }

    /// <summary>
    /// An image of the app's drawables: the app ships none here, so the image is not found (null), as Android
    /// reports a missing drawable.
    /// </summary>
    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            Log.Warning("Image Loading", $"Could not find image or image file was invalid: {imagesource}");
            return Task.FromResult<Bitmap>(null);
        }
    }

    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            using var stream = imagesource is IStreamImageSource source ? await source.GetStreamAsync(cancelationToken).ConfigureAwait(false) : null;
            // Only a PNG or JPEG header is read here, giving a bitmap of the right size with no
            // pixels; any other data gives null. The library handler decodes the whole stream with
            // BitmapFactory.
            return StandIn.Images.Decode(stream);
        }
    }

    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            var uri = (imagesource as UriImageSource)?.Uri;
            using var stream = uri == null ? null : await Device.PlatformServices.GetStreamAsync(uri, cancelationToken).ConfigureAwait(false);
            return StandIn.Images.Decode(stream);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>
    /// The body is empty: no toolbar and no page stack are shown here, unlike the library renderer,
    /// which shows a toolbar and hosts the current page of the navigation stack.
    /// </summary>
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationPageRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// The tabbed page with its tab bar: a bottom navigation view (in a layout beside the pages) when the tabs
    /// are at the bottom.
    /// </summary>
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            // A bar is built here only for bottom tabs and only for the first element set. For top
            // tabs the library renderer builds a tab layout and view pager, which this stub leaves
            // out.
            if (e.NewElement != null && e.OldElement == null
                && PlatformConfiguration.AndroidSpecific.TabbedPage.GetToolbarPlacement(e.NewElement) == PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom)
            {
                var layout = new FormsViewGroup(Context);
                layout.AddView(new FormsViewGroup(Context));
                layout.AddView(new Google.Android.Material.BottomNavigation.BottomNavigationView(Context));
                AddView(layout);
            }
            base.OnElementChanged(e);
        }
    }
}

namespace StandIn
{
    /// <summary>
    /// Reads an image's size from its header (PNG, JPEG); there is no decoder for the pixels.
    /// </summary>
    static class Images
    {
        internal static Bitmap Decode(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }
            var data = new MemoryStream();
            stream.CopyTo(data);
            var b = data.ToArray();
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                return new Bitmap(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
            }
            for (var i = 2; b.Length > 1 && b[0] == 0xff && b[1] == 0xd8 && i + 9 < b.Length;)
            {
                if (b[i] != 0xff)
                {
                    break;
                }
                var marker = b[i + 1];
                if (marker >= 0xc0 && marker <= 0xc3)
                {
                    return new Bitmap(b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
                }
                i += 2 + (b[i + 2] << 8 | b[i + 3]);
            }
            return null;
        }
    }
}
