/*
 * Syncs one organization's settings from the selective-sync API into the SQL and Realm stores.
 * GetOrganizationsAsync builds the URL from the organization id and ticks and uses the token
 * supplied by the caller. It waits for the single OrganizationModel response, then writes it with
 * SaveSQL and then SaveRealm. Unlike the per-student clients, it records no timing or debug count
 * and calls no TrackException. On failure it only logs the error and returns false.
 */
using System;
using Crashes = Microsoft.AppCenter.Crashes.Crashes;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Shared;
using Serilog;
using RealmOrganization = QuadeVio.Catalyst.RealmDomain.Organization;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    /// <summary>
    /// Implements IOrganizationClient and inherits from BaseClient, which is handed the unit of
    /// work.
    /// </summary>
    public class OrganizationClient : BaseClient, IOrganizationClient
    {
        private readonly IRequestProvider requestProvider;
        private readonly IUnitOfWork unitOfWork;
        private readonly IAuthTokenService authTokenService;


        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public OrganizationClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// Synchronous despite its name: the caller supplies the token, and the result is false
        /// until both saves finish. A null response is not an error here; the saves return early on
        /// null and the method still reports true.
        /// </summary>
        public bool GetOrganizationsAsync(Guid organizationId, string token, long ticks)
        {
            bool result = false;
            try
            {
                string apiUrl = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}?updated={ticks}";
                var organizations = requestProvider.GetAsync<OrganizationModel>(apiUrl, token).GetAwaiter().GetResult();

                SaveSQL(organizations);
                SaveRealm(organizations);

                result = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error syncing organizations");
            }

            return result;
        }

        private void SaveSQL(OrganizationModel org)
        {
            if (org == null)
                return;

            // The session lookup by OrganizationId decides whether a new row is created or the
            // stored one is updated.
            var dbEntry = AppSingleton.Repository.Session.Get<Domain.Organization>(org.OrganizationId);
            if (dbEntry == null)
            {
                var dbOrg = new Domain.Organization
                {
                    OrganizationId = org.OrganizationId,
                    IsUsingTeachingSessions = org.IsUsingTeachingSessions,
                    IsSyncingDocuments = org.IsSyncingDocuments,
                    SyncIndividualStudents = org.SyncIndividualStudents,
                    AccountStatus = org.AccountStatus,
                    CustomDeviceLogo = org.CustomDeviceLogo,
                    UsernamePrefix = org.UsernamePrefix
                };

                unitOfWork.OrganizationRepository.Create(dbOrg);
            }
            else
            {
                // OrganizationId stays as stored; every other synced setting is overwritten from
                // the model.
                dbEntry.IsUsingTeachingSessions = org.IsUsingTeachingSessions;
                dbEntry.IsSyncingDocuments = org.IsSyncingDocuments;
                dbEntry.SyncIndividualStudents = org.SyncIndividualStudents;
                dbEntry.AccountStatus = org.AccountStatus;
                dbEntry.CustomDeviceLogo = org.CustomDeviceLogo;
                dbEntry.UsernamePrefix = org.UsernamePrefix;
                unitOfWork.OrganizationRepository.Update(dbEntry);
            }
        }

        private void SaveRealm(OrganizationModel org)
        {
            if (org == null)
                return;

            // Realm receives a fresh object every sync and has no delete path, since the response
            // carries no deleted flag. UsernamePrefix comes before AccountStatus in this
            // constructor's argument order.
            RealmOrganization org1 = new RealmOrganization(org.OrganizationId, org.IsUsingTeachingSessions, org.IsSyncingDocuments, org.SyncIndividualStudents, org.UsernamePrefix, org.AccountStatus, org.CustomDeviceLogo);
            unitOfWork.OrganizationRepository.Save(org1);
        }
    }
}
