/*
 * Fetches the session groups of one student case and writes them to the SQL store, then to the
 * Realm store. GetSessionGroupsAsync awaits a token, blocks on the request, stops its timer before
 * any writes, and logs the count and elapsed time. It then calls SaveSQL and SaveRealm in that
 * order. Each save walks the list once per item: a deleted group removes the record, and any other
 * group is saved with its full schedule and session settings. Any exception is tracked, logged and
 * reported as false.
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
    public class SessionGroupClient : BaseClient
    {
        private IRequestProvider requestProvider;
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;

        const string baseUrl = "/v1/selectivesyncv2/organization";

        public SessionGroupClient(IRequestProvider requestProvider,
                                  IUnitOfWork unitOfWork,
                                  IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        public async Task<bool> GetSessionGroupsAsync(Guid organizationId,
                                                      Guid studentCaseId,
                                                      long ticks)
        {
            try
            {
                // The elapsed time covers the token fetch and the HTTP request only, not the two
                // saves below.
                var watch = new Stopwatch();
                watch.Start();

                var token = await this.authTokenService.GetToken();

                var uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/sessiongroups?updated={ticks}";

                // Blocks synchronously inside the async method. The request's exception surfaces
                // unwrapped here and is handled by the catch.
                var items = requestProvider.GetAsync<System.Collections.Generic.List<SessionGroupModel>>(uri, token).GetAwaiter().GetResult();

                watch.Stop();

                // A null list throws at Count before either save and is reported as false.
                DebugLog("GetSessionGroupsAsync", uri, items.Count, "Groups");

                HttpCallLog("GetSessionGroupsAsync", watch.Elapsed, organizationId, studentCaseId);

                // If SaveSQL throws on some item, the earlier SQL writes remain but Realm gets
                // none of the batch.
                SaveSQL(items);
                SaveRealm(items);

                return true;

            } catch(Exception ex)
            {
                // Tracked under the method name before logging, and false is returned so the
                // caller knows this entity type failed to sync.
                this.TrackException(ex, "GetSessionGroupsAsync");

                var msg = $"Error syncing session group";
                Log.Error(ex, msg);

                return false;
            }
        }

        void SaveRealm(System.Collections.Generic.List<SessionGroupModel> groups)
        {
            if (groups == null)
                return;

            foreach (var item in groups)
            {
                // The Realm repository looks records up by the string form of the id.
                var id = item.SessionGroupId.ToString();

                if (item.IsDeleted)
                {
                    // Deletion happens only when the record exists locally, so a deletion for a
                    // group never synced is a no-op.
                    var exist = this.unitOfWork.SessionGroupRepository.GetById(id);
                    if (exist != null)
                    {
                        unitOfWork.SessionGroupRepository.Delete(exist);
                    }
                }
                else
                {
                    // All 19 values go to the constructor, including StudentCaseId. Realm
                    // therefore always ends up with the server's full record, unlike the SQL
                    // update, which leaves the student case alone.
                    var savingItem = new RealmDomain.SessionGroup(
                        sessionGroupId: item.SessionGroupId,
                        studentCaseId: item.StudentCaseId,
                        name: item.Name,
                        runMonday: item.RunMonday,
                        runTuesday: item.RunTuesday,
                        runWednesday: item.RunWednesday,
                        runThursday: item.RunThursday,
                        runFriday: item.RunFriday,
                        runSaturday: item.RunSaturday,
                        runSunday: item.RunSunday,
                        automatic: item.Automatic,
                        targetSelectionMode: item.TargetSelectionMode,   
                        correctionTrials: item.CorrectionTrials,
                        momentumProbes: item.MomentumProbes,
                        momentumType: item.MomentumType,
                        lockSessionSettings: item.LockSessionSettings,
                        maintenanceLevelToPullFrom: item.MaintenanceLevelToPullFrom,
                        excludeTargetsFromMaintenaceLevel: item.ExcludeTargetsFromMaintenanceLevel,                    
                        isDeleted: item.IsDeleted
                    );

                    unitOfWork.SessionGroupRepository.Save(savingItem);
                }
            }
        }

        void SaveSQL(System.Collections.Generic.List<SessionGroupModel> groups)
        {
            if (groups == null)
                return;

            foreach (var item in groups)
            {
                if (item.IsDeleted)
                {
                    // SQL deletion is by id alone, without checking that the row exists first.
                    unitOfWork.SessionGroupRepository.Delete(item.SessionGroupId);
                }
                else
                {
                    // The lookup goes through the application-wide session, not this client's unit
                    // of work.
                    var exist = AppSingleton.Repository.Session.Get<Domain.SessionGroup>(item.SessionGroupId);

                    if (exist == null)
                    {
                        // A new row copies all 19 fields from the server model. IsDeleted is
                        // always false on this path, because deleted items were handled above.
                        var savingItem = new Domain.SessionGroup
                        {
                            SessionGroupId = item.SessionGroupId,
                            StudentCaseId = item.StudentCaseId,
                            Name = item.Name,
                            RunMonday = item.RunMonday,
                            RunTuesday = item.RunTuesday,
                            RunWednesday = item.RunWednesday,
                            RunThursday = item.RunThursday,
                            RunFriday = item.RunFriday,
                            RunSaturday = item.RunSaturday,
                            RunSunday = item.RunSunday,
                            Automatic = item.Automatic,
                            TargetSelectionMode = item.TargetSelectionMode,
                            CorrectionTrials = item.CorrectionTrials,
                            MomentumProbes = item.MomentumProbes,
                            MomentumType = item.MomentumType,
                            LockSessionSettings = item.LockSessionSettings,
                            MaintenanceLevelToPullFrom = item.MaintenanceLevelToPullFrom,
                            ExcludeTargetsFromMaintenaceLevel = item.ExcludeTargetsFromMaintenanceLevel,
                            IsDeleted = item.IsDeleted
                        };
                        unitOfWork.SessionGroupRepository.Create(savingItem);
                    }
                    else
                    {
                        // The update copies 17 of the 19 fields. SessionGroupId is the key, and
                        // StudentCaseId keeps its stored value. For example, a group renamed on
                        // the server with RunMonday turned off arrives here with the new Name and
                        // RunMonday false, and both overwrite the row before Update.
                        exist.Name = item.Name;
                        exist.RunMonday = item.RunMonday;
                        exist.RunTuesday = item.RunTuesday;
                        exist.RunWednesday = item.RunWednesday;
                        exist.RunThursday = item.RunThursday;
                        exist.RunFriday = item.RunFriday;
                        exist.RunSaturday = item.RunSaturday;
                        exist.RunSunday = item.RunSunday;
                        exist.Automatic = item.Automatic;
                        exist.TargetSelectionMode = item.TargetSelectionMode;
                        exist.CorrectionTrials = item.CorrectionTrials;
                        exist.MomentumProbes = item.MomentumProbes;
                        exist.MomentumType = item.MomentumType;
                        exist.LockSessionSettings = item.LockSessionSettings;
                        exist.MaintenanceLevelToPullFrom = item.MaintenanceLevelToPullFrom;
                        exist.ExcludeTargetsFromMaintenaceLevel = item.ExcludeTargetsFromMaintenanceLevel;
                        // Always false here, since this branch only handles groups that are not
                        // deleted.
                        exist.IsDeleted = item.IsDeleted;
                        unitOfWork.SessionGroupRepository.Update(exist);
                    }
                }
            }
        }
    }
}
