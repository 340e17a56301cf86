/*
 * Holds the current and minimum version strings for one operating system type, stored as plain
 * text.
 */
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Core.Domain
{
    public class SupportedMobileVersion : Entity<SupportedMobileVersion>
    {
        public string OsType { get; set; }
        public string CurrentActive { get; set; }
        public string MinimumSupported { get; set; }
    }
}
