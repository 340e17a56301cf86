/*
 * Coordinates background sync for learner cases through one shared instance whose dependencies are
 * injected by Bootstrap. Cases due for sync are read from the queue repository and registered in
 * an in-memory tracker keyed by case id. Each case gets fresh per-case storage SAS tokens for the
 * video and document containers and a new sync date. Pending event-log commands are posted to the
 * API one at a time, oldest first, and deleted locally only after a success response. Videos are
 * uploaded through the provider's video service. Progress, removals and counts are reported
 * through events and analytics.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using Xamarin.Essentials;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Services;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using System.Timers;
using QuadeVio.Catalyst.Shared;
using Timer = System.Timers.Timer;
using QuadeVio.Catalyst.RealmDomain;
using Document = QuadeVio.Catalyst.RealmDomain.Document;
using QuadeVio.Catalyst.Shared.EventHandlers;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class SynchronizationService
    {
        #region Environment.Bootstrap

        private Timer syncTimer;
        private const int syncInterval = 1800000; //30 minutes

        private const int batchSize = 300;

        private ISynchronizationProvider provider;
        private IAuthTokenService authTokenService;
        private IRequestProvider requestProvider;
        private IAzureClient azureClient;
        private IAnalyticsService analyticsService;
        private IAzureTokenService azureTokenService;
        private ISyncTokenService syncTokenService;
        private IDocumentDownloadService documentDownloadService;
        private IUnitOfWork unitOfWork;

        private static SynchronizationService instance = null;
        private const string PageNameAnalytics = "Synchronization Service";
        private const string LastSyncAttempt = "LastSyncAttempt";

        /// <summary>
        /// Maps each case id to the local time it was registered for sync. A present key stops
        /// UpdateStudentSyncTracker from starting that case again until PostSyncCheck or
        /// RemoveStudent drops it.
        /// </summary>
        private ConcurrentDictionary<Guid, DateTime> StudentSyncDict;

        private bool canSyncData = true;

        /// <summary>
        /// Each event starts with an empty handler, so Invoke never meets a null delegate even when
        /// nothing has subscribed.
        /// </summary>
        public event EventHandler<SyncArgs> SyncEvent = delegate { };
        public event EventHandler<QueueArgs> QueueEvent = delegate { };
        public event EventHandler<QueueArgs> RemoveEvent = delegate { };
        public event EventHandler<ErrorArgs> ErrorEvent = delegate { };

        public bool IsSyncing { get; private set; }

        /// <summary>
        /// Created on first access. Bootstrap must run before any other member is used, because
        /// every dependency and StudentSyncDict are set only there.
        /// </summary>
        public static SynchronizationService Instance
        {
            get
            {
                return instance ?? (instance = new SynchronizationService());
            }
        }

        /// <summary>
        /// Calling this again replaces every dependency and starts a new, empty tracker, which
        /// drops any cases registered so far.
        /// </summary>
        public void Bootstrap(ISynchronizationProvider provider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService,
            IDocumentDownloadService documentDownloadService, IRequestProvider requestProvider, IAzureClient azureClient,
            IAnalyticsService analyticsService, IAzureTokenService azureTokenService, ISyncTokenService syncTokenService)
        {
            this.provider = provider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
            this.documentDownloadService = documentDownloadService;
            this.requestProvider = requestProvider;
            this.azureClient = azureClient;
            this.analyticsService = analyticsService;
            this.azureTokenService = azureTokenService;
            this.syncTokenService = syncTokenService;

            StudentSyncDict = new ConcurrentDictionary<Guid, DateTime>();
        }
        /// <summary>
        /// Runs the video steps in order: upload the queue, check production state, update legacy
        /// videos, then clean up log items. An exception at any step is logged and skips the steps
        /// after it.
        /// </summary>
        private async Task StartVideoSync(Guid organizationId, Guid userId)
        {
            try
            {
                await provider.SaveVideoService.UploadVideoQueue();
                await provider.SaveVideoService.CheckVideoInProduction(userId, organizationId);
                await provider.SaveVideoService.UpdateLegacyVideos();
                await provider.SaveVideoService.RemoveLogItems();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error syncing videos");
            }
        }

        /// <summary>
        /// The case's document and video SAS tokens are always removed. The queue record, tracker
        /// entry and RemoveEvent follow only when the user is logged out or the record is no longer
        /// marked OnDevice.
        /// </summary>
        public async Task RemoveStudent(Guid studentCaseId)
        {
            await azureTokenService.RemoveDocumentSAS(studentCaseId);
            await azureTokenService.RemoveVideoSAS(studentCaseId);

            bool isLoggedIn = await authTokenService.IsLoggedIn();
            SyncingQueue syncQueueItem = unitOfWork.QueueRepository.GetById(studentCaseId);
            if (!isLoggedIn || syncQueueItem == null || !syncQueueItem.OnDevice)
            {
                //We don't want to keep syncing for other students
                //Need some exit path.
                IsSyncing = false;
                unitOfWork.QueueRepository.RemoveStudent(studentCaseId);
                if (StudentSyncDict.ContainsKey(studentCaseId))
                {
                    StudentSyncDict.TryRemove(studentCaseId, out DateTime val);
                }
                QueueArgs args = new QueueArgs(studentCaseId);
                RemoveEvent.Invoke(this, args);
            }
        }

        /// <summary>
        /// Takes the organization from the current auth token, lists the cases due for sync in it,
        /// and passes each to UpdateStudentSyncTracker one after another. A failure for one case is
        /// sent to analytics, and the loop moves on.
        /// </summary>
        public async Task StartStudentSync()
        {
            analyticsService.TrackAction(PageNameAnalytics, "StartStudentSync");
            string token = await authTokenService.GetToken();
            string organizationId = authTokenService.GetOrganizationId(token).ToString();
            var studentCaseIds = unitOfWork.QueueRepository.GetStudentsToSync(organizationId).Select(x => x.StudentCaseId).ToList();

            foreach (var ids in studentCaseIds)
            {
                try
                {
                    // Ids are held as strings. Guid.Parse throws on a malformed one, and the catch
                    // below records that.
                    SyncingQueue syncQueueItem = unitOfWork.QueueRepository.GetById(Guid.Parse(ids));
                    if (syncQueueItem != null)
                    {
                        await UpdateStudentSyncTracker(syncQueueItem, Guid.Parse(ids));
                    }
                }
                catch (Exception e)
                {
                    analyticsService.TrackErrorByMethodName(e, "AddStudent");
                }
            }
        }

        /// <summary>
        /// The SAS refresh runs for every queued case, but AddStudent runs only when the case is
        /// not already tracked. TryAdd stores the current local time, which PostSyncCheck later
        /// compares against.
        /// </summary>
        private async Task UpdateStudentSyncTracker(SyncingQueue syncingQueue, Guid studentCaseId)
        {
            DateTime lastSyncTime = syncingQueue.LastUpdateDate.LocalDateTime;
            await RefreshSASTokens(lastSyncTime, studentCaseId);
            
            if (!StudentSyncDict.ContainsKey(studentCaseId))
            {
                StudentSyncDict.TryAdd(studentCaseId, DateTime.Now);
                await AddStudent(syncingQueue);
            }
        }

        /// <summary>
        /// Advances the progress and clears its message. Once progress reports completion, the
        /// queue record is marked complete. SyncEvent is raised every time with the percent, total,
        /// completion flag and message.
        /// </summary>
        private async Task IncrementCount(Guid studentCaseId, SyncProgress progress)
        {
            progress.Increment();
            progress.UpdateMessage("");

            if (progress.IsComplete)
            {
                unitOfWork.QueueRepository.CompleteSyncing(studentCaseId);
            }
            SyncArgs args = new SyncArgs(studentCaseId, progress.CompletePercent, progress.Total, progress.IsComplete, progress.Message);
            SyncEvent.Invoke(this, args);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Fetches a new SAS for the case's documents container using the current auth token and
        /// stores it. A failed save is only logged, so the caller carries on.
        /// </summary>
        private async Task ResetDocumentSAS(Guid studentCaseId)
        {
            string token = await authTokenService.GetToken();
            var sasDict = azureClient.GetSASForContainer(requestProvider, new Guid[] { studentCaseId }, "documents", token).Result;
            if (!azureTokenService.SaveDocumentSAS(studentCaseId, sasDict).Result) //Attempt to refresh the SAS token
            {
                Log.Error("Documents will not sync there was an error saving Azure SAS token");
            }
        }

        /// <summary>
        /// Same steps as ResetDocumentSAS, applied to the video container.
        /// </summary>
        private async Task ResetVideoSAS(Guid studentCaseId)
        {
            string token = await authTokenService.GetToken();
            var sasDict = azureClient.GetSASForContainer(requestProvider, new Guid[] { studentCaseId }, "video", token).Result;
            if (!azureTokenService.SaveVideoSAS(studentCaseId, sasDict).Result)
            {
                Log.Error("Videos will not sync there was an error saving Azure SAS token");
            }
        }

        /// <summary>
        /// Both tokens are refreshed when the last queue update is more than 10 minutes or less
        /// than 1 minute old. For example, 5 minutes ago skips the refresh, while 15 minutes ago or
        /// 30 seconds ago refreshes. A last update in the future gives a negative value and also
        /// refreshes.
        /// </summary>
        private async Task RefreshSASTokens(DateTime lastSyncTime, Guid studentCaseId)
        {
            var minutesPassed = (DateTime.Now - lastSyncTime).TotalMinutes;
            if (minutesPassed > 10 || minutesPassed < 1)
            { //SAS token is valid for 30
                await ResetVideoSAS(studentCaseId);
                await ResetDocumentSAS(studentCaseId);
            }
        }

        /// <summary>
        /// A null queue returns before any work. Ids are parsed outside the try, so a malformed id
        /// reaches the caller, where StartStudentSync catches it.
        /// </summary>
        private async Task AddStudent(SyncingQueue queue)
        {
            analyticsService.TrackAction(PageNameAnalytics, "AddStudent");

            if (queue == null)
            {
                return;
            }

            Guid studentCaseId = Guid.Parse(queue.StudentCaseId);
            Guid organizationId = Guid.Parse(queue.OrganizationId);

            try
            {
                bool isLoggedIn = await authTokenService.IsLoggedIn();
                // Returns before StartSyncing. The tracker entry added by UpdateStudentSyncTracker
                // stays, so the case is not started again until PostSyncCheck drops that entry.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet || !isLoggedIn)
                {
                    return;
                }

                unitOfWork.QueueRepository.StartSyncing(studentCaseId);
                // The API token is refreshed first, so the SAS requests below use a current token.
                await syncTokenService.Refresh(PageNameAnalytics);

                // Get the last time we synced data from the client side so we
                // know what data we need to send to them.
                DateTime lastSyncTime = queue.LastUpdateDate.LocalDateTime;

                // Get data from the syncing queue to figure out if our Azure SAS tokens
                // need to be updated, then update them ourselves if we need to.
                var minutesPassed = (DateTime.Now - lastSyncTime).TotalMinutes;
                if (minutesPassed > 10 || minutesPassed < 1)
                {//SAS token is valid for 30
                    await ResetVideoSAS(studentCaseId);
                    await ResetDocumentSAS(studentCaseId);
                }
                // The queue record is stamped before PostSyncCheck runs, so the tracker sweep sees
                // this case's updated record.
                unitOfWork.QueueRepository.UpdateSyncDate(studentCaseId);

                PostSyncCheck();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error adding student");
            }
        }


        /// <summary>
        /// Sweeps the tracker. An entry is dropped when its queue record is gone, when the record's
        /// LastUpdateDate is later than the time the entry was added, or when the entry is over 120
        /// minutes old. For example, an entry added at 10:00 whose record still reads 09:50 stays
        /// until 12:00. ConcurrentDictionary allows removal while it is being enumerated.
        /// </summary>
        private void PostSyncCheck()
        {
            foreach (KeyValuePair<Guid, DateTime> studentRecord in StudentSyncDict)
            {
                var studentQueueRecord = unitOfWork.QueueRepository.GetById(studentRecord.Key);
                if (studentQueueRecord == null)
                { //Record does not exist remove from dictionary
                    StudentSyncDict.TryRemove(studentRecord.Key, out DateTime val);
                }
                else
                {
                    var minutesPassed = (DateTime.Now - studentRecord.Value).TotalMinutes;
                    // LastUpdateDate.DateTime drops the offset and compares the clock time
                    // directly with the local time stored in the entry.
                    if (studentQueueRecord.LastUpdateDate.DateTime > studentRecord.Value || minutesPassed > 120)
                    { //Make sure it hasn't been updated since,
                      //If it hasn't remain in the dictionary until the sync is complete  
                        StudentSyncDict.TryRemove(studentRecord.Key, out DateTime val);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the API token, uploads queued videos, then runs completionJob. No pending
        /// commands are sent here, and an exception from either await skips completionJob.
        /// </summary>
        public async Task SyncVideosAndData(Guid organizationId, Guid userId, Action completionJob = null, Action errorHandler = null)
        {
            try
            {
                await syncTokenService.Refresh(PageNameAnalytics);
                await provider.SaveVideoService.UploadVideoQueue();
            }
            catch (Exception e) when (errorHandler != null)
            {
                Log.Error(e, "Error syncing videos and data");
                errorHandler.Invoke();
                return;
            }
            completionJob?.Invoke();
        }

        /// <summary>
        /// Unlike SyncVideosAndData, this also posts every pending command for the organization,
        /// and it does so before the video upload.
        /// </summary>
        public async Task SyncVideosAndDataOnPinIn(Guid organizationId, Guid userId)
        {
            await syncTokenService.Refresh(PageNameAnalytics);
            await SyncCommands(organizationId);
            await provider.SaveVideoService.UploadVideoQueue();
        }

        /// <summary>
        /// Any failure is logged with the original exception, then rethrown as a plain Exception
        /// that carries only the message.
        /// </summary>
        private async Task<string> GetToken()
        {
            string token = "";
            try
            {
                token = await authTokenService.GetToken();
            }
            catch (Exception e)
            {
                string ex = $"Error retrieving authtoken";
                Log.Error(e, ex);
                throw new Exception(ex);
            }

            return token;
        }

        /// <summary>
        /// Follows the same log-and-rethrow pattern as GetToken, so any error while reading the
        /// user id reaches the caller as a plain Exception.
        /// </summary>
        private Guid? GetUserId(string token)
        {
            Guid? userId = null;
            try
            {
                userId = authTokenService.GetUserId(token).Value;
            }
            catch (Exception e)
            {
                string ex = $"Error retrieving userId";
                Log.Error(e, ex);
                throw new Exception(ex);
            }

            return userId;
        }


        /// <summary>
        /// Posts each command on its own, wrapped in a one-element array, in the order given. A
        /// non-success status leaves the command pending for a later sync. On success, the command
        /// is removed from the session event log, and its Realm record is deleted if one exists. An
        /// exception is logged with organization, case, user and command details, and the loop goes
        /// on to the next command.
        /// </summary>
        private async Task SendCommands(Guid organizationId, IList<EventLog> commands,
            Guid? userId, string uri, string authToken, Guid? studentCaseId)
        {
            foreach (EventLog command in commands)
            {
                try
                {
                    HttpResponseMessage response =
                        await requestProvider.PostAsync(uri, new object[] { command }, authToken);

                    if (!response.IsSuccessStatusCode)
                    {
                        Log.Error("API returned no success for command: " + command.CommandType);
                        continue;
                    }

                    AppSingleton.Instance.Session.DeleteFromEventLog(command);

                    EventLogR cmdR = unitOfWork.EventLogRepository.Get(command.RealmId);

                    if (cmdR != null)
                    {
                        unitOfWork.EventLogRepository.Delete(cmdR);
                    }
                }
                catch (Exception e)
                {
                    analyticsService.TrackErrorByMethodName(e, "SyncCommands");
                    string userName = userId.HasValue ? userId.Value.ToString() : "Unspecified";
                    string debug = $"Exception {(e.GetType())} when syncing from local:\n{e.Message}";
                    debug += $"Organization: {organizationId} Student: {studentCaseId} User: {userName}";
                    debug += $"Command Type: {command.CommandType} Data Point ID: {command.Id}";
                    Log.Error(e, debug);
                }
            }
        }

        /// <summary>
        /// Does nothing when offline. Pending commands are sorted by TimeStamp so the API receives
        /// them oldest first. When a case id is given, only commands whose CommandText contains
        /// that id's default string form are kept.
        /// </summary>
        private async Task SyncCommands(Guid organizationId, Guid? studentCaseId = null)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return;
            }

            string commandUrl = $"/v1/organizations/{organizationId}/SyncCommands";
            string uri = GlobalSetting.Instance.ApiEndPointUrl + commandUrl;

            EventLog[] commands = AppSingleton.Repository.GetPendingCommands().OrderBy(x => x.TimeStamp).ToArray();

            if (studentCaseId != null)
            {
                commands = commands.Where(x => x.CommandText.Contains(studentCaseId.Value.ToString())).ToArray();
            }

            // GetToken throws on failure, so the empty check below only catches a token that was
            // fetched but empty.
            string token = await GetToken();
            Guid? userId = GetUserId(token);

            if (string.IsNullOrEmpty(token))
            {
                Log.Error($"Organization: {organizationId} Student: {studentCaseId} Cannot sync data points without an authentication token");
                return;
            }

            await SendCommands(organizationId, commands, userId, uri, token, studentCaseId);
        }

        /// <summary>
        /// Returns true when at least one pending command or video is waiting. Both counts are sent
        /// to analytics on every call.
        /// </summary>
        public bool ShouldSyncDataUp()
        {
            var commands = AppSingleton.Repository.GetPendingCommands();
            var dict = new Dictionary<string, string>();
            var videosToSync = unitOfWork.VideoLogRepository.GetVideosToSync();
            dict.Add("Method", "ShouldSyncDataUp");
            dict.Add("Pending Commands Count", commands.Count.ToString());
            dict.Add("Videos To Sync", videosToSync.Count.ToString());
            
            analyticsService.TrackEvent(PageNameAnalytics, dict);

            return commands.Count > 0 || videosToSync.Count > 0;
        }

        /// <summary>
        /// Downloads one document with the document SAS stored for its case. Returns true only when
        /// the device is online, the record exists and Download returns without throwing. Any
        /// exception is logged and gives false.
        /// </summary>
        public bool DownloadDocument(Guid documentId)
        {
            var networkAccess = Connectivity.NetworkAccess;
            var hasDocuments = false;

            try
            {
                if (networkAccess == NetworkAccess.Internet)
                {
                    var document = unitOfWork.DocumentRepository.GetById(documentId);
                    if(document != null)
                    {
                        var token = authTokenService.GetToken().Result;
                        var sasDocumentTokenDict = azureTokenService.GetDocumentSAS(document.StudentCaseIdGuid).Result;
                        documentDownloadService.Download(document, token, sasDocumentTokenDict);
                        hasDocuments = true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error downloading documents");
            }

            return hasDocuments;
        }

        /// <summary>
        /// Works only on dirty document records and returns at once when there are none.
        /// </summary>
        private async Task DownloadDocuments()
        {
            analyticsService.TrackAction(PageNameAnalytics, "DownloadDocuments");
            var dirtyDocuments = unitOfWork.DocumentRepository.GetDirty();

            if (dirtyDocuments.Count <= 0)
                return; //It is assumed that no documents got new URLs if there aren't dirty Documents records to check

            // Records that are deleted or no longer sent to the device are removed locally, and
            // every other record is downloaded. Both sets are lazy queries over
            // dirtyDocuments and are evaluated in the loops below.
            var markedForDelDocuments = dirtyDocuments.Where(doc => doc.IsDeleted || !doc.SendToDevice);
            var filesToDownload = dirtyDocuments.Where(doc => !doc.IsDeleted && doc.SendToDevice);
            var studentCaseIds = filesToDownload.GroupBy(doc => doc.StudentCaseIdGuid)
                .Select(studentGroups => studentGroups.Key).ToList();

            string token = authTokenService.GetToken().Result;

            // One fresh document SAS is fetched per distinct case before any download. A failure
            // for one case is logged without stopping the others.
            studentCaseIds.ForEach(x =>
            {
                try
                {
                    var sasDict = azureClient.GetSASForContainer(requestProvider, new Guid[] { x }, "documents", token).Result;
                    if (!azureTokenService.SaveDocumentSAS(x, sasDict).Result)
                    {
                        Log.Error("Documents will not sync there was an error saving Azure SAS token");
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Error trying to refresh document SAS token");
                }
            });
            
            foreach (Document docToDelete in markedForDelDocuments)
            {
                // The record is loaded again by id, and that instance is the one passed to Delete.
                Document unmanagedDocToDelete = unitOfWork.DocumentRepository.GetById(docToDelete.DocumentIdGuid);
                unitOfWork.DocumentRepository.Delete(unmanagedDocToDelete);
            }

            foreach (Document documentToDownload in filesToDownload)
            {
                try
                {
                    // Each download reads the SAS stored for its case. If that case's refresh
                    // above failed, whatever token was stored before is used.
                    var sasDict = azureTokenService.GetDocumentSAS(documentToDownload.StudentCaseIdGuid).Result;
                    documentDownloadService.Download(documentToDownload, token, sasDict);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Error trying to refresh document SAS token");
                }
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Currently limited to eventlogs though other unsynced entities could be added
        /// Video is synced seperately for now
        /// </summary>
        public int GetUnsyncedItems()
        {
            // Counts dirty records in the shared repository, reports the count to analytics and
            // returns it.
            var dict = new Dictionary<string, string>();
            dict.Add("Method", "GetUnsyncedItems");
            int dirtyCount = (
                AppSingleton.Repository.GetDirtyCount());
            dict.Add("Dirty Count", dirtyCount.ToString());
            analyticsService.TrackEvent(PageNameAnalytics, dict);
            return dirtyCount;
        }
        #endregion
    }
}
