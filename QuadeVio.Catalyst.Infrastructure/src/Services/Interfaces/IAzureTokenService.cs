/*
 * Contract for storing, reading and removing SAS strings per student case, with documents and
 * videos kept in separate maps keyed by Guid. It also caches one AzureAccessToken per container
 * name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Models.AzureAccess;

namespace QuadeVio.Catalyst.Infrastructure.Services.Interfaces
{
    public interface IAzureTokenService
    {
        /// <summary>
        /// Saves the whole Guid-to-SAS map for the case at once and reports the outcome as a bool.
        /// </summary>
        Task<bool> SaveDocumentSAS(Guid studentCaseId, Dictionary<Guid, string> SAS);

        Task<Dictionary<Guid, string>> GetDocumentSAS(Guid studentCaseId);

        Task<Dictionary<Guid, string>> GetVideoSAS(Guid studentCaseId);

        Task RemoveDocumentSAS(Guid studentCaseId);

        Task<bool> SaveVideoSAS(Guid studentCaseId, Dictionary<Guid, string> SAS);

        Task RemoveVideoSAS(Guid studentCaseId);

        Task<AzureAccessToken> GetAzureAccessToken(string container);

        Task<bool> SaveAzureAccessToken(AzureAccessToken azureAccessToken, string container);
    }
}
