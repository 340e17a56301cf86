// Stand-in for the Android platform: Xamarin.Forms' Android backend (Forms.Init, pages hosted in fragments, renderers), Plugin.CurrentActivity, the SumoLogic log sink.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Xamarin.Forms.Internals;
using XF = Xamarin.Forms;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    /// <summary>Readies Forms to run here: platform services, device info and the idiom the host emulates.</summary>
    public static class Forms
    {
        static bool initialized;
        public static Context Context { get; private set; }
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (initialized) return;
            initialized = true;
            Device.PlatformServices = new Services();
            Device.Info = new Info();
            Device.SetIdiom(Essentials.DeviceInfo.Idiom == Essentials.DeviceIdiom.Tablet ? TargetIdiom.Tablet : TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Application.Current ??= new Application();
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        sealed class Info : DeviceInfo
        {
            static Essentials.DisplayInfo D => Essentials.DeviceDisplay.MainDisplayInfo;
            public override Size PixelScreenSize => new Size(D.Width, D.Height);
            public override Size ScaledScreenSize => new Size(D.Width / D.Density, D.Height / D.Density);
            public override double ScalingFactor => D.Density;
        }

        sealed class Services : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            /// <summary>
            /// Always Light, where Forms on Android follows the device's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Runs the action at once on the calling thread, where Forms posts it to the UI
            /// thread's queue.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();
            public Ticker CreateTicker() => new NoTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(input)));
            public string GetMD5Hash(string input) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)));
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Large => 22, NamedSize.Title => 24, NamedSize.Header => 96, _ => 18
            };
            /// <summary>
            /// Color.Default for every name, where Forms on Android maps known names to system
            /// colors.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;
            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => await new HttpClient().GetStreamAsync(uri, cancellationToken);
            /// <summary>
            /// Throws, where Forms gives the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => ActivityStackOpen(uri);
            /// <summary>
            /// The callback runs on a thread-pool thread of System.Threading.Timer, where Forms on
            /// Android calls it on the main thread. It runs every interval until it returns false.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => { if (!callback()) timer.Dispose(); }, null, interval, interval);
            }
            public void QuitApplication() { }
            /// <summary>
            /// Always 100 by 40 whatever the view and constraints, where Forms measures the native
            /// view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
            static void ActivityStackOpen(Uri uri) => Context?.StartActivity(new Intent(Intent.ActionView).SetDataAndType(Android.Net.Uri.Parse(uri.ToString()), null));
        }

        sealed class NoTicker : Ticker
        {
            /// <summary>
            /// Starting and stopping do nothing, so the ticker never fires and Forms animations do
            /// not advance here.
            /// </summary>
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }
    }
}

namespace Xamarin
{
    /// <summary>Maps are not drawn here; initialising them does nothing.</summary>
    public static class FormsMaps
    {
        public static void Init(Context activity, Bundle bundle) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class PageExtensions
    {
        /// <summary>A fragment whose view holds the page; the page appears when it resumes and disappears when it pauses.</summary>
        public static AndroidX.Fragment.App.Fragment CreateSupportFragment(this XF.ContentPage page, Context context) => new EmbeddedSupportFragment(page);
    }

    public class EmbeddedSupportFragment : AndroidX.Fragment.App.Fragment
    {
        public EmbeddedSupportFragment(XF.Page page) { Page = page; }
        public XF.Page Page { get; }
        public override AView OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new PageView(Activity, Page);
        public override void OnResume() { base.OnResume(); Page.SendAppearing(); }
        public override void OnPause() { Page.SendDisappearing(); base.OnPause(); }
    }

    /// <summary>The native view of a Forms page.</summary>
    public class PageView : ViewGroup
    {
        public PageView(Context context, XF.Page page) : base(context) { Page = page; FormsWebView.Attach(this); }
        public XF.Page Page { get; }
    }

    public static class ContextExtensions
    {
        public static float ToPixels(this Context context, double dp) => (float)(dp * Essentials.DeviceDisplay.MainDisplayInfo.Density);
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this XF.Color c) =>
            new global::Android.Graphics.Color((int)(c.R * 255), (int)(c.G * 255), (int)(c.B * 255), (int)(c.A * 255));
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : XF.Element
    {
        public ElementChangedEventArgs(TElement newElement) { NewElement = newElement; }
        public TElement NewElement { get; }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context) { }
        protected virtual void OnAttachedToWindow() { }
    }

    /// <summary>Renderers are not used here (no native rendering); these bases let the app's renderers compile.</summary>
    public abstract class ViewRenderer<TElement, TNativeView> : global::Android.Widget.FrameLayout where TElement : XF.View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
        public TElement Element { get; private set; }
        public TNativeView Control { get; protected set; }
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public class PickerRenderer : ViewRenderer<XF.Picker, PickerEditText>
    {
        public PickerRenderer(Context context) : base(context) { }
    }

    public class PickerEditText : FormsEditText
    {
        public PickerEditText(Context context) : base(context) { }
        public global::Android.Content.Res.ColorStateList BackgroundTintList { get; set; }
    }

    public class CellRenderer
    {
        protected virtual AView GetCellCore(XF.Cell item, AView convertView, ViewGroup parent, Context context) => new global::Android.Widget.LinearLayout(context);
        protected virtual void OnCellPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public class ViewCellRenderer : CellRenderer { }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class FrameRenderer : AndroidX.CardView.Widget.CardView
    {
        public FrameRenderer(Context context) : base(context) { }
        public XF.Frame Element { get; private set; }
        protected AndroidX.CardView.Widget.CardView Control => this;
        protected virtual void OnElementChanged(ElementChangedEventArgs<XF.Frame> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        Context AppContext { get; }
        void Init(Application application);
        void Init(Activity activity, Bundle bundle);
    }

    /// <summary>The current activity: the top of the back stack, which the stand-in keeps here as activities start and finish.</summary>
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new Impl();
        sealed class Impl : ICurrentActivity
        {
            public Activity Activity { get; set; }
            public Context AppContext { get; private set; }
            public void Init(Application application) => AppContext = application;
            public void Init(Activity activity, Bundle bundle) => Activity = activity;
        }
    }
}

namespace Serilog.Sinks.SumoLogic
{
    using Serilog.Configuration;
    using Serilog.Events;

    /// <summary>The remote log cannot be reached here: its events go to a local file (logs/remote-log.txt under the app's data folder).</summary>
    public static class LoggerConfigurationSumoLogicExtensions
    {
        public static LoggerConfiguration SumoLogic(this LoggerSinkConfiguration sinkConfiguration, string endpointUrl, string sourceName = null,
            string sourceCategory = null, LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose, int batchSizeLimit = 100,
            TimeSpan? period = null, IFormatProvider formatProvider = null,
            string outputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}") =>
            sinkConfiguration.File(Path.Combine(Android.Content.R.DataDir, "logs", "remote-log.txt"),
                restrictedToMinimumLevel, outputTemplate + System.Environment.NewLine, formatProvider);
    }
}
