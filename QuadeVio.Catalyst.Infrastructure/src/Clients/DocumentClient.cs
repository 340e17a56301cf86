/*
 * Pulls one student's document records changed since a tick value and stores them locally.
 * GetDocumentsAsync awaits a token, fetches the list, logs timing and hands the list to SaveRealm;
 * on any exception it logs and returns false. Unlike the other clients, SaveRealm does not choose
 * between create and update itself: it builds a full Document for each live record and leaves that
 * choice to DocumentRepository.Save. Only the record fields are stored; no file contents are
 * fetched.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Shared;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class DocumentClient : BaseClient
    {
        private IAuthTokenService authTokenService;
        private IRequestProvider requestProvider;
        /// <summary>
        /// Hides BaseClient's unitOfWork field; both are set to the same instance.
        /// </summary>
        private IUnitOfWork unitOfWork;
        const string baseUrl = "/v1/selectivesyncv2/organization";

        public DocumentClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// ticks becomes the updated query value. The measured time runs from before the token
        /// fetch to after the request, and HttpCallLog logs it only past 20 seconds.
        /// </summary>
        public async Task<bool> GetDocumentsAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                var watch = new Stopwatch();
                watch.Start();

                var token = await authTokenService.GetToken();
                string url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/documents?updated={ticks}";

                var documents = requestProvider.GetAsync<List<DocumentModel>>(url, token).GetAwaiter().GetResult();

                watch.Stop();

                DebugLog("GetDocumentsAsync", url, documents.Count, "Documents");
                HttpCallLog("GetDocumentsAsync", watch.Elapsed, organizationId, studentCaseId);

                SaveRealm(documents);
                return true;
            }
            catch (Exception ex)
            {
                TrackException(ex, "GetDocumentsAsync");
                var log = "Error syncing documents";
                Log.Error(ex, log);
                return false;
            }
        }

        /// <summary>
        /// Null input does nothing; records are handled in list order.
        /// </summary>
        private void SaveRealm(List<DocumentModel> documents)
        {
            if (documents == null)
            {
                return;
            }

            foreach (DocumentModel doc in documents)
            {
                if (doc.IsDeleted)
                {
                    // Deletion needs the stored object, so it is looked up first; an Id with no
                    // local row is ignored.
                    var documentToDelete = unitOfWork.DocumentRepository.GetById(doc.DocumentId);
                    if (documentToDelete != null)
                    {
                        unitOfWork.DocumentRepository.Delete(documentToDelete);
                    }

                    continue;
                }

                // Every constructor argument comes from the server record, including
                // LatestVersionDownloaded, so nothing from a stored copy is carried into the new
                // object.
                var document = new Document(
                    doc.DocumentId,
                    doc.ParentId,
                    doc.StudentCaseId,
                    doc.Name,
                    doc.Description,
                    doc.CreatedBy,
                    doc.CreatedDate,
                    doc.CheckedOutBy,
                    doc.IsDeleted,
                    doc.DateLastUpdated,
                    doc.LatestVersionDownloaded,
                    doc.IsFolder,
                    doc.SendToDevice);

                // Save receives a new object even when one with this DocumentId is already stored;
                // how that case is handled depends on DocumentRepository.Save.
                unitOfWork.DocumentRepository.Save(document);
            }
        }
    }
}
