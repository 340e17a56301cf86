// Stand-in for the Android platform: Java.Lang.Object (the boxed values views keep as tags), Java.IO and Java.Util.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        IntPtr handle = (IntPtr)1;
        internal object Value;
        public Object() { }
        protected Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        /// <summary>Non-zero while the object is alive, zero once disposed, as a peer's JNI handle is.</summary>
        public IntPtr Handle => handle;
        public void Dispose() { Dispose(true); handle = IntPtr.Zero; GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        public static implicit operator Object(int value) => new Object { Value = value };
        public static implicit operator Object(bool value) => new Object { Value = value };
        public static implicit operator Object(string value) => value == null ? null : new Object { Value = value };
        public static explicit operator int(Object o) => Convert.ToInt32(o?.Value); // a view without a tag reads as 0
        public static explicit operator bool(Object o) => (bool)o.Value;
        public override bool Equals(object obj) => Value != null && obj is Object o ? Equals(Value, o.Value) : ReferenceEquals(this, obj);
        public override int GetHashCode() => Value?.GetHashCode() ?? base.GetHashCode();
        public override string ToString() => Value?.ToString() ?? base.ToString();
    }
    public class IllegalArgumentException : Exception { public IllegalArgumentException(string message) : base(message) { } }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        /// <summary>
        /// Both arguments are ignored in this stub, which changes no permission and only reports
        /// whether the file exists, unlike Java, which sets the read permission and reports whether
        /// that worked.
        /// </summary>
        public bool SetReadable(bool readable, bool ownerOnly = true) => System.IO.File.Exists(Path);
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public static Locale Default => new Locale();
        public string DisplayName => System.Globalization.CultureInfo.CurrentCulture.DisplayName;
        public override string ToString() => System.Globalization.CultureInfo.CurrentCulture.Name.Replace('-', '_');
    }
}
