// Stand-in for Xamarin.Forms.Maps: a map view that holds its region and settings (no tiles are drawn here).
using System;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public readonly struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public readonly struct Distance
    {
        const double MetersPerMile = 1609.344;
        public Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public double Kilometers => Meters / 1000.0;
        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }

    public sealed class MapSpan
    {
        const double EarthCircumferenceKm = 40075.0;
        /// <summary>
        /// The stub stores both spans exactly as given, while the library's MapSpan clamps the
        /// latitude span to at most 90 degrees and the longitude span to at most 180.
        /// </summary>
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }
        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var degrees = 2.0 * radius.Kilometers / EarthCircumferenceKm * 360.0;
            var cos = Math.Max(Math.Cos(center.Latitude * Math.PI / 180.0), 1e-9);
            return new MapSpan(center, degrees, degrees / cos);
        }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public Map(MapSpan region) { VisibleRegion = region ?? throw new ArgumentNullException(nameof(region)); }

        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public MapSpan VisibleRegion { get; }
    }
}
