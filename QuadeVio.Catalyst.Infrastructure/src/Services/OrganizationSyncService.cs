/*
 * Keeps an organization's local data current by pulling server changes since the last recorded
 * sync through the clients of the synchronization provider. A caller obtains the lazily created
 * single instance, calls Initialize once with its services, then calls Sync directly or
 * BackgroundSyncOrganization for a fire-and-forget run. Sync checks connectivity, sign-in and the
 * sync log, then runs DeltaSync, which performs the fetches and records the start time as the next
 * delta point. When offline or signed out, a connectivity handler is attached once, and it starts
 * a background sync when internet access returns.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Shared.Enums;
using Serilog;
using Xamarin.Essentials;
using DateTime = System.DateTime;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class OrganizationSyncService
    {
        #region Fields
        private IAnalyticsService analyticsService;
        ISynchronizationProvider provider;
        IAuthTokenService authTokenService;
        ISyncTokenService syncTokenService;
        IUnitOfWork unitOfWork;
        static OrganizationSyncService instance;
        private const string PageNameAnalytics = "Organization Synchronization Service";
        /// <summary>
        /// Threshold in seconds used by LogLongSyncDuration to report slow syncs.
        /// </summary>
        private const double SyncWait = 30;
        /// <summary>
        /// Static so the connectivity handler is subscribed at most once; it is set and cleared
        /// together with the subscription.
        /// </summary>
        static bool IsInternetConnectivityEventHandlerAttached = false;
        private int syncClaimed;
        #endregion

        #region Properties
        public bool IsSyncing { get; private set; }
        public DateTime? LastSyncDate { get; private set; }
        /// <summary>
        /// Every member depends on the services set by Initialize, so Initialize must run before
        /// Sync or the connectivity handler is used.
        /// </summary>
        public static OrganizationSyncService Instance => instance ?? (instance = new OrganizationSyncService());
        #endregion

        #region Methods
        public void Initialize(ISynchronizationProvider provider, IAuthTokenService authTokenService, IAnalyticsService analyticsService, ISyncTokenService syncTokenService, IUnitOfWork unitOfWork)
        {
            this.provider = provider;
            this.authTokenService = authTokenService;
            this.analyticsService = analyticsService;
            this.syncTokenService = syncTokenService;
            this.unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Fire-and-forget: Sync's result is discarded and Sync handles its own exceptions, so this
        /// catch only sees failures while starting the task.
        /// </summary>
        public void BackgroundSyncOrganization(string authToken)
        {
            var cancellationToken = new CancellationTokenSource();
            var token = cancellationToken.Token;
            try
            {
                Task.Run(() => Sync(authToken), token);
            }
            catch (Exception ex)
            {
                analyticsService.TrackErrorByMethodName(ex, nameof(BackgroundSyncOrganization));
                Log.Error(ex, nameof(BackgroundSyncOrganization));
            }
            finally
            {
                cancellationToken.Dispose();
            }
        }

        /// <summary>
        /// Returns false when a sync is already running, the device is offline, the user is signed
        /// out, or ids are missing or a fetch fails; it returns true after a successful delta sync
        /// or when the last sync is too recent to need one.
        /// </summary>
        public async Task<bool> Sync(string token, bool firstTimeLogin = false)
        {
            //if sync is already running then return
            if (Interlocked.CompareExchange(ref syncClaimed, 1, 0) != 0)
            {
                await Task.CompletedTask;
                return false;
            }

            try
            {
                bool isLoggedIn = await authTokenService.IsLoggedIn();

                //don't sync if no internet or no auth
                if (Connectivity.NetworkAccess != NetworkAccess.Internet || isLoggedIn == false)
                {
                    // Subscribing only while the flag is clear keeps repeated offline calls from
                    // stacking duplicate handlers.
                    if (IsInternetConnectivityEventHandlerAttached == false)
                    {
                        Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                        IsInternetConnectivityEventHandlerAttached = true;
                    }

                    await Task.CompletedTask;
                    return false;
                }

                await syncTokenService.Refresh(PageNameAnalytics);

                // The passed token only gates the run; the stored token from authTokenService
                // replaces it before the ids are read.
                if (string.IsNullOrEmpty(token))
                {
                    Log.Error("Token is missing unable to sync.");
                    await Task.CompletedTask;
                    return false;
                }

                //get the ids
                token = await authTokenService.GetToken();
                var organizationId = authTokenService.GetOrganizationId(token);
                var userId = authTokenService.GetUserId(token);
                if (organizationId == null || userId == null)
                {
                    Log.Error("Cannot sync without userId and organization id.");
                    return false;
                }

                // Set only after all early returns, and the finally block resets it on every exit
                // path.
                IsSyncing = true;

                //get sync log to determine the start of the delta sync
                SyncLog log = unitOfWork.SyncLogRepository.GetSyncLog((Guid)organizationId, SyncLogType.Default);
                // No sync log means no earlier sync for this organization, so DeltaSync gets 0 as
                // its start ticks.
                if (log == null)
                {
                    return DeltaSync(organizationId, userId, token, 0, firstTimeLogin);
                }
                else
                {
                    // For example, a last sync at 10:00 and now 10:20 gives 20 minutes, so changes
                    // since 10:00 (as UTC ticks) are fetched; at 10:10 nothing is fetched and Sync
                    // still returns true.
                    if ((DateTime.Now - log.LastSyncDate).TotalMinutes > 15) //subsequent syncs, use last modified date
                    {
                        return DeltaSync(organizationId, userId, token, log.LastSyncDate.ToUniversalTime().Ticks, firstTimeLogin);
                    }
                }
            }
            catch (Exception ex)
            {
                analyticsService.TrackErrorByMethodName(ex, "Org Sync");
                Log.Error(ex, "Error syncing");
                return false;
            }
            finally
            {
                IsSyncing = false;
                Interlocked.Exchange(ref syncClaimed, 0);
            }

            return true;
        }

        /// <summary>
        /// Fetches run one after another on the calling thread; only the policy and form results
        /// decide success. When alreadySyncedUserAndOrg is true, as on first login, the
        /// organization and user fetches are skipped.
        /// </summary>
        private bool DeltaSync(Guid? organizationId, Guid? userId, string token, long ticks, bool alreadySyncedUserAndOrg = false)
        {
            // Captured before the fetches and saved as the new sync point, so anything changed
            // while fetching falls after it and is fetched again next time.
            DateTime syncDate = DateTime.Now;

            if (alreadySyncedUserAndOrg == false)
            {
                provider.OrganizationService.GetOrganizationsAsync(organizationId.Value, token, ticks);
                provider.UserClient.GetUserAsync(organizationId.Value, userId.Value, token, ticks);
            }

            bool policyResult = provider.PolicyClient.GetSecurityPolciesAsync(organizationId.Value, userId.Value, token, ticks);
            provider.AccessibleStudentService.GetStudentAsync(organizationId.Value, userId.Value, token, ticks);
            provider.PromptScheduleCodeClient.GetPromptScheduleCodesAsync(organizationId.Value, token, ticks);
            provider.PromptCodeClient.GetPromptCodesAsync(organizationId.Value, token, ticks);
            provider.FormEntryParameterClient.GetFormEntryParameterAsync(organizationId.Value, userId.Value, token, ticks);
            provider.FormEntryClient.GetFormEntriesAsync(organizationId.Value, token, ticks);
            provider.ConditionClient.GetConditionsAsync(organizationId.Value, token, ticks);
            provider.TemplateClient.GetTemplateAsync(organizationId.Value, token, ticks);
            bool formResult = provider.FormClient.GetFormsAsync(organizationId.Value, token, ticks);

            // Returning before the sync log update leaves the old sync point, so the next sync
            // repeats the same delta.
            if (policyResult == false || formResult == false)
            {
                return false;
            }

            LogLongSyncDuration(syncDate, organizationId);

            unitOfWork.SyncLogRepository.UpdateLastSyncDate((Guid)organizationId, SyncLogType.Default, syncDate);

            return true;
        }
        #region FormEntyParameter History Sync

        /// <summary>
        /// Reuses the default sync log's last date, so only form entry parameters and entries
        /// changed since then are fetched; the sync log is not updated.
        /// </summary>
        public async void SyncFormsForNewSoapNoteTemplate(Guid organizationId, Guid userId)
        {
            var token = await authTokenService.GetToken();
            SyncLog log = unitOfWork.SyncLogRepository.GetSyncLog(organizationId, SyncLogType.Default);
            long ticks = log == null ? 0 : log.LastSyncDate.ToUniversalTime().Ticks;
            provider.FormEntryParameterClient.GetFormEntryParameterAsync(organizationId, userId, token, ticks);
            provider.FormEntryClient.GetFormEntriesAsync(organizationId, token, ticks);
        }

        /// <summary>
        /// Same approach as above, but fetches only templates changed since the last recorded sync.
        /// </summary>
        public async void SyncNewSoapNoteTeamplate(Guid organizationId, Guid userId)
        {
            var token = await authTokenService.GetToken();
            SyncLog log = unitOfWork.SyncLogRepository.GetSyncLog(organizationId, SyncLogType.Default);
            long ticks = log == null ? 0 : log.LastSyncDate.ToUniversalTime().Ticks;

            provider.TemplateClient.GetTemplateAsync(organizationId, token, ticks);
        }
        #endregion

        private void LogLongSyncDuration(DateTime startDate, Guid? organizationId)
        {
            // For example, 42.5 seconds exceeds the 30-second SyncWait and is tracked with the
            // duration and organization id; exactly 30 seconds is not.
            double ts = (DateTime.Now - startDate).TotalSeconds;
            if (ts > SyncWait)
            {
                var data = new Dictionary<string, string>();
                data.Add("Duration", ts.ToString());
                data.Add("OrgId", organizationId.ToString());
                analyticsService.TrackMethod("PinScreenViewModel", "Org Sync Duration", data);
            }
        }

        public void HttpCallLog(string callName, TimeSpan ts, Guid? organizationId)
        {
            // Formats only the minutes and seconds components, e.g. 2 minutes 5 seconds prints as
            // "2 Min 05 seconds".
            string elapsedTime = string.Format("{0} Min {1:00} seconds", ts.Minutes, ts.Seconds);
            Console.WriteLine("=============== " + callName + " ===============");
            Console.WriteLine("Organization ID : " + organizationId + "\nRunTime " + elapsedTime);
        }

        private void CompleteRemoteSync(Guid orgId)
        {
            Registration registration = unitOfWork.RegistrationRepository.GetById(orgId);
            if (registration != null)
            {
                registration.LastSyncDate = DateTime.Now;
                registration.LastSyncAttempt = DateTime.Now;
                unitOfWork.RegistrationRepository.UpdateSyncAttempt(registration);
            }

            if (unitOfWork.RegistrationRepository.GetRegistration(orgId.ToString()) != null)
            {
                unitOfWork.RegistrationRepository.UpdateSyncDate(orgId);
            }
        }


        /// <summary>
        /// Acts only on internet access; it then unsubscribes and clears the flag even when no
        /// token is stored, so a later offline Sync call can attach it again.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                var token = await authTokenService.GetToken();
                if (string.IsNullOrWhiteSpace(token) == false)
                {
                    BackgroundSyncOrganization(token);
                }

                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                IsInternetConnectivityEventHandlerAttached = false;
            }
        }

        private bool CanSync(Guid organizationId)
        {
            RealmDomain.Registration registration = unitOfWork.RegistrationRepository.GetRegistration(organizationId.ToString());
            LastSyncDate = registration.LastSyncDate.LocalDateTime;

            if (LastSyncDate == null || LastSyncDate == DateTime.MinValue)
            {
                return true;
            }

            return (DateTime.Now - LastSyncDate.Value).TotalMinutes >= SyncWait;
        }

        #endregion
    }
}
