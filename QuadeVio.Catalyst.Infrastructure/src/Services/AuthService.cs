/*
 * Handles PIN unlock, detection of the first login of the day, and the registration check. It uses
 * repositories from the unit of work for stored users, registrations, organizations and login
 * history, and the token service for the organization id carried in the token. A successful Unlock
 * also clears items marked for deletion and posts the device's details to the registration API.
 * FirstTimeLoginToday and IsRegistered both read the organization id from the current token before
 * consulting local storage.
 */
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class AuthService : IAuthService
    {
        private IAuthProvider authProvider;
        private IUnitOfWork unitOfWork;
        private IAuthTokenService tokenService;
        private IRequestProvider requestProvider;

        #region Constructor

        public AuthService(IAuthProvider authProvider, IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService tokenService)
        {
            this.authProvider = authProvider;
            this.unitOfWork = unitOfWork;
            this.tokenService = tokenService;
            this.requestProvider = requestProvider;
        }
        #endregion

        /// <summary>
        /// Path segment placed after the configured API endpoint for the device-details call.
        /// </summary>
        private const string baseUrl = "/v1/registration";

        public async Task<PinLoginModel> Unlock(string pin, string userId)
        {
            var model = new PinLoginModel();
            // Matches on both PIN and user id, so a correct PIN for a different user does not
            // unlock.
            var user = this.unitOfWork.UserRepository.GetUserByPinAndId(pin, userId);
            if (user != null)
            {
                model.IsValid = true;
                model.UserId = Guid.Parse(user.PortalUserId);

                //now need to get organization for this user.
                var registration = this.unitOfWork.RegistrationRepository.GetRegistration(user.OrganizationId);
                // The PIN matched, but the user is still rejected when their organization has no
                // stored registration or organization record.
                if (registration == null)
                {
                    model.IsValid = false;
                    return model;
                }
                model.OrganizationId = Guid.Parse(registration.OrganizationId);
                var org = this.unitOfWork.OrganizationRepository.Get(model.OrganizationId);
                if (org == null)
                {
                    model.IsValid = false;
                    return model;
                }
                // A missing stored token still returns a valid model, with Logout set for the
                // caller to act on.
                if(!await tokenService.IsTokenExist(model.UserId))
                {
                    model.Logout = true;
                }
                model.UserName = org.UsernamePrefix + "." + user.LoginId;                
                model.FullName = user.FirstName + " " + user.LastName;
                // Example: SUSPENDED sets both IsAccountSuspended and IsAccountLocked, because
                // locked means any status other than VALID or NOT_SET. VALID and NOT_SET set
                // neither flag.
                var accountStatus = (Enums.AccountStatus)org.AccountStatus;
                model.IsAccountSuspended = (Enums.AccountStatus.SUSPENDED == accountStatus);
                model.IsAccountLocked = (Enums.AccountStatus.VALID != accountStatus) && (Enums.AccountStatus.NOT_SET != accountStatus);
                model.IsAccountDeactivated = !user.Active;
                AppSingleton.Instance.RemoveItemsMarkedForDeletion();
                string uuid = AppSingleton.Instance.DeviceInfo.UniqueIdentifier;
                // Awaited, so Unlock returns only after the post completes or its error is logged.
                // The post is skipped when there is no internet access.
                await RecordDeviceLogin(model.UserId, model.OrganizationId, uuid);
            }
            else
            {
                model.IsValid = false;
            }
            return model;
        }

        private async Task RecordDeviceLogin(Guid userId, Guid organizationId, string uuid)
        {
            // Fetched outside the try block, so an error from the token service propagates to
            // Unlock instead of being logged.
            string token = await tokenService.GetToken();
            // Example shape:
            // {endpoint}/v1/registration/{organizationId}/deviceId/{uuid}/devicedetails, with the
            // Guid in its default hyphenated form.
            string url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/deviceId/{uuid}/devicedetails";
            var headers = GetHeaders();

            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    HttpResponseMessage response = await requestProvider.PostAsyncTResult(url, headers, token);
                    if (!response.IsSuccessStatusCode)
                    {
                        Log.Error("Error " + response.StatusCode.ToString() + " " + response.RequestMessage?.ToString());
                    }
                }
            }
            catch (Exception e) { Log.Error(e, "Error recording device login"); }
        }

        private Dictionary<string, string> GetHeaders()
        {
            var deviceInfo = AppSingleton.Instance.DeviceInfo;
            // Device details travel as request headers. The name is URL-encoded because device
            // names may contain spaces or other characters, so "My Phone" becomes "My+Phone".
            return new Dictionary<string, string>() {
                {"Version", deviceInfo.CatalystVersion.ToString()},
                {"IOSVersion", deviceInfo.OSVersion},
                {"IOSModel", deviceInfo.Model},
                {"Name", WebUtility.UrlEncode(deviceInfo.Name)},
                {"Manufacturer", deviceInfo.Manufacturer},
                {"Platform", deviceInfo.PlatformName},
                {"SdkVersion", deviceInfo.SDKVersion.ToString()},
                {"CanMakeCalls", deviceInfo.CanMakeCalls.ToString()},
                {"AllocatedHeap", deviceInfo.AllocatedHeap.ToString()},
                {"AvailableHeap", deviceInfo.AvailableHeap.ToString()},
                {"FreeHeap", deviceInfo.FreeHeap.ToString()},
                {"Density", deviceInfo.Density.ToString()},
                {"DensityDpi", deviceInfo.DensityDpi.ToString()},
                {"UniqueIdentifier", deviceInfo.UniqueIdentifier.ToString()},
                {"WidthPixels", deviceInfo.WidthPixels.ToString()},
                {"HeightPixels", deviceInfo.HeightPixels.ToString()},
                {"NavBarHeightPixels", deviceInfo.NavBarHeightPixels.ToString()},
                {"StatusBarHeightPixels", deviceInfo.StatusBarHeightPixels.ToString()}
            };
        }

        public async Task<bool> FirstTimeLoginToday()
        {
            string token = await tokenService.GetToken();
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }
            Guid? organizationId = tokenService.GetOrganizationId(token);
            if (!organizationId.HasValue)
            {
                return false;
            }
            var history = unitOfWork.AuthHistoryRepository.GetOrganizationHistory(organizationId.Value);
            if (history != null)
            {
                // Only calendar dates are compared. A history stamped 23:50 yesterday and a call
                // at 00:10 today counts as the first login today, and the date is moved forward,
                // so later calls the same day return false.
                var histDate = history.LastUpdateDate.Date;
                var today = DateTimeOffset.Now.Date;
                if (histDate < today)
                {
                    //update todays date
                    unitOfWork.AuthHistoryRepository.UpdateDate(Guid.Parse(history.Id));
                    return true;
                }
            }
            else
            {
                // This organization has no history yet, so a new record dated now is saved and the
                // login counts as the first of the day.
                var fresh = new QuadeVio.Catalyst.RealmDomain.AuthenticationHistory(Guid.NewGuid(), organizationId.Value, DateTimeOffset.Now);
                unitOfWork.AuthHistoryRepository.Save(fresh);
                return true;
            }
            return false;
        }

        public async Task<bool> IsRegistered()
        {
            //first try getting the token
            string token = await tokenService.GetToken();
            //if this token is empty it might have expired but check if we have a refresh token
            if (string.IsNullOrWhiteSpace(token))
            {
                token = await tokenService.GetTokenWithoutLoggedIn();
            }

            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            //new way to check first time checks first if OrgId claim is there
            var organizationIdType = tokenService.GetOrganizationId(token);
            if (!organizationIdType.HasValue)
            {
                return false;
            }
            // Registered means the token carries an organization id and that organization is also
            // stored locally. A valid token for an organization missing from the local database
            // returns false.
            return unitOfWork.OrganizationRepository.Get(organizationIdType.Value) != null;
        }
    }
}
