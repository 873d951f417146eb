// Stand-in for Xamarin.Forms' Android platform set-up (Xamarin.Forms.Forms, ExportRenderer, ColorExtensions) and
// the platform services Forms.Init installs, headless: one main-thread dispatcher (the device's main loop) with
// timers and a ticker that drives Forms animations, the phone's named font sizes and system styles (Label styles
// in Device.Styles), RuntimePlatform "Android", a phone or tablet idiom from the screen, and the registrar run over
// the app's assemblies so that [ExportRenderer], [ExportEffect] and [Dependency] are found.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(StandIn.FormsSystemResources))]

namespace Xamarin.Forms
{
    public static class Forms
    {
        static string[] s_flags = new string[0];
        static bool s_flagsSet;

        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        public static Context ApplicationContext { get; private set; }

        public static void Init(Context activity, Bundle bundle) => SetupInit(activity, Assembly.GetCallingAssembly());

        public static void Init(Context activity, Bundle bundle, Assembly resourceAssembly) => SetupInit(activity, resourceAssembly);

        static void SetupInit(Context activity, Assembly appAssembly)
        {
            ApplicationContext ??= activity.ApplicationContext;
            Context = activity;
            Device.PlatformServices = new StandIn.FormsPlatformServices(appAssembly);
            Device.Info = new StandIn.FormsDeviceInfo();
            Device.SetFlags(s_flags);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            // The ticker of an earlier start ran on an earlier main loop.
            Ticker.SetDefault(null);
            if (!IsInitialized)
            {
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportFontAttribute) });
            }
            var metrics = activity.Resources.DisplayMetrics;
            Device.SetIdiom(Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            IsInitialized = true;
        }

        public static void SetFlags(params string[] flags)
        {
            if (s_flagsSet)
            {
                return;
            }
            if (IsInitialized)
            {
                throw new InvalidOperationException("SetFlags must be called before Init");
            }
            s_flags = (string[])flags.Clone();
            s_flagsSet = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }

        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color(Channel(self.R), Channel(self.G), Channel(self.B), Channel(self.A));

        static int Channel(double value) => (int)Math.Round(Math.Clamp(value, 0, 1) * 255);
    }
}

namespace StandIn
{
    /// <summary>
    /// The services Forms asks of its platform, on the device's main loop.
    /// </summary>
    sealed class FormsPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        readonly Assembly _app;

        internal FormsPlatformServices(Assembly app)
        {
            _app = app;
        }

        static MainLoop Loop => Device.Loop;

        public bool IsInvokeRequired => !Loop.IsMainThread;

        /// <summary>
        /// The phone is in light mode.
        /// </summary>
        public Xamarin.Forms.OSAppTheme RequestedTheme => Xamarin.Forms.OSAppTheme.Light;

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Loop.Post(action);

        public Ticker CreateTicker() => new LoopTicker();

