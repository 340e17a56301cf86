/*
 * Fetches the steps of one student case and applies them to the SQL store, then the Realm store.
 * GetStepsAsync awaits a token, blocks on the HTTP request, times it, and logs the count and
 * elapsed time. It then runs SaveSQL and SaveRealm in that order. Each save branches per item on
 * IsDeleted: a deleted step removes the local record, and any other step is created or updated.
 * Any exception is tracked, logged and returned as false.
 */
using QuadeVio.Catalyst.Core;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class StepClient : BaseClient
    {
        private IRequestProvider requestProvider;
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;
        const string baseUrl = "/v1/selectivesyncv2/organization";

        public StepClient(IRequestProvider requestProvider,
                          IUnitOfWork unitOfWork,
                          IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        public async Task<bool> GetStepsAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                // The stopwatch covers the token fetch and the request and stops before the saves,
                // so the logged time excludes the store writes.
                var watch = new Stopwatch();
                watch.Start();

                var token = await this.authTokenService.GetToken();

                var uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/steps?updated={ticks}";

                // Blocks synchronously. GetResult rethrows the request's own exception, which the
                // catch below receives.
                var steps = requestProvider.GetAsync<System.Collections.Generic.List<StepModel>>(uri, token).GetAwaiter().GetResult();

                watch.Stop();

                // A null list throws at Count, skips both saves, and the method returns false.
                DebugLog("GetStepsAsync", uri, steps.Count, "Steps");

                this.HttpCallLog("GetStepsAsync", watch.Elapsed, organizationId, studentCaseId);

                // SQL goes first: a throw inside SaveSQL means SaveRealm runs for no step in this
                // batch.
                SaveSQL(steps);
                SaveRealm(steps);

                return true;

            }
            catch (Exception ex)
            {
                // Tracked under the method name and then logged, and false tells the caller the
                // step sync did not finish.
                this.TrackException(ex,"GetStepsAsync");

                var msg = $"Error syncing steps";
                Log.Error(ex, msg);

                return false;
            }
        }


        void SaveRealm(System.Collections.Generic.List<StepModel> steps)
        {
            if (steps == null)
                return;

            foreach (var item in steps)
            {
                if (item.IsDeleted)
                {
                    // Unlike the other Realm lookups, this one takes the Guid directly rather than
                    // a string. Deletion only happens when the step exists locally, so an unknown
                    // id is a no-op.
                    var exist = this.unitOfWork.StepRepository.Get(item.StepId);
                    if (exist != null)
                    {
                        this.unitOfWork.StepRepository.Delete(exist);
                    }
                }
                else
                {
                    // Realm gets all seven fields, including TargetId, which the SQL update leaves
                    // unchanged.
                    var savingItem = new RealmDomain.Step(
                        stepId: item.StepId,
                        targetId: item.TargetId,
                        displayOrder: item.DisplayOrder,
                        name: item.Name,
                        sd: item.SD,
                        enabled: item.Enabled,
                        isDeleted: item.IsDeleted
                    );

                    unitOfWork.StepRepository.Save(savingItem);
                }
            }
        }

        void SaveSQL(System.Collections.Generic.List<StepModel> steps)
        {
            if (steps == null)
                return;

            foreach (var item in steps)
            {
                if (item.IsDeleted)
                {
                    // SQL deletion goes by id, with no existence check in this method.
                    unitOfWork.StepRepository.Delete(item.StepId);
                }
                else
                {
                    // The existence check uses the application-wide session, while Create and
                    // Update go through the unit of work.
                    var exist = AppSingleton.Repository.Session.Get<Step>(item.StepId);

                    if (exist == null)
                    {
                        var savingItem = new Step
                        {
                            StepId = item.StepId,
                            Name = item.Name,
                            TargetId = item.TargetId,
                            DisplayOrder = item.DisplayOrder,
                            SD = item.SD,
                            Enabled = item.Enabled,
                            IsDeleted = item.IsDeleted
                        };
                        unitOfWork.StepRepository.Create(savingItem);
                    }
                    else
                    {
                        // The update copies five fields, and TargetId keeps its stored value.
                        // IsDeleted is always false here, because deleted steps took the branch
                        // above.
                        exist.Name = item.Name;
                        exist.DisplayOrder = item.DisplayOrder;
                        exist.SD = item.SD;
                        exist.Enabled = item.Enabled;
                        exist.IsDeleted = item.IsDeleted;
                        unitOfWork.StepRepository.Update(exist);
                    }
                }
            }
        }
    }
}
