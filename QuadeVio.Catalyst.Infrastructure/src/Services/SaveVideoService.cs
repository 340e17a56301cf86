/*
 * Records captured videos in a local transmission log and uploads them to Azure storage with SAS
 * strings fetched per student case, keeping each log entry's status in step. All methods share one
 * UnitOfWork, whose VideoLogRepository holds statuses, error text and timestamps, and most status
 * changes raise SyncChanged with the file name. A captured video is logged, read back by file name
 * and uploaded at once, while UploadVideoQueue retries queued entries no more than once per
 * backoff period tracked on AppSingleton. UpdateSuccess, Syncing and UpdateError are handed to the
 * Azure client's SaveVideo, and CheckVideoInProduction marks success when the file is already on
 * the server; success deletes the local file, and RemoveLogItems later drops old successful
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.RealmDomain;
using System.IO;
using QuadeVio.Catalyst.Shared;
using System.Threading;
using Serilog;
using QuadeVio.Catalyst.Infrastructure.Utilities;
using System.Linq;
using QuadeVio.Catalyst.Shared.EventHandlers;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class SaveVideoService : ISaveVideoService
    {

        private readonly IRequestProvider provider;
        private readonly IAzureClient azureClient;
        private readonly IAzureTokenService azureTokenService;
        private readonly IAuthTokenService authTokenService;

        /// <summary>
        /// Starts with a no-op handler, so raising the event with no subscribers never throws a
        /// NullReferenceException.
        /// </summary>
        public event VideoSyncActivityHandler SyncChanged = (object sender, VideoSyncArgs args) => { };

        /// <summary>
        /// One repository context per service instance, used by every method here, including the
        /// parallel callbacks in UpdateLegacyVideos.
        /// </summary>
        UnitOfWork unitOfWork = new UnitOfWork();

        public SaveVideoService(
            IAzureClient azureClient,
            IRequestProvider provider,
            IAzureTokenService azureTokenService,
            IAuthTokenService authTokenService)
        {
            this.azureClient = azureClient;
            this.provider = provider;
            this.azureTokenService = azureTokenService;
            this.authTokenService = authTokenService;
        }
        /// <summary>
        /// Uploads every entry the repository reports as needing sync, but only when CanUploadQueue
        /// allows it; otherwise it returns without touching the log.
        /// </summary>
        public async Task UploadVideoQueue()
        {
            if (!CanUploadQueue())
            {
                return;
            }

            var videoLogs = unitOfWork.VideoLogRepository.GetVideosToSync();

            videoLogs.ForEach(videoLog =>
            {
                try
                {
                    // Both the SAS lookup and the upload are waited on synchronously, so videos go
                    // up one after another; a failure is logged and the loop moves on to the next
                    // entry.
                    var sas = azureTokenService.GetVideoSAS(Guid.Parse(videoLog.StudentCaseId)).Result;
                    UploadVideo(videoLog, sas).Wait();
                }
                catch (Exception e)
                {
                    Log.Error(e, "Error uploading videos to production");
                }
            });

            await Task.CompletedTask;
        }
        /// <summary>
        /// Only the file name part of the path is stored; the upload later reads the file from the
        /// video folder through GetFilePath, not from the path given here.
        /// </summary>
        public async Task UploadCapturedVideo(Guid portalUserId, Guid studentCaseId, string path, string title)
        {
            // For example, "/tmp/cap/clip.mp4" becomes "clip.mp4", the key used for every later
            // repository lookup.
            var fileName = Path.GetFileName(path);
            AddToQueue(portalUserId, studentCaseId, fileName, title);

            // Blocks the calling thread for one second before reading the entry back.
            Thread.Sleep(1000);

            var videoLog = unitOfWork.VideoLogRepository.GetByName(fileName);
            // With no entry for this name, nothing is uploaded and the caller is not told.
            if (videoLog == null)
            {
                return;
            }

            try
            {
                var sas = azureTokenService.GetVideoSAS(studentCaseId).Result;
                await UploadVideo(videoLog, sas);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error uploading captured video to production");
            }

        }

        /// <summary>
        /// Adds a new entry with status 1 for a file name not yet logged and raises SyncChanged; a
        /// name that already exists leaves the log unchanged and raises no event.
        /// </summary>
        private void AddToQueue(Guid portalUserId, Guid studentCaseId, string fileName, string title)
        {
            var token = authTokenService.GetToken().Result;
            // The organization id must have a value: the Value access in the constructor call
            // throws InvalidOperationException when it is null.
            var organizationId = authTokenService.GetOrganizationId(token);

            if (unitOfWork.VideoLogRepository.GetByName(fileName) != null)
            {
                return;
            }

            VideoTransmissionLog transmission = new VideoTransmissionLog(
                Guid.NewGuid(),
                fileName,
                portalUserId,
                studentCaseId,
                organizationId.Value,
                1,
                title);

            unitOfWork.VideoLogRepository.Save(transmission);
            SyncChanged(this, new VideoSyncArgs(fileName));
        }

        private string GetFilePath(string fileName)
        {
            // Joins with a forward slash, e.g. "clip.mp4" gives the video folder followed by
            // "/clip.mp4".
            return Paths.VideoFolder + "/" + fileName;
        }

        /// <summary>
        /// Gives every legacy entry with no status the same status value 1 that AddToQueue assigns,
        /// raising SyncChanged for each; entries that already have a status are left alone.
        /// </summary>
        public async Task UpdateLegacyVideos()
        {
            var videoLogs = unitOfWork.VideoLogRepository.GetLegacyVideos();

            await Task.Run(() =>
            {
                Parallel.ForEach(
                    videoLogs,
                    videoLog =>
                    {
                        if (!videoLog.Status.HasValue)
                        {
                            unitOfWork.VideoLogRepository.UpdateStatus(videoLog.FileName, 1);
                            SyncChanged(this, new VideoSyncArgs(videoLog.FileName));
                        }
                    });
            });
        }

        /// <summary>
        /// Deletes successfully uploaded entries whose timestamp is more than KEEP_VIDEOS_DAYS days
        /// old; newer ones stay.
        /// </summary>
        public async Task RemoveLogItems()
        {
            var videoLogs = unitOfWork.VideoLogRepository.GetVideosByStatus((int)VideoTransmissionLog.VideoSyncStatus.SyncHardwareSuccess);

            videoLogs.ForEach(videoLog =>
            {
                if (videoLog.Status == (int)VideoTransmissionLog.VideoSyncStatus.SyncHardwareSuccess)
                {
                    // TotalDays is fractional, e.g. a timestamp 10 days and 12 hours back gives
                    // 10.5, which is compared against the limit.
                    var difference = (DateTime.UtcNow - videoLog.TimeStampUTC).TotalDays;
                    if (difference > Shared.Constants.KEEP_VIDEOS_DAYS)
                    {
                        unitOfWork.VideoLogRepository.Delete(videoLog.FileName);
                    }
                }
            });

            await Task.CompletedTask;
        }

        private void Syncing(string fileName)
        {
            unitOfWork.VideoLogRepository.UpdateStatus(fileName, (int)VideoTransmissionLog.VideoSyncStatus.SyncHardwareInProgress);
        }

        /// <summary>
        /// The status is set and the event raised before the local file is deleted, so the entry
        /// reads as successful even if the delete fails.
        /// </summary>
        private void UpdateSuccess(string fileName, string path)
        {
            unitOfWork.VideoLogRepository.UpdateStatus(fileName, (int)VideoTransmissionLog.VideoSyncStatus.SyncHardwareSuccess);
            SyncChanged(this, new VideoSyncArgs(fileName));
            Platform.FileSystem.DeleteFile(path);
        }

        /// <summary>
        /// Checks each of this user's entries that has a status against the server and marks it
        /// successful, deleting the local copy, when the file is already there.
        /// </summary>
        public async Task CheckVideoInProduction(Guid portalUserId, Guid organizationId)
        {
            var videoLogs = unitOfWork.VideoLogRepository.GetVideos(organizationId, portalUserId);

            List<Guid> studentCaseIds = new List<Guid>();

            // Collects the distinct case ids; the list only decides whether there is anything to
            // check.
            foreach (var log in videoLogs)
            {
                if (!studentCaseIds.Contains(Guid.Parse(log.StudentCaseId)))
                {
                    studentCaseIds.Add(Guid.Parse(log.StudentCaseId));
                }
            }

            if (studentCaseIds.Count < 1)
            {
                await Task.CompletedTask; return;
            }

            // The log is queried again rather than reusing videoLogs; each entry gets its own try
            // so one failure does not stop the rest.
            unitOfWork.VideoLogRepository.GetVideos(organizationId, portalUserId).ForEach(log =>
            {
                if (log.Status.HasValue)
                {
                    try
                    {
                        var sas = azureTokenService.GetVideoSAS(Guid.Parse(log.StudentCaseId)).Result;

                        // Only the first SAS value is used; an empty dictionary gives a default
                        // pair whose Value is null.
                        var checkinProduction = azureClient.IsFileOnServer(log.FileName, sas.FirstOrDefault().Value);

                        if (checkinProduction)
                        {
                            var fileName = log.FileName;
                            var path = GetFilePath(fileName);
                            UpdateSuccess(fileName, path);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Error checking file is in production, to update sucess status.");
                    }
                }
            });
        }

        /// <summary>
        /// Uploads one entry unless it is already successful; with no connectivity the entry is
        /// marked failed instead of uploaded.
        /// </summary>
        private async Task UploadVideo(VideoTransmissionLog videoLog, Dictionary<Guid, string> SAS)
        {
            // Reachability of a fixed public URL is the test for an internet connection.
            if (ConnectionChecker.CanConnectToUrl("https://www.google.com"))
            {
                if (videoLog.Status.HasValue &&
                    videoLog.Status.Value == (int)VideoTransmissionLog.VideoSyncStatus.SyncHardwareSuccess)
                {
                    return;
                }

                var caseId = videoLog.StudentCaseId;
                var org = videoLog.OrganizationId;
                var fileName = videoLog.FileName;

                try
                {
                    var path = GetFilePath(fileName);

                    // The event and the three status methods are passed in as delegates, so status
                    // changes during the upload come from SaveVideo.
                    await azureClient.SaveVideo(
                        Guid.Parse(org),
                        Guid.Parse(caseId),
                        fileName,
                        path,
                        SAS.FirstOrDefault().Value,
                        SyncChanged,
                        UpdateSuccess,
                        Syncing,
                        UpdateError);
                }
                catch (Exception e)
                {
                    // Exceptions from SaveVideo are only logged here; the entry's status is not
                    // changed in this catch.
                    Log.Error(e, "Error Uploading Video");
                }
            }
            else
            {
                UpdateError(videoLog.FileName, "No internet connection");
            }
        }

        /// <summary>
        /// Marks the entry failed, stores the description as its error, then raises SyncChanged.
        /// </summary>
        private void UpdateError(string fileName, string description)
        {
            unitOfWork.VideoLogRepository.UpdateStatus(fileName, (int)VideoTransmissionLog.VideoSyncStatus.SyncHardwareFailed);
            unitOfWork.VideoLogRepository.UpdateError(fileName, description);
            SyncChanged(this, new VideoSyncArgs(fileName));
        }

        /// <summary>
        /// Returns true, and records the current time, only on the first call or once more than
        /// BACKOFF_PERIOD minutes have passed since the last recorded check; a refused call leaves
        /// the timestamp unchanged.
        /// </summary>
        private bool CanUploadQueue()
        {
            var lastSync = AppSingleton.Instance.LastSyncCheck;
            if (lastSync != null)
            {
                // For example, a last check at 10:00 and now 10:07:30 gives 7.5 minutes.
                var difference = (DateTime.UtcNow - lastSync.Value).TotalMinutes;
                if (difference > Constants.BACKOFF_PERIOD)
                {
                    AppSingleton.Instance.LastSyncCheck = DateTime.UtcNow;
                    return true;
                }

                return false;
            }
            else
            {
                AppSingleton.Instance.LastSyncCheck = DateTime.UtcNow;
                return true;
            }
        }
    }
}
