namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class LocationUpdatedArgs
    {
        public LocationUpdatedArgs(double latitude, double longitude, bool locationFound)
        {
            Latitude = latitude;
            Longitude = longitude;
            LocationFound = locationFound;
        }

        /// <summary>
        /// Latitude of device's real-time location.
        /// </summary>
        public double Latitude { get; private set; }

        /// <summary>
        /// Longitude of device's real-time location.
        /// </summary>
        public double Longitude { get; private set; }

        /// <summary>
        /// Whether or not a location could be found.
        /// </summary>
        public bool LocationFound { get; private set; }
    }
}
