// Stand-in for the Android platform: graphics, media, animation, web view, telephony, settings, preferences, the framework's resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string RecordAudio = "android.permission.RECORD_AUDIO", ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE",
                WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE", Camera = "android.permission.CAMERA";
        }
    }

    /// <summary>The framework's own resources (their ids start with 0x01).</summary>
    public static class Resource
    {
        public static class Layout { public const int SimpleSpinnerItem = 0x01090008, SimpleSpinnerDropDownItem = 0x01090009, SimpleDropDownItem1Line = 0x0109000a; }
        public static class Color { public const int White = 0x0106000b, Transparent = 0x0106000d; }
        public static class Id { public const int Text1 = 0x01020014; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte R, G, B, A;
        public static Color ParseColor(string hex)
        {
            var v = Convert.ToUInt32(hex.TrimStart('#'), 16);
            // Only hex digits after an optional # are read, so a colour name such as red makes
            // Convert throw, unlike Android, which also accepts a set of colour names.
            return hex.Length > 7 ? new Color((int)(v >> 16 & 255), (int)(v >> 8 & 255), (int)(v & 255), (int)(v >> 24)) : new Color((int)(v >> 16), (int)(v >> 8 & 255), (int)(v & 255));
        }
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Red => new Color(255, 0, 0);
        public static Color Gray => new Color(136, 136, 136);
        public static Color LightGray => new Color(204, 204, 204);
        public static Color WhiteSmoke => new Color(245, 245, 245);
        public static Color Transparent => new Color(0, 0, 0, 0);
        public override string ToString() => $"#{A:x2}{R:x2}{G:x2}{B:x2}";
    }

    /// <summary>A picture of a size; its bytes are the PNG it was decoded from or is compressed to.</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal byte[] Bytes;
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public bool IsRecycled { get; private set; }
        public enum CompressFormat { Png, Jpeg }
        public enum Config { Argb4444, Argb8888 }
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap { Width = width, Height = height };
        public void Recycle() => IsRecycled = true;
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Format and quality are ignored, and a bitmap not decoded from bytes always writes
            // the same fixed PNG whatever its size, unlike Android, which encodes the bitmap's
            // pixels in the format and quality asked.
            var bytes = Bytes ?? Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object { public bool InJustDecodeBounds; public int InSampleSize = 1, OutWidth, OutHeight; }
        /// <summary>Reads the size from a PNG header.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options options = null)
        {
            // Only PNG data is recognised here, by its second byte and the width and height in its
            // header, and other formats give null; InSampleSize is ignored too, unlike Android,
            // which decodes JPEG and other formats and scales down by the sample size.
            if (length < 24 || data[offset + 1] != 'P') return null;
            int Be(int at) => data[offset + at] << 24 | data[offset + at + 1] << 16 | data[offset + at + 2] << 8 | data[offset + at + 3];
            var b = new Bitmap { Bytes = data.Skip(offset).Take(length).ToArray(), Width = Be(16), Height = Be(20) };
            if (options != null) { options.OutWidth = b.Width; options.OutHeight = b.Height; }
            return options?.InJustDecodeBounds == true ? null : b;
        }
        public static Bitmap DecodeResource(Content.Res.Resources res, int id, Options options = null)
        {
            var name = Content.R.Name("Drawable", id);
            var file = name == null ? null : Directory.GetFiles(Path.Combine(Content.R.Dir, "Resources", "drawable"), name + ".*").FirstOrDefault();
            var data = file == null ? Array.Empty<byte>() : File.ReadAllBytes(file);
            return DecodeByteArray(data, 0, data.Length, options);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal int ResourceId;
        public override string ToString() => ResourceId != 0 ? Content.R.Name("Drawable", ResourceId) ?? base.ToString() : base.ToString();
    }
    public class ColorDrawable : Drawable { public ColorDrawable(Color color) { Color = color; } public Color Color { get; } }
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }
    public class GradientDrawable : Drawable
    {
        public float[] CornerRadii { get; private set; }
        public void SetCornerRadii(float[] radii) => CornerRadii = radii;
    }
}

namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object { }
    /// <summary>Sets the animated property to its end value when started.</summary>
    public class ObjectAnimator : Java.Lang.Object
    {
        View target; string property; float end;
        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) =>
            new ObjectAnimator { target = target as View, property = propertyName, end = values.LastOrDefault() };
        public ObjectAnimator SetDuration(long duration) => this;
        public void Start()
        {
            if (target == null) return;
            if (property == "translationX") target.TranslationX = end;
            else if (property == "translationY") target.TranslationY = end;
            else if (property == "alpha") target.Alpha = end;
        }
    }
}

namespace Android.Media
{
    /// <summary>No sound here: playing does nothing but count.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer();
        public void Start() { }
        public void Release() { }
    }
    public enum AudioSource { Mic = 1 }
    public enum OutputFormat { Mpeg4 = 2 }
    public enum AudioEncoder { Aac = 3 }
    /// <summary>No microphone here: a recording is an empty file at the output path.</summary>
    public class MediaRecorder : Java.Lang.Object
    {
        string path;
        public void SetAudioSource(AudioSource source) { }
        public void SetOutputFormat(OutputFormat format) { }
        public void SetAudioEncoder(AudioEncoder encoder) { }
        public void SetAudioChannels(int channels) { }
        public void SetAudioSamplingRate(int rate) { }
        public void SetOutputFile(string path) => this.path = path;
        public void Prepare() { }
        public void Start() => File.WriteAllBytes(path, Array.Empty<byte>());
        public void Stop() { }
        public void Reset() { }
        public void Release() { }
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool BuiltInZoomControls { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool AllowFileAccess { get; set; }
        public int TextZoom { get; set; } = 100;
        public bool AllowContentAccess { get; set; }
        /// <summary>
        /// In this stub SupportZoom just follows BuiltInZoomControls, so it starts false, unlike
        /// Android, where it is a setting of its own that defaults to true.
        /// </summary>
        public bool SupportZoom() => BuiltInZoomControls;
    }
    /// <summary>Keeps what it was given to show; its text is the HTML without tags.</summary>
    public class WebView : Widget.TextView
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public WebSettings Settings { get; } = new WebSettings();
        /// <summary>
        /// The page is never fetched in this stub: the address itself becomes the text, unlike
        /// Android, which loads and shows the page.
        /// </summary>
        public void LoadUrl(string url) => Text = url;
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => LoadData(data, mimeType, encoding);
        public void LoadData(string data, string mimeType, string encoding) => Text = System.Text.RegularExpressions.Regex.Replace(data ?? "", "<[^>]*>", "");
    }
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();
        public void RemoveAllCookie() { }
    }
}

namespace Android.Telephony
{
    public enum PhoneType { None = 0, Gsm = 1 }
    /// <summary>A phone makes calls; a tablet (the idiom the host emulates) does not.</summary>
    public class TelephonyManager : Java.Lang.Object
    {
        public PhoneType PhoneType => Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Tablet ? PhoneType.None : PhoneType.Gsm;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            /// <summary>The device id: this machine's name, hashed.</summary>
            public static string GetString(ContentResolver resolver, string name) =>
                Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(System.Environment.MachineName)))[..16].ToLowerInvariant();
        }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE", ExtraOutput = "output";
    }
}

namespace Android.Gestures
{
    public class Gesture : Java.Lang.Object { }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => SharedPreferences.Default;
        /// <summary>Stores the android:defaultValue of each preference in the xml resource that has no value yet.</summary>
        public static void SetDefaultValues(Context context, int resId, bool readAgain)
        {
            var prefs = SharedPreferences.Default;
            foreach (var e in R.Load("Xml", resId).Descendants())
                if ((string)e.Attribute(R.Ns + "key") is string key && (string)e.Attribute(R.Ns + "defaultValue") is string value && !prefs.Contains(key))
                    prefs.PutString(key, value);
            prefs.Apply();
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string value;
        Uri(string value) { this.value = value; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public override string ToString() => value;
    }
}
