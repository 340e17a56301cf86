/*
 * LocationCoordinatesValidation checks once, in the constructor, that latitude lies in [-90, 90]
 * and longitude lies in [-180, 180], bounds included.
 */
namespace QuadeVio.Catalyst.ValueObjects
{
    public class LocationCoordinatesValidation
    {
        public LocationCoordinatesValidation(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Validate();
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        public bool IsValid { get; private set; }

        private void Validate()
        {
            // NaN fails every comparison, so a NaN coordinate makes the result invalid.
            IsValid = Latitude >= -90 && Latitude <= 90 && Longitude >= -180 && Longitude <= 180;
        }
    }
}
