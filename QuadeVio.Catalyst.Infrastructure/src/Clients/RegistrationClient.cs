/*
 * Handles device-side registration against the API. It downloads a user's registration record and
 * stores it in both Realm and SQL, and it posts a new device's details. Both public methods fetch
 * a token first and report success as a bool, with exceptions logged and turned into false.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using System;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Shared.Enums;
using Serilog;
using QuadeVio.Catalyst.RealmDomain;
using Realms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class RegistrationClient : IRegistrationClient
    {
        private readonly IRequestProvider requestProvider;
        private readonly IUnitOfWork unitOfWork;
        private readonly IAuthTokenService authTokenService;

        public RegistrationClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
		}

        /// <summary>
        /// Writes Realm before SQL, so if the Realm save throws, SQL is not written and false is
        /// returned. A null model makes both saves return early, yet the method still reports true.
        /// </summary>
        public async Task<bool> SaveUserRegistrationAsync(Guid organizationId, Guid userId, int currentVersion)
        {
            bool isCompleted = false;
            try
            {
                var token = await authTokenService.GetToken();
                var url = $"{GlobalSetting.Instance.ApiEndPointUrl}/v1/selectivesync/organization/{organizationId}/user/{userId}/currentVersion/{currentVersion}/registration";
                var model = await requestProvider.GetAsync<RegistrationModel>(url, token);

                SaveRealm(model);
                SaveSQL(model);

                isCompleted = true;
            }
            catch (Exception e)
            {
                Log.Error(e, "Error saving user registration");
            }

            return isCompleted;
        }

        /// <summary>
        /// Success follows the HTTP status: a non-success code logs the status and request and
        /// yields false, as does any exception.
        /// </summary>
        public async Task<bool> RegisterNewDeviceAsync(Guid organizationId, string deviceId, string name, Guid userId)
		{
			bool isCompleted = false;
			try
			{
				var token = await authTokenService.GetToken();
				var url = $"{GlobalSetting.Instance.ApiEndPointUrl}/v1/registration/{organizationId}/uuid/{deviceId}/name/{name}/user/{userId}/devices";
								
				var httpCallResult = await requestProvider.PostAsyncTResult(url, token);

				if (!httpCallResult.IsSuccessStatusCode)
				{
					Log.Error("Error " + httpCallResult.StatusCode.ToString() + " " + httpCallResult.RequestMessage?.ToString());
				}

				isCompleted = httpCallResult.IsSuccessStatusCode;
			}
			catch (Exception e)
			{
				Log.Error(e, "Error registering device");
			}

			return isCompleted;
		}
        /// <summary>
        /// Upserts the SQL row: a new entity is created when the session has none for the id,
        /// otherwise the existing one receives every field from the model and is updated.
        /// </summary>
        private void SaveSQL(RegistrationModel model)
        {
	        if (model == null)
		        return;

            // The session lookup uses the organization id as the key, so one organization maps to
            // one registration row.
            var registration = AppSingleton.Repository.Session.Get<Domain.Registration>(model.OrgainizationId);

			if (registration == null)
			{
				var entity = new Domain.Registration
				{
					OrgainizationId = model.OrgainizationId,
					LastRunDate = model.LastRunDate,
					LastSyncAttempt = model.LastSyncAttempt,
					LastSyncDate = model.LastSyncDate,
					SiteId = model.SiteId,
					LatestVersion = model.LatestVersion,
					RegisteredToUser = model.RegisteredToUser,
					SyncIndividualStudents = model.SyncIndividualStudents
				};

				unitOfWork.RegistrationRepository.Create(entity);
			}
			else
			{
				registration.OrgainizationId = model.OrgainizationId;
				registration.LastRunDate = model.LastRunDate;
				registration.LastSyncAttempt = model.LastSyncAttempt;
				registration.LastSyncDate = model.LastSyncDate;
				registration.SiteId = model.SiteId;
				registration.LatestVersion = model.LatestVersion;
				registration.RegisteredToUser = model.RegisteredToUser;
				registration.SyncIndividualStudents = model.SyncIndividualStudents;
				unitOfWork.RegistrationRepository.Update(registration);
			}
        }

        /// <summary>
        /// Builds a Realm registration from the same model through positional constructor
        /// arguments, passing null in the second position; LastRunDate is not among the arguments.
        /// It then saves the result.
        /// </summary>
        private void SaveRealm(RegistrationModel model)
        {
			if (model == null)
				return;

			var entity = new RealmDomain.Registration(model.OrgainizationId, null, model.LastSyncDate,
				model.LatestVersion, model.LastSyncAttempt, model.SyncIndividualStudents, model.RegisteredToUser, model.SiteId);

			unitOfWork.RegistrationRepository.Save(entity);
        }
    }
}
