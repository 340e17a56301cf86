/*
 * Declares storing supported version data and reading it back for one operating system type
 * string.
 */
using QuadeVio.Catalyst.Core.Domain;

namespace QuadeVio.Catalyst.Core.Interfaces
{
    public interface ISupportedMobileVersionsRepository
    {
        bool AddSupportedMobileVersions(SupportedMobileVersion supportedMobileVersionsModel);

        SupportedMobileVersion GetSupportedMobileVersion(string OsType);
    }
}
