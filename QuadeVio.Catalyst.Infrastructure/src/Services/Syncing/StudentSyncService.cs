/*
 * Downloads learner records from the API into the local store, one queued learner at a time for
 * each user, and reports whether local changes still wait to be uploaded. Sync and
 * BackgroundSyncStudent write a queue entry through AddToQueue. DownloadFromAPI then drains that
 * user's queue, running SyncStudentData for a full download (with progress events and connectivity
 * checks) or SyncStudentDeltaData for a download from stored ticks. After each learner it stamps
 * the sync log and starts background refreshes of the document and video SAS tokens through
 * GetLocalToken. If the device is offline or logged out, a connectivity handler restarts the loop
 * later. Initialize must run first, because every dependency is assigned there.
 */
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Domain.Services;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Shared.Enums;
using QuadeVio.Catalyst.Shared.EventHandlers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Xamarin.Essentials;

using V1 = QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Services.Syncing
{
    /// <summary>
    /// Handles downloads for 1 student
    /// </summary>
    public class StudentSyncService
    {
        /// <summary>
        /// Replaced with a fresh object at the start of every full sync and advanced only by
        /// IncrementCount. Delta syncs never touch it, so between runs it keeps the state of the
        /// last full sync.
        /// </summary>
        public SyncProgress CurrentSyncProgress { get; set; }

        private IAnalyticsService analyticsService;
        private ISynchronizationProvider provider;
        private IAuthTokenService authTokenService;
        private ISyncTokenService syncTokenService;
        private IUnitOfWork unitOfWork;
        private IAzureClient azureClient;
        private IAzureTokenService azureTokenService;
        private IRequestProvider requestProvider;
        private IDocumentDownloadService documentDownloadService;

        /// <summary>
        /// Each event starts with an empty delegate, so the Invoke calls below work even when no
        /// listener has subscribed.
        /// </summary>
        public event EventHandler<SyncArgs> SyncEvent = delegate { };
        public event EventHandler<QueueArgs> QueueEvent = delegate { };
        public event EventHandler<QueueArgs> RemoveEvent = delegate { };
        public event EventHandler<ErrorArgs> ErrorEvent = delegate { };
        public event EventHandler<DateTime> UpdateLastSyncDateEvent = delegate { };

        /// <summary>
        /// Created lazily on first access and shared by every caller. All queue and download state
        /// below hangs off this one object, apart from the static fields.
        /// </summary>
        private static StudentSyncService instance;
        public static StudentSyncService Instance
        {
            get
            {
                return instance ?? (instance = new StudentSyncService());
            }
        }

        /// <summary>
        /// Must run before Sync, RemoveStudent, DownloadDocument or ShouldSyncDataUp. Until it
        /// does, the service fields are null and any call through them throws
        /// NullReferenceException.
        /// </summary>
        public void Initialize(
            ISynchronizationProvider provider,
            IAuthTokenService authTokenService,
            IAnalyticsService analyticsService,
            ISyncTokenService syncTokenService,
            IUnitOfWork unitOfWork,
            IAzureClient azureClient,
            IAzureTokenService azureTokenService,
            IRequestProvider requestProvider,
            IDocumentDownloadService documentDownloadService)
        {
            this.provider = provider;
            this.authTokenService = authTokenService;
            this.analyticsService = analyticsService;
            this.syncTokenService = syncTokenService;
            this.unitOfWork = unitOfWork;
            this.azureClient = azureClient;
            this.azureTokenService = azureTokenService;
            this.requestProvider = requestProvider;
            this.documentDownloadService = documentDownloadService;
        }

        /// <summary>
        /// Static guard for the download loop. While it is set, DownloadFromAPI returns at once.
        /// Entries added meanwhile are still processed, because the running loop re-reads the queue
        /// count on every pass.
        /// </summary>
        static bool IsDownloadInProgress;
        private static readonly object DownloadLock = new object();

        #region Constants
        /// <summary>
        /// Container names passed to the token service and the Azure client. Documents and videos
        /// each keep their own cached access token under these keys.
        /// </summary>
        const string ContainerVideo = "video";
        const string ContainerDocument = "documents";
        const string PageNameAnalytics = "Student Synchronization Service";
        #endregion

        /// <summary>
        /// The sync process is responsible for calling each file to download from the api to the db. There is also the case there the download is already in progress and we just want to add student to the queue.
        /// </summary>
        /// <param name="studentId"></param>
        /// <param name="orgId"></param>
        /// <param name="userId"></param>
        /// <param name="instruction"></param>
        /// <returns></returns>
        public async Task Sync(Guid studentId, Guid orgId, Guid userId, StudentSyncAction instruction)
        {
            // Runs before the queue check, so even a call that only restarts the loop refreshes
            // the sync token.
            await syncTokenService.Refresh(PageNameAnalytics);

            // An entry already queued for this learner and user is never duplicated. The call only
            // makes sure the download loop is running for the user.
            if (unitOfWork.StudentSyncQueueRepository.GetStudentSyncQueueByStudentId(studentId, userId) != null)
            {
                await DownloadFromAPI(userId);
                return;
            }

            // A full sync always queues ticks 0, whatever the sync log holds.
            if (instruction == StudentSyncAction.Sync)
            {
                await AddToQueue(studentId, orgId, userId, 0, instruction);
            }
            else if (instruction == StudentSyncAction.DeltaSync)
            {
                // With no sync log, the entry gets ticks 0 but keeps the DeltaSync instruction. It
                // therefore goes through SyncStudentDeltaData, with no progress events and no
                // user-learner link.
                SyncLog lastSync = unitOfWork.SyncLogRepository.GetSyncLog(studentId, SyncLogType.Student);
                if (lastSync == null)
                {
                    await AddToQueue(studentId, orgId, userId, 0, instruction);
                }
                else if ((DateTime.Now - lastSync.LastSyncDate).TotalMinutes > 5)
                {
                    await AddToQueue(studentId, orgId, userId, lastSync.LastSyncDate.ToUniversalTime().Ticks, instruction);
                }
                // collecting data less then 5 mins is redundant as it really only sends up some data when logging into the device
                // when there is a case we need to be more frequent we can change to 1 minute but we may want to add an alert here so they know this is the best we can do
            }
        }

        /// <summary>
        /// The entry is created as New and immediately marked Queued. QueueEvent then lets the UI
        /// show the learner as pending, and the download loop runs. Callers therefore await the
        /// whole download, not just the enqueue.
        /// </summary>
        private async Task AddToQueue(Guid studentId, Guid orgId, Guid userId, long ticks, StudentSyncAction instruction)
        {
            var queue = new StudentSyncQueue
            {
                StudentId = studentId,
                OrgId = orgId,
                UserId = userId,
                Ticks = ticks,
                Instruction = (int)instruction,
                Status = (int)StudentSyncStatus.New
            };

            unitOfWork.StudentSyncQueueRepository.CreateStudentSyncQueue(queue);

            unitOfWork.StudentSyncQueueRepository.UpdateStatusStudentSyncQueue(studentId, (int)StudentSyncStatus.Queued, userId);

            // invoke event so caller can track and update UI may want to invoke async so it doesn't slow this down
            QueueArgs args = new QueueArgs(studentId);
            QueueEvent.Invoke(this, args);

            await DownloadFromAPI(userId);
        }

        /// <summary>
        /// The static flag keeps the connectivity handler attached at most once.
        /// LastUserIdWhenConnected records whose queue the handler resumes.
        /// </summary>
        static bool IsInternetConnectivityEventHandlerAttached;
        Guid LastUserIdWhenConnected;

        /// <summary>
        /// Each pass takes the user's first queue entry, downloads it and removes it. Removal
        /// happens whether the download succeeded or failed, so an entry is attempted once per
        /// pass.
        /// </summary>
        private async Task DownloadFromAPI(Guid userId)
        {
            lock (DownloadLock)
            {
                if (IsDownloadInProgress)
                    return;

                IsDownloadInProgress = true;
            }

            // The count is re-read each pass, so learners queued while a download runs are picked
            // up before the loop ends.
            while (GetStudentSyncQueues(userId) > 0)
            {
                bool isLoggedIn = await authTokenService.IsLoggedIn();

                // this should only be used for devices that lost their connection while downloading, as they signout the downloads will stop.
                if (Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet || !isLoggedIn)
                {
                    if (!IsInternetConnectivityEventHandlerAttached)
                    {
                        LastUserIdWhenConnected = userId;
                        Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                        IsInternetConnectivityEventHandlerAttached = true;
                    }
                    
                    IsDownloadInProgress = false;
                    await Task.CompletedTask;
                    return;
                }

                // Entries are processed in the order GetAllStudentSyncQueues returns them.
                StudentSyncQueue syncQueue = GetNextStudentSyncQueue(userId);

                // update the syncqueue to downloading and begin downloading
                unitOfWork.StudentSyncQueueRepository.UpdateStatusStudentSyncQueue(syncQueue.StudentId, (int)StudentSyncStatus.Downloading, syncQueue.UserId);

                // refresh token before each download operation
                await syncTokenService.Refresh(PageNameAnalytics);

                // Captured before any fetch and stored as the last sync date. The next delta's
                // ticks therefore start from when this download began, not when it finished.
                var syncStartDate = DateTime.Now;

                // Full-sync path: only this path reports progress, can fail early on lost
                // connectivity, and links the learner to the user.
                if (syncQueue.Instruction == (int)StudentSyncAction.Sync)
                {
                    bool success;
                    try
                    {
                        success = (await SyncStudentData(syncQueue));
                    }
                    catch (Exception e)
                    {
                        analyticsService.TrackErrorByMethodName(e, "SyncStudentData");
                        Log.Error(e, "SyncStudentData");
                        success = false;
                    }

                    if (!success)
                    {
                        // A failed full sync removes its entry and writes no sync log. The next
                        // DeltaSync for this learner then finds no log and queues again from ticks
                        // 0.
                        unitOfWork.StudentSyncQueueRepository.RemoveStudentSyncQueue(syncQueue.StudentId, syncQueue.UserId);
                        continue;
                    }

                    unitOfWork.StudentSyncQueueRepository.UpdateStatusStudentSyncQueue(syncQueue.StudentId, (int)StudentSyncStatus.Downloaded, syncQueue.UserId);

                    unitOfWork.SyncLogRepository.UpdateLastSyncDate(syncQueue.StudentId, SyncLogType.Student, syncStartDate);

                    // Not awaited, so the loop moves to the next learner while both SAS refreshes
                    // run on the thread pool.
                    BackgroundRefreshSasTokens(syncStartDate, syncQueue.StudentId);

                    var userStudent = new UserStudent
                    {
                        StudentId = syncQueue.StudentId,
                        UserId = syncQueue.UserId
                    };
                    // Only the full path records the user-learner link; delta syncs leave the
                    // links unchanged.
                    unitOfWork.UserStudentRepository.AddStudentToUserId(userStudent);

                } // we may want to check if there is another process for the student already when changing the SyncLog
                else if (syncQueue.Instruction == (int)StudentSyncAction.DeltaSync)
                {
                    // There is no success flag here. An exception from any fetch is logged and
                    // the entry removed, as with a failed full sync.
                    try
                    {
                        await SyncStudentDeltaData(syncQueue);
                    }
                    catch (Exception e)
                    {
                        analyticsService.TrackErrorByMethodName(e, "SyncStudentDeltaData");
                        Log.Error(e, "SyncStudentDeltaData");
                        unitOfWork.StudentSyncQueueRepository.RemoveStudentSyncQueue(syncQueue.StudentId, syncQueue.UserId);
                        continue;
                    }
                    unitOfWork.StudentSyncQueueRepository.UpdateStatusStudentSyncQueue(syncQueue.StudentId, (int)StudentSyncStatus.Downloaded, syncQueue.UserId);
                    BackgroundRefreshSasTokens(syncStartDate, syncQueue.StudentId);

                    unitOfWork.SyncLogRepository.UpdateLastSyncDate(syncQueue.StudentId, SyncLogType.Student, syncStartDate);
                    // Only the delta path raises UpdateLastSyncDateEvent, passing the same start
                    // time written to the sync log.
                    UpdateLastSyncDateEvent.Invoke(this, syncStartDate);
                }

                // Shared by both paths. A failed full sync skipped this line because it already
                // removed its entry before continue.
                unitOfWork.StudentSyncQueueRepository.RemoveStudentSyncQueue(syncQueue.StudentId, syncQueue.UserId);
            }

            IsDownloadInProgress = false;
        }

        /// <summary>
        /// Starts the document and video refreshes as two independent tasks and returns without
        /// awaiting them. The catch only sees exceptions raised while scheduling, not those thrown
        /// inside RefreshSASDocument or RefreshSASVideo.
        /// </summary>
        private void BackgroundRefreshSasTokens(DateTime syncStartDate, Guid studentId)
        {
            var tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;

            try
            {
                // Run both tasks in background
                Task.Run(() => RefreshSASDocument(studentId), token);
                Task.Run(() => RefreshSASVideo(studentId), token);
            }
            catch (Exception e)
            {
                analyticsService.TrackErrorByMethodName(e, "BackgroundRefreshSasTokens");
                Log.Error(e, "BackgroundRefreshSasTokens");
            }
            finally
            {
                tokenSource.Dispose();
            }
        }

        /// <summary>
        /// Drops the learner's document and video SAS tokens, unlinks the learner from the user and
        /// deletes the sync log. A later DeltaSync then queues from ticks 0. Queue entries are left
        /// untouched, and RemoveEvent lets the UI update.
        /// </summary>
        public async Task RemoveStudent(Guid studentId, Guid userId)
        {
            await azureTokenService.RemoveDocumentSAS(studentId);

            await azureTokenService.RemoveVideoSAS(studentId);

            var userStudent = new UserStudent
            {
                StudentId = studentId,
                UserId = userId
            };
            unitOfWork.UserStudentRepository.RemoveStudentFromUser(userStudent);

            unitOfWork.SyncLogRepository.DeleteSyncLog(studentId, SyncLogType.Student);

            QueueArgs args = new QueueArgs(studentId);
            RemoveEvent.Invoke(this, args);
        }

        private int GetStudentSyncQueues(Guid userId)
        {
            // This count drives the loop condition in DownloadFromAPI.
            return unitOfWork.StudentSyncQueueRepository.StudentSyncQueueCount(userId);
        }

        private StudentSyncQueue GetNextStudentSyncQueue(Guid userId)
        {
            // there should only be one item in the queue as we only add to it if it does not exist
            return unitOfWork.StudentSyncQueueRepository.GetAllStudentSyncQueues(userId).FirstOrDefault();
        }

        /// <summary>
        /// runs sync in background so user can continue to navigate throughout the app
        /// </summary>
        /// <param name="studentId"></param>
        /// <param name="orgId"></param>
        /// <param name="userId"></param>
        public void BackgroundSyncStudent(Guid studentId, Guid orgId, Guid userId)
        {
            // Always requests a delta sync, started on the thread pool and not awaited, so the
            // caller returns immediately. Exceptions thrown inside Sync do not reach this catch.
            var tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;

            try
            {
                Task.Run(() => Sync(studentId, orgId, userId, StudentSyncAction.DeltaSync), token);
            }
            catch (Exception e)
            {
                analyticsService.TrackErrorByMethodName(e, "BackgroundSyncStudent");
                Log.Error(e, "BackgroundSyncStudent");
            }
            finally
            {
                tokenSource.Dispose();
            }
        }

        /// <summary>
        /// Displays Error from SyncingStudent
        /// </summary>
        /// <param name="studentCaseId"></param>
        private void DisplayError(Guid studentCaseId)
        {
            // Raises ErrorEvent with a fixed label; only the connectivity checks in
            // SyncStudentData call it.
            ErrorArgs args = new ErrorArgs(studentCaseId, "Downloading Student");
            ErrorEvent.Invoke(this, args);
        }

        private bool IsInternetDisconnected()
        {
            // Any network state other than full Internet access counts as disconnected, including
            // local-only or constrained access.
            return !(Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet);
        }


        #region sync student data
        /// <summary>
        /// Fetches every record type in a fixed order, checking connectivity after every two or
        /// three fetches. It returns false at the first disconnected check, which makes
        /// DownloadFromAPI drop the entry, and true once the documents step completes.
        /// </summary>
        private async Task<bool> SyncStudentData(StudentSyncQueue studentSyncQueue)
        {
            var studentCaseId = studentSyncQueue.StudentId;
            var organizationId = studentSyncQueue.OrgId;
            var ticks = studentSyncQueue.Ticks;

            // 22 matches the number of fetch steps below, each followed by exactly one
            // IncrementCount, so the last step brings the count to the total.
            CurrentSyncProgress = new SyncProgress(22);

            // ContinueWith runs the increment only when the fetch completed. Otherwise the
            // continuation is cancelled, awaiting it throws, and the sequence stops at the failed
            // fetch.
            await provider.StudentClient.GetStudentsAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(studentIncrement => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.TargetClient.GetTargetsAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            // Connectivity is checked only between groups. A drop during a fetch is noticed at the
            // next check, after the remaining fetches of that group have run.
            if (IsInternetDisconnected())
            {
                DisplayError(studentCaseId);
                return await Task.FromResult(false);
            }

            await provider.TargetNoteClient.GetTargetNotesAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.StepClient.GetStepsAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            if (IsInternetDisconnected())
            {
                DisplayError(studentCaseId);
                return await Task.FromResult(false);
            }

            await provider.AntecedentClient.GetAntecedentsAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.SessionGroupClient.GetSessionGroupsAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            if (IsInternetDisconnected())
            {
                DisplayError(studentCaseId);
                return await Task.FromResult(false);
            }

            await provider.SessionGroupAssignmentClient.GetSessionGroupAssignmentAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.IntervalScheduleClient.GetIntervalSchedulesAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.ReminderClient.GetRemindersAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            if (IsInternetDisconnected())
            {
                DisplayError(studentCaseId);
                return await Task.FromResult(false);
            }

            await provider.NoteClient.GetNoteAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.BehaviorClient.GetBehaviorAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            if (IsInternetDisconnected())
            {
                DisplayError(studentCaseId);
                return await Task.FromResult(false);
            }

            await provider.LocationClient.GetLocationsAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.ConsequenceClient.GetConsequencesAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            if (IsInternetDisconnected())
            {
                DisplayError(studentCaseId);
                return await Task.FromResult(false);
            }

            await provider.PromptCodeClient.GetPromptCodesByStudentAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.FunctionalAnalysisClient.GetFunctionalAnalysisAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            if (IsInternetDisconnected())
            {
                DisplayError(studentCaseId);
                return await Task.FromResult(false);
            }

            await provider.FaOrderedSessionClient.GetFaOrderedSessionAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.PreferenceClient.GetPreferenceAssessmentsAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.PreferenceItemClient.GetPreferenceItemsAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            if (IsInternetDisconnected())
            {
                DisplayError(studentCaseId);
                return await Task.FromResult(false);
            }

            await provider.TeachingSessionClient.GetTeachingAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.SoapNoteResponseClient.GetSoapNoteResponsesAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            await provider.FormResponseAnswerClient.GetAnswersAsync(organizationId, studentCaseId, ticks)
                .ContinueWith(incrementFunction => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            if (IsInternetDisconnected())
            {
                DisplayError(studentCaseId);
                return await Task.FromResult(false);
            }

            // The first continuation returns the task from DownloadDocuments without awaiting it.
            // The final increment therefore follows the start of the document pass, not the end of
            // its downloads.
            await provider.DocumentClient.GetDocumentsAsync(organizationId, studentCaseId, ticks)
                .ContinueWith<Task>(download => DownloadDocuments(), TaskContinuationOptions.OnlyOnRanToCompletion)
                .ContinueWith(documentIncrement => IncrementCount(studentCaseId, CurrentSyncProgress), TaskContinuationOptions.OnlyOnRanToCompletion);

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Calls the same clients in the same order as SyncStudentData, passing the queued ticks to
        /// each. It has no progress reporting, no connectivity checks and no result, so any fetch
        /// exception propagates to the caller.
        /// </summary>
        private async Task SyncStudentDeltaData(StudentSyncQueue studentSyncQueue)
        {
            var studentCaseId = studentSyncQueue.StudentId;
            var organizationId = studentSyncQueue.OrgId;
            var ticks = studentSyncQueue.Ticks;

            await provider.StudentClient.GetStudentsAsync(organizationId, studentCaseId, ticks);

            await provider.TargetClient.GetTargetsAsync(organizationId, studentCaseId, ticks);

            await provider.TargetNoteClient.GetTargetNotesAsync(organizationId, studentCaseId, ticks);

            await provider.StepClient.GetStepsAsync(organizationId, studentCaseId, ticks);

            await provider.AntecedentClient.GetAntecedentsAsync(organizationId, studentCaseId, ticks);

            await provider.SessionGroupClient.GetSessionGroupsAsync(organizationId, studentCaseId, ticks);

            await provider.SessionGroupAssignmentClient.GetSessionGroupAssignmentAsync(organizationId, studentCaseId, ticks);

            await provider.IntervalScheduleClient.GetIntervalSchedulesAsync(organizationId, studentCaseId, ticks);

            await provider.ReminderClient.GetRemindersAsync(organizationId, studentCaseId, ticks);

            await provider.NoteClient.GetNoteAsync(organizationId, studentCaseId, ticks);

            await provider.BehaviorClient.GetBehaviorAsync(organizationId, studentCaseId, ticks);

            await provider.LocationClient.GetLocationsAsync(organizationId, studentCaseId, ticks);

            await provider.ConsequenceClient.GetConsequencesAsync(organizationId, studentCaseId, ticks);

            await provider.PromptCodeClient.GetPromptCodesByStudentAsync(organizationId, studentCaseId, ticks);

            await provider.FunctionalAnalysisClient.GetFunctionalAnalysisAsync(organizationId, studentCaseId, ticks);

            await provider.FaOrderedSessionClient.GetFaOrderedSessionAsync(organizationId, studentCaseId, ticks);

            await provider.PreferenceClient.GetPreferenceAssessmentsAsync(organizationId, studentCaseId, ticks);

            await provider.PreferenceItemClient.GetPreferenceItemsAsync(organizationId, studentCaseId, ticks);

            await provider.TeachingSessionClient.GetTeachingAsync(organizationId, studentCaseId, ticks);

            await provider.SoapNoteResponseClient.GetSoapNoteResponsesAsync(organizationId, studentCaseId, ticks);

            await provider.FormResponseAnswerClient.GetAnswersAsync(organizationId, studentCaseId, ticks);

            // As in the full sync, the task returned by DownloadDocuments is not awaited, so this
            // method can return before document downloads finish.
            await provider.DocumentClient.GetDocumentsAsync(organizationId, studentCaseId, ticks)
                  .ContinueWith<Task>(download => DownloadDocuments(), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Any state other than Internet is ignored and the handler stays attached. On Internet it
        /// starts the loop for the remembered user, then detaches and clears the flag so the next
        /// offline detection can attach it again.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                DownloadFromAPIThreaded();

                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                IsInternetConnectivityEventHandlerAttached = false;
            }
        }

        private void DownloadFromAPIThreaded()
        {
            // Runs on the thread pool and is not awaited, so the connectivity event returns
            // immediately.
            Task.Run(async () => await DownloadFromAPI(LastUserIdWhenConnected));
        }

        /// <summary>
        /// Works on every dirty document in the local repository, not only the current learner's.
        /// It stores one document-container SAS per learner, deletes removed documents locally,
        /// then hands each remaining document to the download service.
        /// </summary>
        private async Task DownloadDocuments()
        {
            IList<Document> documents = unitOfWork.DocumentRepository.GetDirty();

            // With no dirty documents, no token is requested and nothing is saved or downloaded.
            if (documents.Count == 0)
                return;

            // Both are deferred LINQ queries, evaluated against the list each time they are
            // enumerated below.
            var deleted = documents.Where(doc => doc.IsDeleted || !doc.SendToDevice);
            var toDownload = documents.Where(doc => !doc.IsDeleted && doc.SendToDevice);

            // One entry per distinct learner among the documents to download; learners whose
            // documents are all deleted get no SAS entry.
            List<Guid> studentIds = toDownload
                .GroupBy(doc => doc.StudentCaseIdGuid)
                .Select((studentGroups) => studentGroups.Key)
                .ToList();

            string token = authTokenService.GetToken().Result;

            Guid firstStudentId = studentIds.FirstOrDefault();
            // One document-container token is fetched or reused through GetLocalToken, and its
            // signature is shared by every learner below.
            var sasDocumentToken = await GetLocalToken(firstStudentId, token, ContainerDocument);

            var studentSasDic = new Dictionary<Guid, string>();
            // Each learner is saved a dictionary holding only its own entry. A failure for one
            // learner is logged and the others still get theirs.
            studentIds.ForEach(x =>
            {
                try
                {
                    studentSasDic = new Dictionary<Guid, string>();

                    studentSasDic.Add(x, sasDocumentToken.SharedAccessSignature);

                    azureTokenService.SaveDocumentSAS(x, studentSasDic);
                }
                catch (Exception e)
                {
                    analyticsService.TrackErrorByMethodName(e, "Eror with SAS Token");
                    Log.Error(e, "Error trying to refresh document SAS token");
                }
            });

            // Local copies are deleted before downloads start, looked up by document ID.
            foreach (Document delDoc in deleted)
            {
                Document localDoc = unitOfWork.DocumentRepository.GetById(delDoc.DocumentIdGuid);

                unitOfWork.DocumentRepository.Delete(localDoc);
            }

            // Each document uses the SAS dictionary stored for its learner just above. Exceptions
            // are logged per document, so one failure does not stop the rest.
            foreach (Document doc in toDownload)
            {
                try
                {
                    Dictionary<Guid, string> sasTokens = azureTokenService.GetDocumentSAS(doc.StudentCaseIdGuid).Result;

                    documentDownloadService.Download(doc, token, sasTokens);
                }
                catch (Exception e)
                {

                    Log.Error(e, "Error trying to refresh document SAS token");
                }              
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// increments the sync progress and notifies listeners of the new state.
        /// </summary>
        /// <param name="studentCaseId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        private async Task IncrementCount(Guid studentCaseId, SyncProgress progress)
        {
            // Advances the count, clears the message and raises SyncEvent with the current
            // percentage, total and completion state. There is no real await, so the returned task
            // is already complete when the ContinueWith callers receive it.
            progress.Increment();
            progress.UpdateMessage("");
            SyncArgs args = new SyncArgs(studentCaseId, progress.CompletePercent, progress.Total, progress.IsComplete, progress.Message);

            SyncEvent.Invoke(this, args);

            await Task.CompletedTask;
        }

        /// <summary>
        /// Runs on the thread pool after each learner's sync. It gets the auth token, reuses or
        /// renews the document-container token through GetLocalToken, and stores its signature
        /// under this learner.
        /// </summary>
        private async Task RefreshSASDocument(Guid studentId)
        {
            var token = await authTokenService.GetToken();

            var azureToken = await GetLocalToken(studentId, token, ContainerDocument);

            var sasToken = new Dictionary<Guid, string>
            {
                { studentId, azureToken.SharedAccessSignature }
            };

            if (azureTokenService.SaveDocumentSAS(studentId, sasToken).Result)
            {
                Log.Error("Documents will not sync there was an error saving Azure SAS token");
            }
        }

        /// <summary>
        /// Same steps as RefreshSASDocument, using the video container and the video SAS store.
        /// </summary>
        private async Task RefreshSASVideo(Guid studentId)
        {
            var token = await authTokenService.GetToken();

            Models.AzureAccess.AzureAccessToken azureToken = await GetLocalToken(studentId, token, ContainerVideo);

            var sasToken = new Dictionary<Guid, string>
            {
                { studentId, azureToken.SharedAccessSignature }
            };

            if (azureTokenService.SaveVideoSAS(studentId, sasToken).Result)
            {
                Log.Error("Videos will not sync there was an error saving Azure SAS token");
            }
        }
        #endregion

        #region Sync Helpers
        /// <summary>
        /// A cached container token is reused unless it is missing or its expiration is before the
        /// current UTC time. Example: an expiration one minute in the past triggers a new request,
        /// saved only if non-null. The result is always re-read from the cache, so if a request
        /// returns null, whatever the cache held before is returned.
        /// </summary>
        private async Task<Models.AzureAccess.AzureAccessToken> GetLocalToken(Guid studentId, string token, string container)
        {
            var tokenGetResult = azureTokenService.GetAzureAccessToken(container).Result;

            if (tokenGetResult == null ||  tokenGetResult.ExpirationDate < DateTime.UtcNow)
            {
                var azureToken = azureClient.GetAzureAccessTokenForContainer(requestProvider, container, token);

                if (azureToken != null)
                {
                    await azureTokenService.SaveAzureAccessToken(azureToken, container);
                }
            }

            return azureTokenService.GetAzureAccessToken(container).Result;
        }

        /// <summary>
        /// Downloads a single document on demand. It returns true only when online, when the
        /// document exists locally, and when handing it to the download service did not throw. It
        /// uses the learner's stored SAS dictionary without refreshing it.
        /// </summary>
        public bool DownloadDocument(Guid documentId)
        {
            NetworkAccess networkAccess = Connectivity.NetworkAccess;

            bool result = false;

            try
            {
                if (networkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    Document doc = unitOfWork.DocumentRepository.GetById(documentId);

                    if (doc != null)
                    {
                        string token = authTokenService.GetToken().Result;

                        Dictionary<Guid, string> sasTokens = azureTokenService.GetDocumentSAS(doc.StudentCaseIdGuid).Result;

                        documentDownloadService.Download(doc, token, sasTokens);
                        result = true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error downloading documents");
            }

            return result;
        }
        #endregion

        #region SyncUp

        /// <summary>
        /// True when anything local still needs uploading. Example: 0 dirty records, 2 command logs
        /// and 0 videos gives a count of 2, so it returns true.
        /// </summary>
        public bool ShouldSyncDataUp()
        {
            // Adds dirty records in the V1 repository to all stored command logs; videos are
            // counted separately below.
            var commandLogCount = V1.Bootstrap.AppSingleton.Repository.GetDirtyCount() + CommandLogService.Instance.GetAllCommandLogs().Count;
            var videosToSync = unitOfWork.VideoLogRepository.GetVideosToSync();

            return commandLogCount > 0 || videosToSync.Count > 0;
        }

        #endregion
    }
}
