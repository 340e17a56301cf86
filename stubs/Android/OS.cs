// Stand-in for the Android platform: Android.OS and Android.Runtime.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef, TransferGlobalRef }
    [AttributeUsage(AttributeTargets.All)] public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.OS
{
    public class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new();
        T Get<T>(string key, T fallback) => Values.TryGetValue(key, out var v) && v is T t ? t : fallback;
        public void PutInt(string key, int value) => Values[key] = value;
        public void PutString(string key, string value) => Values[key] = value;
        public void PutBoolean(string key, bool value) => Values[key] = value;
        public void PutStringArray(string key, string[] value) => Values[key] = value;
        public int GetInt(string key, int fallback = 0) => Get(key, fallback);
        public string GetString(string key, string fallback = null) => Get(key, fallback);
        public bool GetBoolean(string key, bool fallback = false) => Get(key, fallback);
        public string[] GetStringArray(string key) => Get<string[]>(key, null);
    }
    public class Bundle : BaseBundle { }
    public class PersistableBundle : BaseBundle { }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30 }
    public static class Build
    {
        public static string Manufacturer => "Linux";
        public static string Model => System.Environment.MachineName;
        public static class VERSION
        {
            /// <summary>
            /// These are fixed values in this stub, release 13 and SDK level 33 whatever the host,
            /// unlike a device, which reports its own.
            /// </summary>
            public static string Release => "13";
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)33;
        }
    }

    public static class Debug
    {
        public static long NativeHeapAllocatedSize => GC.GetTotalMemory(false);
        public static long NativeHeapSize => Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, NativeHeapAllocatedSize);
        public static long NativeHeapFreeSize => NativeHeapSize - NativeHeapAllocatedSize;
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";
        /// <summary>A folder of that name under the user's personal folder.</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = System.IO.Path.Combine(Android.Content.R.DataDir, type);
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    public class Vibrator : Java.Lang.Object
    {
        /// <summary>
        /// This stub always gives false, so code that checks it never vibrates.
        /// </summary>
        public bool HasVibrator => false;
    }
}
