/*
 * Asynchronously fetches the form responses recorded for one form and one student case.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Models.Read;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IFormResponseClient
    {
        Task<List<FormResponseModel>> GetFormResponses(Guid formId, Guid studentCaseId);
    }
}
