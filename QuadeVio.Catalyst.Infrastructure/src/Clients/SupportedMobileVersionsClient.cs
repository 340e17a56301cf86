/*
 * Downloads the list of supported mobile versions and adds one SQL row per entry through the unit
 * of work. GetSupportedMobileVersions uses the token its caller passes in, logs the entry count
 * and hands the list to SaveSQL. Failures are only logged, so the returned task completes normally
 * either way.
 */
namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    using QuadeVio.Catalyst.Core.Domain;
    using QuadeVio.Catalyst.Infrastructure.Repositories;
    using QuadeVio.Catalyst.Infrastructure.Services;
    using QuadeVio.Catalyst.Models.Read;
    using QuadeVio.Catalyst.Shared;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class SupportedMobileVersionsClient : BaseClient, ISupportedMobileVersionsClient
    {
        private IRequestProvider requestProvider;
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;
        private const string baseUrl = "/v1/SupportedMobileVersions";

        public SupportedMobileVersionsClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// A null response makes the Count read throw. That lands in the catch, so nothing is saved
        /// and the caller still sees a completed task.
        /// </summary>
        public async Task GetSupportedMobileVersions(string authToken)
        {
            List<SupportedMobileVersionsModel> supportedMobileVersions = new List<SupportedMobileVersionsModel>();

            try
            {
                var url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}";

                supportedMobileVersions = requestProvider.GetAsync<List<SupportedMobileVersionsModel>>(url, authToken).GetAwaiter().GetResult();

                DebugLog("GetSupportedMobileVersions", url, supportedMobileVersions.Count, "supportedMobileVersions");

                SaveSQL(supportedMobileVersions);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error getting Supported Mobile Versions");
            }
        }


        private void SaveSQL(List<SupportedMobileVersionsModel> supportedMobileVersions)
        {
            // A null or empty list adds nothing.
            if (supportedMobileVersions == null || supportedMobileVersions.Count == 0) { return; }

            foreach (var item in supportedMobileVersions)
            {
                // Each entry becomes a new entity that is added rather than matched against stored
                // rows, so what happens to versions already stored is up to
                // AddSupportedMobileVersions.
                var supportedMobileVersion = new SupportedMobileVersion
                {
                    OsType = item.osType,
                    MinimumSupported = item.MinimumSupported,
                    CurrentActive = item.CurrentActive
                };
                unitOfWork.SupportedMobileVersionsRepository.AddSupportedMobileVersions(supportedMobileVersion);
            }
        }
    }
}
