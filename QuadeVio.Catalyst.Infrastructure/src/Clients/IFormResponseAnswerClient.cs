/*
 * Asynchronously fetches the answer models that belong to one form response, by its id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public interface IFormResponseAnswerClient
    {
        Task<List<Models.Read.FormResponseAnswerModel>> GetAnswersForFormResponse(Guid formResponseId);
    }
}
