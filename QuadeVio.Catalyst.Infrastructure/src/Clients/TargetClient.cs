/*
 * Pulls the active targets changed for one student from the selective sync API and applies them to
 * the SQL store. GetTargetsAsync gets a token, requests the list with activeonly=true and logs the
 * count and timing. It then passes the list to Save and afterwards calls ResetMaintenance on the
 * target repository with the current local time. Save deletes targets flagged IsDeleted and
 * creates or updates the rest, looking each one up through the shared session in
 * AppSingleton.Repository. Any exception ends the sync with false.
 */
namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    using QuadeVio.Catalyst.Domain;
    using QuadeVio.Catalyst.Infrastructure.Repositories;
    using QuadeVio.Catalyst.Infrastructure.Services;
    using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
    using QuadeVio.Catalyst.Models.Read;
    using QuadeVio.Catalyst.Shared;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;

    public class TargetClient : BaseClient
    {
        /// <summary>
        /// No unit of work field is kept here. The unitOfWork used in this class is not declared in
        /// it, so it resolves to a member inherited from BaseClient, which receives the
        /// constructor's unitOfWork.
        /// </summary>
        private IRequestProvider requestProvider;
        private IAuthTokenService authTokenService;
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public TargetClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// Returns true after the request, Save and ResetMaintenance all finish, and false if any
        /// of them throws. The URL is the endpoint plus
        /// /v1/selectivesyncv2/organization/{organizationId}/student/{studentCaseId}/targets?activeonly=true&amp;updated={ticks}.
        /// </summary>
        public async Task<bool> GetTargetsAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();

                string authToken = await authTokenService.GetToken();

                var url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/targets?activeonly=true&updated={ticks}";

                // GetResult waits for the request and rethrows its exception unwrapped, so the
                // catch below sees the original error.
                var targets = requestProvider.GetAsync<List<TargetModel>>(url, authToken).GetAwaiter().GetResult();

                // A null response throws on Count here, so the catch returns false and neither
                // Save nor ResetMaintenance runs.
                DebugLog("GetTargetsAsync", url, targets.Count, "Targets");

                // The stopwatch stops after the debug log, so the logged time covers the token
                // fetch, the request and that log call.
                watch.Stop();
                HttpCallLog("GetTargetsAsync", watch.Elapsed, organizationId, studentCaseId);

                Save(targets);
                // Runs after every successful fetch, including an empty one where Save returns at
                // once. It is given local time from DateTime.Now, not UTC.
                unitOfWork.TargetRepository.ResetMaintenance(DateTime.Now);
                return true;
            }
            catch (Exception ex)
            {
                TrackException(ex, "GetTargetsAsync");
                string message = "Error syncing targets";
                Serilog.Log.Error(ex, message);
                return false;
            }
        }

        /// <summary>
        /// Applies server targets one at a time. A null or empty list returns before any write.
        /// </summary>
        private void Save(List<TargetModel> targets)
        {
            if (targets == null || targets.Count == 0) { return; };

            foreach (TargetModel target in targets)
            {
                if (target.IsDeleted)
                {
                    // Removed by TargetId without loading the entity first.
                    unitOfWork.TargetRepository.Delete(target.TargetId);
                    continue;
                }


                // Null from the session lookup means the target is not stored locally and selects
                // Create.
                var current = AppSingleton.Repository.Session.Get<Target>(target.TargetId);

                if (current == null)
                {
                    // IsDeleted is always false at this point because deleted targets continued
                    // above. GetValueOrDefault turns a null CloseDate into the default of its
                    // underlying type (DateTime.MinValue for a DateTime), so this assignment never
                    // stores null.
                    Target t = new Target
                    {
                        TargetId = target.TargetId,
                        StudentCaseId = target.StudentCaseId,
                        TargetKind = target.TargetKind,
                        DurationInSeconds = target.DurationInSeconds,
                        Status = target.Status,
                        LastMaintenanceRecordedDate = target.LastMaintenanceRecordedDate,
                        ProgramName = target.ProgramName,
                        SD = target.SD,
                        Name = target.Name,
                        Notes = target.Notes,
                        HTMLNotes = target.HTMLNotes,
                        ProgramInstructions = target.ProgramInstructions,
                        MaintenanceInterval = target.MaintenanceInterval,
                        MaintenanceLevelName = target.MaintenanceLevelName,
                        MaintainenceLevelId = target.MaintainenceLevelId,
                        IsDeleted = target.IsDeleted,
                        DesiredTrials = target.DesiredTrials,
                        GroupTeaching = target.GroupTeaching,
                        CurrentPromptDelay = target.CurrentPromptDelay,
                        CurrentBaselineCount = target.CurrentBaselineCount,
                        PromptCodes = target.PromptCodes,
                        MaxThreshold = target.MaxThreshold,
                        ObserveDuration = target.ObserveDuration,
                        RecordDuration = target.RecordDuration,
                        PopupDuration = target.PopupDuration,
                        SubTargetIds = target.SubTargetIds,
                        IntervalScheduleId = target.IntervalScheduleId,
                        FrequencySortOrder = target.FrequencySortOrder,
                        IndependentPromptCode = target.IndependentPromptCode,
                        PromptScheduleId = target.PromptScheduleId,
                        ErrorlessPrompts = target.ErrorlessPrompts,
                        OnHold = target.OnHold,
                        ClosedDate = target.CloseDate.GetValueOrDefault()
                    };
                    unitOfWork.TargetRepository.Create(t);
                }
                else
                {
                    // An existing target keeps its TargetId and StudentCaseId. Every other synced
                    // field, TargetKind included, is overwritten from the server copy.
                    current.DurationInSeconds = target.DurationInSeconds;
                    current.Status = target.Status;
                    current.LastMaintenanceRecordedDate = target.LastMaintenanceRecordedDate;
                    current.ProgramName = target.ProgramName;
                    current.SD = target.SD;
                    current.TargetKind = target.TargetKind;
                    current.Name = target.Name;
                    current.Notes = target.Notes;
                    current.HTMLNotes = target.HTMLNotes;
                    current.ProgramInstructions = target.ProgramInstructions;
                    current.MaintenanceInterval = target.MaintenanceInterval;
                    current.MaintenanceLevelName = target.MaintenanceLevelName;
                    current.MaintainenceLevelId = target.MaintainenceLevelId;
                    current.IsDeleted = target.IsDeleted;
                    current.DesiredTrials = target.DesiredTrials;
                    current.GroupTeaching = target.GroupTeaching;
                    current.CurrentPromptDelay = target.CurrentPromptDelay;
                    current.CurrentBaselineCount = target.CurrentBaselineCount;
                    current.PromptCodes = target.PromptCodes;
                    current.MaxThreshold = target.MaxThreshold;
                    current.ObserveDuration = target.ObserveDuration;
                    current.RecordDuration = target.RecordDuration;
                    current.PopupDuration = target.PopupDuration;
                    current.SubTargetIds = target.SubTargetIds;
                    current.IntervalScheduleId = target.IntervalScheduleId;
                    current.FrequencySortOrder = target.FrequencySortOrder;
                    current.IndependentPromptCode = target.IndependentPromptCode;
                    current.PromptScheduleId = target.PromptScheduleId;
                    current.ErrorlessPrompts = target.ErrorlessPrompts;
                    current.OnHold = target.OnHold;
                    current.ClosedDate = target.CloseDate.GetValueOrDefault();
                    // Update hands the changed entity back to the repository; the assignments
                    // above reach storage only through this call.
                    unitOfWork.TargetRepository.Update(current);
                }
            }
        }
    }
}
