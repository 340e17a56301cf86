// Stand-in for Microsoft.AppCenter Analytics and Crashes (a remote reporting service): what the app reports is
// written to the Serilog log instead.
using System;
using System.Collections.Generic;
using Serilog;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            Log.Information("Analytics event {Name} {@Properties}", name, properties);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            Log.Error(exception, "Tracked error {@Properties}", properties);
    }
}
