/*
 * Moves files between the device and Azure Blob Storage containers addressed by shared access
 * signature URIs, and asks the app's API for those signatures. The two token methods post to or
 * get from GlobalSetting.Instance.ApiEndPointUrl through a caller-supplied IRequestProvider. The
 * SAS strings they return are what DownloadDocument, IsFileOnServer and SaveVideo turn into a
 * CloudBlobContainer. Failures are reported by return value or callback rather than thrown: false,
 * a possibly empty dictionary, null, or the updateError callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Models.AzureAccess;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Shared.EventHandlers;
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class AzureClient : IAzureClient
    {
        /// <summary>
        /// Path with a trailing slash, used as-is by GetSASForContainer for its POST.
        /// </summary>
        private string baseUrl = "/v1/azureAccess/";
        /// <summary>
        /// Same path without the trailing slash, so GetAzureAccessTokenForContainer can append its
        /// ?container= query directly.
        /// </summary>
        private string newBaseUrl = "/v1/azureAccess";

        /// <summary>
        /// Fetches one document's blob into the local documents folder and returns true when the
        /// file is, or already was, on disk, and false on any failure. The local file is named from
        /// documentId and the blob from documentIdGuid, both with documentName's extension. Folders
        /// return true without touching disk or network.
        /// </summary>
        public async Task<bool> DownloadDocument(string documentName, string documentId, Guid documentIdGuid, bool isFolder, string SAS)
        {
            if (string.IsNullOrEmpty(SAS))
            {
                return false;
            }

            // The 15-second clock starts here, so time spent on the existence check counts against
            // it, though only the download call is given the token.
            const int downloadCancelTimeout = 15000;
            var token = new CancellationTokenSource();
            token.CancelAfter(downloadCancelTimeout);

            try
            {
                string extension = Path.GetExtension(documentName);
                string filePath = Path.Combine(Paths.Documents, documentId + extension);
                if (isFolder)
                {
                    return true;
                }

                // Blob name is the GUID in "N" format (32 hex digits, no hyphens) plus the
                // extension, so "report.pdf" gives 32 hex digits followed by ".pdf".
                string storageId = documentIdGuid.ToString("N") + extension;

                // If no directory exists at filePath, Paths.Documents is created so File.OpenWrite
                // below has a parent folder.
                bool directoryExists = Platform.FileSystem.DirectoryExists(filePath);
                if (!directoryExists)
                {
                    Platform.FileSystem.CreateDirectory(Paths.Documents);
                }

                // Files already exist - download unnecessary
                if (File.Exists(filePath))
                {
                    return true;
                }

                // The SAS string is taken as a full container URI; a malformed one makes new Uri
                // throw, which the outer catch turns into false.
                var container = new CloudBlobContainer(new Uri(SAS));
                var blockBlob = container.GetBlockBlobReference(storageId);
                if (!await blockBlob.ExistsAsync())
                {
                    // Thrown only to reach the outer catch, so a missing blob yields false with no
                    // local file created.
                    throw new StorageException(string.Format("{0} does not exist in container available at {1}", storageId, container.Uri));
                }

                try
                {
                    // The file cannot exist yet at this point because of the check above, so
                    // OpenWrite starts from an empty file.
                    using (var fsStream = File.OpenWrite(filePath))
                    {
                        await blockBlob.DownloadToStreamAsync(fsStream, null, null, null, token.Token);
                        // Re-checks the deadline after the transfer, so a download finishing after
                        // 15 seconds still counts as a failure and its file is removed below.
                        if (token.IsCancellationRequested)
                        {
                            token.Token.ThrowIfCancellationRequested();
                        }
                    }
                }
                catch
                {
                    // Removes the partial file so the File.Exists shortcut above does not treat it
                    // as complete on the next call; the rethrow lands in the outer catch.
                    File.Delete(filePath);
                    throw;
                }

                return true;
            }
            catch (Exception)
            {
                // Every failure, including the rethrow above, ends here as false with nothing
                // logged.
                return false;
            }
            finally
            {
                token.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when the named blob exists in the SAS container. Any exception,
        /// including one from a null or unparseable SAS, also yields false, so false does not
        /// distinguish a missing blob from an unreachable one.
        /// </summary>
        public bool IsFileOnServer(string fileName, string SAS)
        {
            try
            {
                var container = new CloudBlobContainer(new Uri(SAS));
                var blockBlob = container.GetBlockBlobReference(fileName);

                blockBlob.StreamMinimumReadSizeInBytes = 256 * 1024;
                return blockBlob.ExistsAsync().Result;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Posts the student IDs and container name to the API and maps each returned token's
        /// StudentId to its SharedAccessSignature; errors are logged, not thrown.
        /// </summary>
        public async Task<Dictionary<Guid, string>> GetSASForContainer(IRequestProvider provider, Guid[] studentIds, string containerName, string authToken)
        {
            // Using dictionary to support fast lookup later.
            Dictionary<Guid, string> sasList = new Dictionary<Guid, string>();
            string uri = GlobalSetting.Instance.ApiEndPointUrl + baseUrl;
            var azureAccess = new AzureAccessModel { Students = studentIds.ToList(), Container = containerName };
            try
            {
                var azureResponse = await provider.PostAsync<AzureAccessResponseModel>(uri, azureAccess, authToken, string.Empty);
                // A duplicate StudentId makes Add throw, and the entries added before it stay, so
                // the caller can receive a partial dictionary. A null Tokens list leaves it empty.
                azureResponse.Tokens.ForEach(x => sasList.Add(x.StudentId, x.SharedAccessSignature));
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Error getting SAS response from API");
            }

            return sasList;
        }

        /// <summary>
        /// Synchronous GET of one access token for the container, with the name appended to the
        /// query as given. Returns null after logging if the request throws.
        /// </summary>
        public AzureAccessToken GetAzureAccessTokenForContainer(IRequestProvider provider, string containerName, string authToken)
        {
            AzureAccessToken azureAccessToken = null;
            var uri = GlobalSetting.Instance.ApiEndPointUrl + newBaseUrl + "?container=" + containerName;

            try
            {
                azureAccessToken = provider.GetAsync<AzureAccessToken>(uri, authToken).GetAwaiter().GetResult();
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Error getting azureAccessToken");
            }
            return azureAccessToken;
        }

        /// <summary>
        /// Uploads the file at path as blob fileName unless it is already there. Progress goes
        /// through the callbacks: syncing and syncChanged first, then updateSuccess(fileName, path)
        /// once the blob is confirmed present, or updateError(fileName, message) on any exception.
        /// </summary>
        public async Task SaveVideo(Guid organizationId, Guid studentCaseId, string fileName, string path, string SAS, VideoSyncActivityHandler syncChanged, Action<string, string> updateSuccess, Action<string> syncing, Action<string, string> updateError)
        {
            try
            {
                syncing?.Invoke(fileName);
                syncChanged?.Invoke(this, new VideoSyncArgs(fileName));

                var container = new CloudBlobContainer(new Uri(SAS));
                CloudBlockBlob blockBlob = container.GetBlockBlobReference(fileName);

                blockBlob.StreamMinimumReadSizeInBytes = 256 * 1024;

                // An existing blob counts as success without an upload, so re-running after a
                // completed upload does not send the file again.
                if (container.GetBlockBlobReference(fileName).ExistsAsync().Result)
                {
                    updateSuccess?.Invoke(fileName, path);
                    return;
                }

                // The if-not-exists condition makes the upload fail rather than overwrite if the
                // blob appears after the check above, and that failure goes to updateError. Files
                // over 1 MB go up in blocks on one thread, with a single retry on a 2-second
                // backoff base.
                await blockBlob.UploadFromFileAsync(path, AccessCondition.GenerateIfNotExistsCondition(),
                    new BlobRequestOptions
                    {
                        SingleBlobUploadThresholdInBytes = 1024 * 1024,
                        ParallelOperationThreadCount = 1,
                        RetryPolicy = new Microsoft.Azure.Storage.RetryPolicies.ExponentialRetry(TimeSpan.FromSeconds(2), 1),
                    }, new OperationContext());

                // Success is reported only if the blob is found after upload; otherwise neither
                // updateSuccess nor updateError is invoked.
                if (container.GetBlockBlobReference(fileName).ExistsAsync().Result)
                {
                    updateSuccess?.Invoke(fileName, path);
                }
            }
            catch (Exception exception)
            {
                // The same message is logged and passed to updateError, so the callback also
                // receives the organization and student IDs.
                var LogString = $"Exception {exception.GetType()} when syncing from remote:\n{exception.Message}";
                LogString += $"Organization: {organizationId} Student: {studentCaseId}";
                Log.Error(exception, LogString);
                updateError?.Invoke(fileName, LogString);
            }
        }
    }
}
