/*
 * Pulls one student's behavior definitions changed since a given tick value from the
 * selective-sync API and mirrors them into the local store. GetBehaviorAsync gets a token from
 * IAuthTokenService, fetches the list and logs timing through the BaseClient helpers. It then
 * hands the list to SaveSQL, which deletes, creates or updates each record by Id. The result is
 * true only when every step finished without throwing.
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
    public class BehaviorClient : BaseClient
    {
        private IRequestProvider requestProvider;
        /// <summary>
        /// Hides BaseClient's protected unitOfWork; the constructor sets both to the same instance,
        /// so either one reaches the same repositories.
        /// </summary>
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;
        const string baseUrl = "/v1/selectivesyncv2/organization";

        public BehaviorClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// ticks is sent unchanged as the updated query value. The stopwatch covers both the token
        /// fetch and the request, and that total is what HttpCallLog compares with its 20-second
        /// threshold.
        /// </summary>
        public async Task<bool> GetBehaviorAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                var watch = new Stopwatch();
                watch.Start();
                var token = await authTokenService.GetToken();
                string url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/behaviors?updated={ticks}";
                var behaviors = requestProvider.GetAsync<List<BehaviorModel>>(url, token).GetAwaiter().GetResult();
                watch.Stop();

                DebugLog("GetBehaviorAsync", url, behaviors.Count, "Behaviors");
                HttpCallLog("GetBehaviorAsync", watch.Elapsed, organizationId, studentCaseId);

                SaveSQL(behaviors);

                return true;
            }
            catch (Exception ex)
            {
                // A failure is logged twice, once through TrackException and once directly, and
                // reaches the caller only as false.
                TrackException(ex, "GetBehaviorAsync");
                var log = "Error syncing behaviors";
                Log.Error(ex, log);
                return false;
            }
        }

        /// <summary>
        /// Applies server records one at a time in list order. Deleted ones are removed by Id and
        /// skipped; the others are created when no local row has that Id and copied onto the
        /// existing row otherwise. A null list does nothing.
        /// </summary>
        private void SaveSQL(List<BehaviorModel> behaviors)
        {
            if (behaviors == null)
            {
                return;
            }

            foreach (BehaviorModel behavior in behaviors)
            {
                if (behavior.IsDeleted)
                {
                    unitOfWork.BehaviorRepository.Delete(behavior.Id);
                    continue;
                }

                var currBehavior = unitOfWork.BehaviorRepository.Get(behavior.Id);
                if (currBehavior == null)
                {
                    var newBehavior = new QuadeVio.Catalyst.Domain.Behavior
                    {
                        Id = behavior.Id,
                        StudentCaseId = behavior.StudentCaseId,
                        Name = behavior.Name,
                        DataType = behavior.DataType,
                        Definition = behavior.Definition,
                        IsDeleted = behavior.IsDeleted,
                        Archived = behavior.Archived,
                        FrequencySortOrder = behavior.FrequencySortOrder,
                    };
                    unitOfWork.BehaviorRepository.Create(newBehavior);
                }
                else
                {
                    // Id and StudentCaseId are set only on creation; an update leaves them as
                    // stored.
                    currBehavior.Name = behavior.Name;
                    currBehavior.DataType = behavior.DataType;
                    currBehavior.Definition = behavior.Definition;
                    // IsDeleted is always false here, because deleted records were handled at the
                    // top of the loop.
                    currBehavior.IsDeleted = behavior.IsDeleted;
                    currBehavior.Archived = behavior.Archived;
                    currBehavior.FrequencySortOrder = behavior.FrequencySortOrder;
                    unitOfWork.BehaviorRepository.Update(currBehavior);
                }
            }
        }
    }
}
