/*
 * Keeps one supported-version record per OS type in the shared repository.
 * AddSupportedMobileVersions inserts when no record exists for that type and updates the stored
 * one otherwise, while reads go straight through by OS type.
 */
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Core.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class SupportedMobileVersionsRepository : ISupportedMobileVersionsRepository
    {
        public bool AddSupportedMobileVersions(SupportedMobileVersion supportedMobileVersion)
        {
            // The existence lookup and the insert are separate calls, and the update path returns
            // true regardless of what the update does.
            if (!IsExist(supportedMobileVersion.OsType))
            {
                return AppSingleton.Repository.Session.Insert(supportedMobileVersion);
            }
            else
            {
                AppSingleton.Repository.UpdateSupportedMobileVersion(supportedMobileVersion);
            }

            return true;
        }

        /// <summary>
        /// A record counts as existing whenever the lookup returns non-null.
        /// </summary>
        bool IsExist(string OsType)
        {
            var latestVersions = AppSingleton.Repository.GetSupportedMobileVersion(OsType);
            return latestVersions != null;

        }

        public SupportedMobileVersion GetSupportedMobileVersion(string OsType)
        {
            return AppSingleton.Repository.GetSupportedMobileVersion(OsType);
        }
    }
}
