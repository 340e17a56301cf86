// Stand-in for Plugin.Geolocator: this machine has no location hardware, so the position is the one given in the
// environment variable CATALYST_LOCATION ("latitude,longitude"); without it, geolocation is unavailable.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; Timestamp = DateTimeOffset.Now; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(string message) : base(message) { }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        /// <summary>
        /// Fixed true; the plugin reports false on platforms it doesn't implement.
        /// </summary>
        public static bool IsSupported => true;
        public static IGeolocator Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation : IGeolocator
    {
        public double DesiredAccuracy { get; set; } = 100;
        public bool IsGeolocationAvailable => Source() != null;
        public bool IsGeolocationEnabled => Source() != null;

        /// <summary>
        /// Ignores timeout and includeHeading and answers at once, whereas the plugin waits for a
        /// fix until the timeout.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            token?.ThrowIfCancellationRequested();
            var position = Source() ?? throw new GeolocationException("No location source: CATALYST_LOCATION is not set.");
            return Task.FromResult(position);
        }

        static Position Source()
        {
            var parts = Environment.GetEnvironmentVariable("CATALYST_LOCATION")?.Split(',');
            return parts?.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon)
                ? new Position(lat, lon) : null;
        }
    }
}
