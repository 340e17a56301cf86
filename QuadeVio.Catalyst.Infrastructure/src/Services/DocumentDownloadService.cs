/*
 * Downloads one case document through the Azure client and records success in the document
 * repository. Download runs synchronously. It checks internet reach, then blocks on the
 * asynchronous client call. It leaves the reach check in CanConnectToInternet and the outcome in
 * IsDownloaded for the caller to read afterwards. Both live in instance state, so each call
 * overwrites the previous call's values.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Utilities;
using QuadeVio.Catalyst.Models;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Document = QuadeVio.Catalyst.RealmDomain.Document;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class DocumentDownloadService : IDocumentDownloadService
    {
        #region Fields
        private bool canConnect;
        private bool isDownloaded;
        private IIdentityService identityService;
        private IAuthTokenService authTokenService;
        private IUnitOfWork unitOfWork;
        private IAzureClient azureClient;
        private IRequestProvider provider;
        #endregion

        #region Constructor
        public DocumentDownloadService(IIdentityService identityService, IAuthTokenService authTokenService, IUnitOfWork unitOfWork, IRequestProvider provider, IAzureClient azureClient)
        {
            this.identityService = identityService;
            this.authTokenService = authTokenService;
            this.azureClient = azureClient;
            this.unitOfWork = unitOfWork;
            this.provider = provider;
        }
        #endregion

        #region Methods
        public bool CanConnectToInternet { get => canConnect; set => canConnect = value; }

        public bool IsDownloaded { get => isDownloaded; set => isDownloaded = value; }

        /// <summary>
        /// The SAS map is indexed by the document's student case id, so it must contain that case.
        /// A missing key, a null map or a failed download all end with IsDownloaded false, through
        /// the catch.
        /// </summary>
        public void Download(Document document, string authToken, Dictionary<Guid, string> SASToken)
        {
            // A fixed public URL serves as the reachability check; when it fails the method
            // returns with IsDownloaded already reset to false and logs nothing.
            CanConnectToInternet = ConnectionChecker.CanConnectToUrl("https://www.google.com");
            this.IsDownloaded = false;
            if (!CanConnectToInternet)
            { return; }

            try
            {
                var studentCaseIdGuid = document.StudentCaseIdGuid;
                var name = document.Name;
                var isFolder = document.IsFolder;
                var documentId = document.DocumentId;
                var documentIdGuid = document.DocumentIdGuid;
            
                // The empty-token and empty-map checks only log and the download is still
                // attempted; authToken is not passed to the client, and an empty map then fails at
                // the index lookup.
                if (string.IsNullOrEmpty(authToken))
                {
                    Log.Error("Failed to download document. Token is empty");
                }

                if(SASToken.Count == 0)
                {
                    Log.Error("Failed to download document. No SAS token is provided.");
                }

                // Task.Run moves the asynchronous download to the thread pool and .Result blocks
                // the calling thread until it finishes; a failure inside arrives as an
                // AggregateException, which the catch below handles.
                var result = Task.Run(async () =>
                { return await azureClient.DownloadDocument(name, documentId, documentIdGuid, isFolder, SASToken[studentCaseIdGuid]); }).Result;

                this.IsDownloaded = result;

                if (IsDownloaded)
                {
                    // Only a download that returned true is marked in the repository, so a failed
                    // one never changes the document's stored state.
                    unitOfWork.DocumentRepository.MarkDocumentAsDownloaded(documentIdGuid);
                }

            }
            catch (Exception ex)
            {
                this.IsDownloaded = false;
                Log.Error(ex, "Failed to download document");
            }
        }
        #endregion
    }
}
