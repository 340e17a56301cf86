/*
 * Fetches the session group assignments of one student case and applies them to the SQL store and
 * then the Realm store. GetSessionGroupAssignmentAsync awaits an auth token, blocks on the HTTP
 * request, times the fetch, and logs the item count and timing. It then runs SaveSQL before
 * SaveRealm. Both saves return early on a null list and branch on each item's IsDeleted flag: a
 * deleted item removes the record, and any other item is created or updated. A failure anywhere is
 * tracked, logged and returned as false.
 */
using QuadeVio.Catalyst.Core;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class SessionGroupAssignmentClient : BaseClient
    {
        private IRequestProvider requestProvider;
        private IAuthTokenService authTokenService;
        private IUnitOfWork unitOfWork;

        const string baseUrl = "/v1/selectivesyncv2/organization";

        public  SessionGroupAssignmentClient(IRequestProvider requestProvider,
                                             IUnitOfWork unitOfWork,
                                             IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        public async Task<bool> GetSessionGroupAssignmentAsync(Guid organizationId,
                                                               Guid studentCaseId,
                                                               long ticks)
        {
            try
            {
                // The timer covers only the token fetch and the request. It stops before logging
                // and saving, so the time handed to HttpCallLog leaves out the store writes.
                var watch = new Stopwatch();
                watch.Start();

                var token = await this.authTokenService.GetToken();

                var uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/sessiongroupassignments?updated={ticks}";

                // GetAwaiter().GetResult() blocks this thread and rethrows the request's own
                // exception rather than an AggregateException, so the catch sees the original
                // error.
                var items = requestProvider.GetAsync<System.Collections.Generic.List<SessionGroupAssignmentModel>>(uri, token).GetAwaiter().GetResult();

                watch.Stop();

                DebugLog("GetSessionGroupAssignmentAsync", uri, items.Count, "Session Group Assignment");

                HttpCallLog("GetSessionGroupAssignmentAsync", watch.Elapsed, organizationId, studentCaseId);

                // SQL is written first: an exception there leaves the whole batch unwritten in
                // Realm, and the caller gets false.
                SaveSQL(items);
                SaveRealm(items);

                return true;

            }
            catch (Exception ex)
            {
                // The exception is tracked under the method name and then logged. The false result
                // only tells the caller that the sync did not finish.
                this.TrackException(ex,"GetSessionGroupAssignmentAsync");

                var msg = "Error syncing session group assignments";
                Log.Error(ex, msg);

                return false;
            }
        }

        void SaveRealm(System.Collections.Generic.List<SessionGroupAssignmentModel> groups)
        {
            if (groups == null)
                return;

            foreach (var item in groups)
            {
                // Realm lookups key on the string form of the Guid.
                var id = item.SessionGroupAssignmentId.ToString();

                if (item.IsDeleted)
                {
                    // The record is looked up before deletion, so an id that was never stored
                    // locally is skipped rather than passed to Delete.
                    var exist = unitOfWork.SessionGroupAssignmentRepository.GetById(id);
                    if (exist != null)
                    {
                        unitOfWork.SessionGroupAssignmentRepository.Delete(exist);
                    }
                }
                else
                {
                    // Realm receives every field from the server, including TargetId, which the
                    // SQL update leaves unchanged.
                    var savingItem = new RealmDomain.SessionGroupAssignment(
                        sessionGroupAssignmentId: item.SessionGroupAssignmentId,
                        sessionGroupId: item.SessionGroupId,
                        targetId: item.TargetId,
                        orderNumber: item.OrderNumber,
                        isDeleted: item.IsDeleted
                    );

                    unitOfWork.SessionGroupAssignmentRepository.Save(savingItem);
                }
            }
        }

        void SaveSQL(System.Collections.Generic.List<SessionGroupAssignmentModel> groups)
        {
            if (groups == null)
                return;

            foreach (var item in groups)
            {
                if (item.IsDeleted)
                {
                    // SQL deletion goes to the repository by id, with no existence check in this
                    // method.
                    unitOfWork.SessionGroupAssignmentRepository.Delete(item.SessionGroupAssignmentId);
                }
                else
                {
                    // The existence check uses the application-wide session, while Create and
                    // Update go through the unit of work.
                    var exist = AppSingleton.Repository.Session.Get<Domain.SessionGroupAssignment>(item.SessionGroupAssignmentId);

                    if (exist == null)
                    {
                        var savingItem = new Domain.SessionGroupAssignment
                        {
                            SessionGroupAssignmentId = item.SessionGroupAssignmentId,
                            SessionGroupId = item.SessionGroupId,
                            TargetId = item.TargetId,
                            OrderNumber = item.OrderNumber,
                            IsDeleted = item.IsDeleted
                        };
                        unitOfWork.SessionGroupAssignmentRepository.Create(savingItem);
                    }
                    else
                    {
                        // Order, flag and group are refreshed, and TargetId keeps its stored
                        // value. Deleted items took the other branch, so IsDeleted is always false
                        // here.
                        exist.OrderNumber = item.OrderNumber;
                        exist.IsDeleted = item.IsDeleted;
                        exist.SessionGroupId = item.SessionGroupId;
                        unitOfWork.SessionGroupAssignmentRepository.Update(exist);
                    }
                }
            }
        }
    }
}
