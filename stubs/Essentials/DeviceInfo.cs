// Stand-in for Xamarin.Essentials' DeviceInfo and DeviceDisplay: the host sets the idiom and screen it emulates.
using System;

namespace Xamarin.Essentials
{
    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string name;
        DeviceIdiom(string name) { this.name = name; }
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");
        public bool Equals(DeviceIdiom other) => name == other.name;
        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "Unknown";
        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "Unknown";
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>Set by the host (Forms.Init of the Android stand-in) to the idiom it emulates.</summary>
        public static DeviceIdiom Idiom { get; set; } = DeviceIdiom.Phone;
        /// <summary>
        /// Platform is fixed to Android here, whereas Xamarin.Essentials reports the platform the
        /// app actually runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string Manufacturer => "Linux";
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density) { Width = width; Height = height; Density = density; }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    /// <summary>
    /// MainDisplayInfo is settable here and starts at a fixed 1080 by 1920 screen, whereas in
    /// Xamarin.Essentials it is read-only and reports the real display.
    /// </summary>
    public static class DeviceDisplay
    {
        /// <summary>Pixels of the emulated screen; the host sets it with the idiom.</summary>
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920, 2.625);
    }
}
