// Stand-in for the Android platform: Android.Content (contexts, intents, preferences, package manager, resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity", InputMethodService = "input_method", TelephonyService = "phone", VibratorService = "vibrator";
        public Context() { }
        protected Context(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual Context ApplicationContext => Application.Context ?? this;
        public string PackageName => PackageManager.Manifest.Attribute("package")?.Value;
        public PackageManager PackageManager { get; } = new PackageManager();
        public Resources Resources => Resources.Instance;
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            TelephonyService => new Telephony.TelephonyManager(),
            VibratorService => new Vibrator(),
            ActivityService => new ActivityManager(),
            InputMethodService => new Views.InputMethods.InputMethodManager(),
            _ => null
        };
        /// <summary>
        /// Gives the name of the resource's constant in the app's Resource class, not its text, and
        /// null for an id it cannot find, where Android returns the localized string and throws
        /// Resources.NotFoundException.
        /// </summary>
        public string GetString(int resId) => R.Name("String", resId);
        /// <summary>Creates the activity the intent names and runs its lifecycle, as the system does.</summary>
        public virtual void StartActivity(Intent intent) => ActivityStack.Start(intent, null);
    }

    public class ContentResolver : Java.Lang.Object { }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1, GrantWriteUriPermission = 0x2, NewTask = 0x10000000, ClearTop = 0x4000000, SingleTop = 0x20000000,
        ReorderToFront = 0x20000, ClearWhenTaskReset = 0x80000, ClearTask = 0x8000, NoHistory = 0x40000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        readonly Bundle extras = new Bundle();
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { Component = type; }
        public string Action { get; set; }
        public Type Component { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public Intent SetClass(Context context, Type type) { Component = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetDataAndType(Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent PutExtra(string name, string value) { extras.PutString(name, value); return this; }
        public Intent PutExtra(string name, bool value) { extras.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, Net.Uri value) { extras.Values[name] = value; return this; }
        internal object Extra(string name) => extras.Values.GetValueOrDefault(name);
        public string GetStringExtra(string name) => extras.GetString(name);
        public bool GetBooleanExtra(string name, bool fallback) => extras.GetBoolean(name, fallback);
    }

    public class DialogClickEventArgs : EventArgs { }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor Remove(string key);
        void Apply();
        bool Commit();
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string fallback);
        bool GetBoolean(string key, bool fallback);
        int GetInt(string key, int fallback);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }

    /// <summary>Preferences kept in a JSON file under the app's data folder, as a device keeps them in its shared_prefs.</summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        internal static readonly SharedPreferences Default = new SharedPreferences();
        static string FilePath => Path.Combine(R.DataDir, ".shared_prefs.json");
        Dictionary<string, string> Read()
        {
            try { return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)); }
            catch (IOException) { return new(); }
        }
        readonly Dictionary<string, string> pending = new();
        string Get(string key) { lock (this) return Read().TryGetValue(key, out var v) ? v : null; }
        public string GetString(string key, string fallback) => Get(key) ?? fallback;
        public bool GetBoolean(string key, bool fallback) => bool.TryParse(Get(key), out var b) ? b : fallback;
        public int GetInt(string key, int fallback) => int.TryParse(Get(key), out var i) ? i : fallback;
        public bool Contains(string key) => Get(key) != null;
        /// <summary>
        /// Returns this same object each time, so every editor shares one list of pending changes,
        /// where Android's edit() returns a new Editor.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) { lock (this) pending[key] = value; return this; }
        public ISharedPreferencesEditor PutBoolean(string key, bool value) => PutString(key, value.ToString());
        public ISharedPreferencesEditor PutInt(string key, int value) => PutString(key, value.ToString());
        public ISharedPreferencesEditor Remove(string key) => PutString(key, null);
        /// <summary>
        /// Writes to the file at once through Commit, where Android's apply() updates memory at
        /// once and writes to disk in the background.
        /// </summary>
        public void Apply() => Commit();
        public bool Commit()
        {
            lock (this)
            {
                var values = Read();
                foreach (var (k, v) in pending) if (v == null) values.Remove(k); else values[k] = v;
                pending.Clear();
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
                return true;
            }
        }
    }

    /// <summary>The resource files of the app (copied beside its assembly) and its Resource class, found by reflection.</summary>
    static class R
    {
        static Dictionary<string, Dictionary<int, string>> names;
        internal static string Name(string kind, int id)
        {
            if (names == null)
            {
                var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a != typeof(R).Assembly).SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                    .FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
                names = type?.GetNestedTypes().ToDictionary(n => n.Name, n => n.GetFields().Where(f => f.IsLiteral)
                    .GroupBy(f => (int)f.GetRawConstantValue()).ToDictionary(g => g.Key, g => g.First().Name)) ?? new();
            }
            return names.TryGetValue(kind, out var m) && m.TryGetValue(id, out var name) ? name : null;
        }
        internal static int Id(string kind, string name)
        {
            Name(kind, 0);
            return names.TryGetValue(kind, out var m) ? m.FirstOrDefault(p => p.Value == name).Key : 0;
        }
        internal static string Dir => AppContext.BaseDirectory;
        /// <summary>The app's data folder, as the app itself names it (the personal folder; the working folder where there is none).</summary>
        internal static string DataDir => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        internal static XElement Load(string kind, int id)
        {
            var name = Name(kind, id) ?? throw new Resources.NotFoundException("resource 0x" + id.ToString("x"));
            return XElement.Load(Path.Combine(Dir, "Resources", kind.ToLowerInvariant(), name + ".xml"));
        }
        internal static string[] Array(int id) => Directory.GetFiles(Path.Combine(Dir, "Resources", "values"), "*.xml")
            .SelectMany(f => XElement.Load(f).Elements("string-array")).First(e => (string)e.Attribute("name") == Name("Array", id))
            .Elements("item").Select(e => e.Value).ToArray();
        internal static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, SensorLandscape = 6, SensorPortrait = 7 }
    [Flags] public enum PackageInfoFlags { MetaData = 0x80 }
    public class PackageInfo : Java.Lang.Object { public string VersionName { get; set; } public string PackageName { get; set; } }
    /// <summary>
    /// A fixed value, where Android reports what the device's GPU supports.
    /// </summary>
    public class ConfigurationInfo : Java.Lang.Object { public int ReqGlEsVersion => 0x30000; }
    public class ApplicationInfo : Java.Lang.Object { public Bundle MetaData { get; } = new Bundle(); }

    /// <summary>Answers from the app's AndroidManifest.xml; every permission counts as granted.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureMicrophone = "android.hardware.microphone";
        static XElement manifest;
        internal static XElement Manifest => manifest ??= File.Exists(Path.Combine(Content.R.Dir, "AndroidManifest.xml"))
            ? XElement.Load(Path.Combine(Content.R.Dir, "AndroidManifest.xml")) : new XElement("manifest");
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { PackageName = packageName, VersionName = Manifest.Attribute(Content.R.Ns + "versionName")?.Value };
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            var info = new ApplicationInfo();
            foreach (var m in Manifest.Descendants("application").Elements("meta-data"))
                info.MetaData.PutString(m.Attribute(Content.R.Ns + "name")?.Value, m.Attribute(Content.R.Ns + "value")?.Value);
            return info;
        }
        public Permission CheckPermission(string permission, string packageName) => Permission.Granted;
        /// <summary>
        /// Always true, where Android answers from the device's features.
        /// </summary>
        public bool HasSystemFeature(string feature) => true;
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale => Java.Util.Locale.Default;
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        public class NotFoundException : Exception { public NotFoundException(string message) : base(message) { } }
        /// <summary>The emulated screen: the idiom and display that Xamarin.Essentials' stand-in holds, set by the host.</summary>
        public Util.DisplayMetrics DisplayMetrics
        {
            get
            {
                var d = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
                return new Util.DisplayMetrics { WidthPixels = (int)d.Width, HeightPixels = (int)d.Height, Density = (float)d.Density, DensityDpi = (Util.DisplayMetricsDensity)(int)(d.Density * 160) };
            }
        }
        public Configuration Configuration { get; } = new Configuration();
        /// <summary>
        /// Any name in package "android" gives 1. For any other package the argument is ignored and
        /// the name is looked up in the app's Resource class, giving 0 when not found.
        /// </summary>
        public int GetIdentifier(string name, string type, string package) => package == "android" ? 1 : Content.R.Id(char.ToUpper(type[0]) + type.Substring(1), name);
        /// <summary>
        /// Ignores the id and always gives 24 dp in pixels: at density 2.0 that is 48. Android
        /// returns the size of the named dimension resource.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)(24 * DisplayMetrics.Density);
    }

    public class ColorStateList : Java.Lang.Object
    {
        public Graphics.Color DefaultColor { get; private set; }
        public static ColorStateList ValueOf(Graphics.Color color) => new ColorStateList { DefaultColor = color };
    }
}
