using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Models.AzureAccess;
using QuadeVio.Catalyst.Shared.EventHandlers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public interface IAzureClient
    {
        /// <summary>
        /// Downloads the selected document from Azure into the Document folder
        /// </summary>
        /// <returns><c>true</c>, if document was downloaded, <c>false</c> otherwise.</returns>
        /// <param name="documentName">Document name.</param>
        /// <param name="documentId">Document identifier.</param>
        /// <param name="documentIdGuid">Document id guid.</param>
        /// <param name="isFolder">If set to <c>true</c> is folder.</param>
        /// <param name="SAS">SAS.</param>
        Task<bool> DownloadDocument(string documentName, string documentId, Guid documentIdGuid, bool isFolder, string SAS);


        /// <summary>
        /// Gets Azures a access token.
        /// </summary>
        /// <returns>The azure access token for container.</returns>
        /// <param name="containerName">Container name.</param>
        /// <param name="authToken">Authentication token.</param>
        AzureAccessToken GetAzureAccessTokenForContainer(IRequestProvider provider,
           string containerName, string authToken);

        Task<Dictionary<Guid, string>> GetSASForContainer(IRequestProvider provider, Guid[] studentIds, string containerName, string authToken);

        /// <summary>
        /// Determines if file is on Server.
        /// </summary>
        /// <returns><c>true</c> if is file on server; otherwise, <c>false</c>.</returns>
        /// <param name="fileName">File name.</param>
        /// <param name="SAS">SAS.</param>
        bool IsFileOnServer(string fileName, string SAS);

        /// <summary>
        /// Saves the video.
        /// </summary>
        /// <param name="organizationId">Organization identifier.</param>
        /// <param name="studentCaseId">Student case identifier.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="path">Path.</param>
        /// <param name="SAS">SAS.</param>
        /// <param name="syncChanged">Sync changed.</param>
        /// <param name="updateSuccess">Update success.</param>
        /// <param name="syncing">Syncing.</param>
        /// <param name="updateError">Update error.</param>
        Task SaveVideo(Guid organizationId, Guid studentCaseId, string fileName, string path, string SAS,
                                VideoSyncActivityHandler syncChanged,
                                  Action<string, string> updateSuccess,
                                  Action<string> syncing,
                                  Action<string, string> updateError);

    }
}
