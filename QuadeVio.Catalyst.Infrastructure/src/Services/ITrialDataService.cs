/*
 * Contract for fetching new remote trial data for one student case in an organization, returning a
 * bool.
 */
using System;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
   public interface ITrialDataService
   {
        Task<bool> GetNewRemoteTrialData(Guid organizationId, Guid studentCaseId);
   }
}
