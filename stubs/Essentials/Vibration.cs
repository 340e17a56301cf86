// Stand-in for Xamarin.Essentials' Vibration: there is no motor here; each vibration is counted.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public static class Vibration
    {
        public static int Count { get; private set; }
        public static void Vibrate() => Count++;
    }
}
