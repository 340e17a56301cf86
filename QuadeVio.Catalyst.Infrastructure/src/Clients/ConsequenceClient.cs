/*
 * Pulls one student's behavior consequences changed since a tick value and mirrors them locally.
 * GetConsequencesAsync awaits a token, fetches the list, logs timing and passes the list to
 * SaveSQL. It returns true on completion and false, after logging, on any exception. SaveSQL
 * deletes flagged records and creates or updates the rest by Id, looking rows up through
 * AppSingleton.Repository.Session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class ConsequenceClient : BaseClient
    {
        private IAuthTokenService authTokenService;
        private IRequestProvider requestProvider;
        /// <summary>
        /// Hides BaseClient's unitOfWork field; the constructor assigns the same instance to both.
        /// </summary>
        private IUnitOfWork unitOfWork;
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public ConsequenceClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// The stopwatch spans the token fetch and the request, and HttpCallLog writes a log only
        /// if that total exceeds 20 seconds.
        /// </summary>
        public async Task<bool> GetConsequencesAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                var watch = new Stopwatch();
                watch.Start();
                var token = await authTokenService.GetToken();
                string url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/behaviorconsequences?updated={ticks}";
                var consequences = requestProvider.GetAsync<List<ConsequenceModel>>(url, token).GetAwaiter().GetResult();
                watch.Stop();

                DebugLog("GetConsequencesAsync", url, consequences.Count, "Consequences");
                HttpCallLog("GetConsequencesAsync", watch.Elapsed, organizationId, studentCaseId);

                SaveSQL(consequences);
                return true;
            }
            catch (Exception ex)
            {
                // A failure is logged through TrackException and again directly, then reported
                // only as false.
                TrackException(ex, "GetConsequencesAsync");
                var log = "Error syncing consequences";
                Log.Error(ex, log);
                return false;
            }
        }

        /// <summary>
        /// Processes records in list order, so if one Id appears twice the later entry decides the
        /// final state. Null input does nothing.
        /// </summary>
        private void SaveSQL(List<ConsequenceModel> consequences)
        {
            if (consequences == null)
            {
                return;
            }

            foreach (ConsequenceModel consequence in consequences)
            {
                if (consequence.IsDeleted)
                {
                    unitOfWork.ConsequenceRepository.Delete(consequence.Id);
                    continue;
                }

                // The lookup goes through the app-wide session, while creates and updates go
                // through ConsequenceRepository.
                var currConsequence = AppSingleton.Repository.Session.Get<QuadeVio.Catalyst.Domain.Consequence>(consequence.Id);
                if (currConsequence == null)
                {
                    var newConsequence = new QuadeVio.Catalyst.Domain.Consequence
                    {
                        Id = consequence.Id,
                        StudentCaseId = consequence.StudentCaseId,
                        Name = consequence.Name,
                        Definition = consequence.Definition,
                        IsDeleted = consequence.IsDeleted,
                        Archived = consequence.Archived,
                    };
                    unitOfWork.ConsequenceRepository.Create(newConsequence);
                }
                else
                {
                    // Name, Definition, Archived and IsDeleted are refreshed; Id and StudentCaseId
                    // keep their stored values.
                    currConsequence.Name = consequence.Name;
                    currConsequence.Definition = consequence.Definition;
                    currConsequence.Archived = consequence.Archived;
                    currConsequence.IsDeleted = consequence.IsDeleted;

                    unitOfWork.ConsequenceRepository.Update(currConsequence);
                }
            }
        }
    }
}
