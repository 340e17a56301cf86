/*
 * Minimum supported and current active app versions per OS type, kept as strings;
 * PinScreenViewModel parses CurrentActive with Version.TryParse.
 */
namespace QuadeVio.Catalyst.Models.Read
{
    public class SupportedMobileVersionsModel
    {
        public string osType { get; set; }
        public string MinimumSupported { get; set; }
        public string CurrentActive { get; set; }
    }
}
