/*
 * Holds plain settable strings that describe a device, its operating system build and the app
 * version, with no validation.
 */
namespace QuadeVio.Catalyst.Core
{
    public class DeviceDetail
    {
        public string Manufacturer { get; set; }

        public string Model { get; set; }

        public string OSVersion { get; set; }

        public string BuildNumber { get; set; }

        public string AppVersion { get; set; }

        public string DeviceId { get; set; }
    }
}