        /// <summary>
        /// The loaded assemblies and the app's own references (so that its libraries are scanned even before
        /// their first use).
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            foreach (var reference in _app.GetReferencedAssemblies())
            {
                try
                {
                    Assembly.Load(reference);
                }
                catch (FileNotFoundException)
                {
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
        }

        public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>
        /// GetMD5Hash returns the SHA-256 hex of GetHash in this stub, not the MD5 digest that
        /// Forms' own Android services compute.
        /// </summary>
        string IPlatformServices.GetMD5Hash(string input) => GetHash(input);

        /// <summary>
        /// Android's text appearances, in sp.
        /// </summary>
        public double GetNamedSize(Xamarin.Forms.NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case Xamarin.Forms.NamedSize.Default:
                    return typeof(Xamarin.Forms.Button).IsAssignableFrom(targetElementType) ? 14
                        : typeof(Xamarin.Forms.Label).IsAssignableFrom(targetElementType) ? 14 : 18;
                case Xamarin.Forms.NamedSize.Micro: return 10;
                case Xamarin.Forms.NamedSize.Small: return 14;
                case Xamarin.Forms.NamedSize.Medium: return 18;
                case Xamarin.Forms.NamedSize.Large: return 22;
                case Xamarin.Forms.NamedSize.Body: return 16;
                case Xamarin.Forms.NamedSize.Caption: return 12;
                case Xamarin.Forms.NamedSize.Header: return 96;
                case Xamarin.Forms.NamedSize.Subtitle: return 16;
                case Xamarin.Forms.NamedSize.Title: return 24;
                default: throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        /// <summary>
        /// The phone names no colours of its own.
        /// </summary>
        public Xamarin.Forms.Color GetNamedColor(string name) => Xamarin.Forms.Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (Loop.Busy())
            {
                var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false) : null;
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();

        public void OpenUriAction(Uri uri) =>
            Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri)).AddFlags(ActivityFlags.NewTask));

        /// <summary>
        /// The callback runs on the main thread every interval for as long as it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var loop = Loop;
            void Tick()
            {
                if (callback())
                {
                    loop.Post(Tick, interval);
                }
            }
            loop.Post(Tick, interval);
        }

        /// <summary>
        /// Android's platform does not quit an app.
        /// </summary>
        public void QuitApplication()
        {
            Log.Warning("AndroidPlatformServices", "Platform doesn't implement QuitApp");
        }

        /// <summary>
        /// What a native view needs: text takes half an em per character on a line and 1.2 em per line;
        /// anything else is 40 by 40 (a touch target).
        /// </summary>
        public Xamarin.Forms.SizeRequest GetNativeSize(Xamarin.Forms.VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 14;
            switch (view)
            {
                case Xamarin.Forms.Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    fontSize = label.FontSize;
                    break;
                case Xamarin.Forms.Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    break;
                case Xamarin.Forms.Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder ?? " " : entry.Text;
                    fontSize = entry.FontSize;
                    break;
            }
            if (text == null)
            {
                return new Xamarin.Forms.SizeRequest(new Xamarin.Forms.Size(Math.Min(40, widthConstraint), Math.Min(40, heightConstraint)));
            }
            // This is an estimate from the text, unlike Forms on Android, which measures the
            // native view of the element's renderer. For example, a 14-point "Hello" with no width
            // limit gives 5 × 7 = 35 wide and 14 × 1.2 = 16.8 high.
            var charWidth = Math.Max(1, fontSize * 0.5);
            var width = text.Length * charWidth;
            var lines = double.IsInfinity(widthConstraint) || width <= widthConstraint ? 1 : Math.Ceiling(width / Math.Max(charWidth, widthConstraint));
            return new Xamarin.Forms.SizeRequest(new Xamarin.Forms.Size(Math.Min(width, widthConstraint), lines * fontSize * 1.2));
        }

        /// <summary>
        /// Forms' animation clock: a tick every 16 ms on the main loop while animations run (the phone counts as
        /// busy meanwhile).
        /// </summary>
        sealed class LoopTicker : Ticker
        {
            readonly MainLoop _loop = Loop;
            int _generation;
            IDisposable _busy;

            protected override void EnableTimer()
            {
                var generation = ++_generation;
                _busy ??= _loop.Busy();
                void Tick()
                {
                    if (generation == _generation)
                    {
                        SendSignals();
                        if (generation == _generation)
                        {
                            _loop.Post(Tick, TimeSpan.FromMilliseconds(16));
                        }
                    }
                }
                _loop.Post(Tick, TimeSpan.FromMilliseconds(16));
            }

            protected override void DisableTimer()
            {
                _generation++;
                _busy?.Dispose();
                _busy = null;
            }
        }

        /// <summary>
        /// Application storage (Forms' isolated storage) in the app's files folder.
        /// </summary>
        sealed class AppStore : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Device.DataFolder, "files", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    sealed class FormsDeviceInfo : DeviceInfo
    {
        public override Xamarin.Forms.Size PixelScreenSize => new Xamarin.Forms.Size(Device.ScreenWidth, Device.ScreenHeight);

        public override Xamarin.Forms.Size ScaledScreenSize => new Xamarin.Forms.Size(Device.ScreenWidth / Device.Density, Device.ScreenHeight / Device.Density);

        public override double ScalingFactor => Device.Density;
    }

    /// <summary>
    /// The phone's text styles that Forms' Device.Styles name.
    /// </summary>
    sealed class FormsSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new Xamarin.Forms.ResourceDictionary();
            void Add(string key, double size) =>
                dictionary[key] = new Xamarin.Forms.Style(typeof(Xamarin.Forms.Label)) { Setters = { new Xamarin.Forms.Setter { Property = Xamarin.Forms.Label.FontSizeProperty, Value = size } } };
            Add(Xamarin.Forms.Device.Styles.TitleStyleKey, 20);
            Add(Xamarin.Forms.Device.Styles.SubtitleStyleKey, 16);
            Add(Xamarin.Forms.Device.Styles.BodyStyleKey, 14);
            Add(Xamarin.Forms.Device.Styles.CaptionStyleKey, 12);
            Add(Xamarin.Forms.Device.Styles.ListItemTextStyleKey, 16);
            Add(Xamarin.Forms.Device.Styles.ListItemDetailTextStyleKey, 14);
            return dictionary;
        }
    }
}
