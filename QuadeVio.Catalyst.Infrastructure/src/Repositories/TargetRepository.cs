/*
 * Manages Target rows in the SQL store reached through AppSingleton.Repository: create, update and
 * delete by TargetId, status and group queries for a student case, and the maintenance workflow.
 * ResetMaintenance clears and then recomputes the CanCollectMaintenance flag for each maintenance
 * interval. GetAllMaintenanceTargets narrows maintenance targets to the levels selected in
 * TeachingService, and GetMaintenanceTargets keeps only those whose flag is set, so its result
 * depends on what ResetMaintenance last stored. ResetTargetData zeroes daily counters. Create,
 * Update and Delete log and swallow exceptions, while the query methods let them propagate.
 */
using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Domain;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.Services;
using Serilog;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Extensions;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class TargetRepository
    {
        public void Delete(Guid targetId)
        {
            try
            {
                var sql = @"delete from Target where TargetId = ?";
                // Removes the row outright; Update can instead set IsDeleted and keep it.
                AppSingleton.Repository.BatchQuery(sql, targetId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting target");
            }
        }

        public IList<Target> GetMaintenanceTargets(Guid studentCaseId)
        {
            // Filters in memory after the level-aware query, so the flag tested is the stored
            // CanCollectMaintenance as last written by ResetMaintenance.
            return GetAllMaintenanceTargets(studentCaseId).Where(x => x.CanCollectMaintenance).ToList();
        }

        public IList<Target> GetStudentTargets(Guid studentCaseId)
        {
            // Returns every target of the case regardless of status or IsDeleted.
            return AppSingleton.Repository.Session.Query<Target>("select * from Target where StudentCaseId = ?", false, studentCaseId);
        }
        public void Update(Target target)
        {
            try
            {
                // StudentCaseId is not in the SET list, so a target cannot move to another case
                // here. FrequencyCount, TrialCount, ZeroedOutToday and CanCollectMaintenance are
                // also left alone, being written by ResetTargetData and ResetMaintenance.
                // Arguments bind by position and must follow this column order, ending with
                // TargetId for the WHERE clause.
                var sql = "UPDATE Target set DurationInSeconds = ?, Status = ?,LastMaintenanceRecordedDate = ?, " +
                    "ProgramName = ?, SD = ?, Name = ?, Notes = ?, HTMLNotes = ?, ProgramInstructions = ?," +
                    "MaintenanceInterval = ?, MaintenanceLevelName = ?," +
                    "MaintainenceLevelId = ?, IsDeleted = ?, DesiredTrials = ?," +
                    "GroupTeaching = ?, CurrentPromptDelay = ?,CurrentBaselineCount = ?, PromptCodes = ?, MaxThreshold = ?, ObserveDuration = ?, RecordDuration = ?,PopupDuration = ?, SubTargetIds  = ?, " +
                    "IntervalScheduleId = ?, FrequencySortOrder = ?,  IndependentPromptCode = ?," +
                    "PromptScheduleId = ?, ErrorlessPrompts = ?,  TargetKind = ?, OnHold = ?, ClosedDate = ? " +
                    "WHERE TargetId = ?";

                AppSingleton.Repository.BatchQuery(sql, target.DurationInSeconds, target.Status, target.LastMaintenanceRecordedDate,
                    target.ProgramName, target.SD, target.Name, target.Notes, target.HTMLNotes, target.ProgramInstructions, target.MaintenanceInterval, 
                    target.MaintenanceLevelName, target.MaintainenceLevelId, target.IsDeleted, target.DesiredTrials, target.GroupTeaching,
                    target.CurrentPromptDelay, target.CurrentBaselineCount, target.PromptCodes, target.MaxThreshold, target.ObserveDuration, target.RecordDuration, target.PopupDuration, target.SubTargetIds, 
                    target.IntervalScheduleId, target.FrequencySortOrder, target.IndependentPromptCode, target.PromptScheduleId, target.ErrorlessPrompts,
                    target.TargetKind, target.OnHold, target.ClosedDate, target.TargetId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating target");
            }
        }
        public void Create(Target target)
        {
            try
            {
                // Columns, placeholders and arguments are paired purely by position, so adding a
                // column means changing all three together. CanCollectMaintenance and the daily
                // counters are not supplied here.
                var sql = "INSERT INTO Target(TargetId,  StudentCaseId, TargetKind, DurationInSeconds, Status,  LastMaintenanceRecordedDate, " +
                    "ProgramName,  SD, Name,   Notes,HTMLNotes, ProgramInstructions, MaintenanceInterval, MaintenanceLevelName, MaintainenceLevelId, IsDeleted, DesiredTrials, " +
                    " GroupTeaching,  CurrentPromptDelay,CurrentBaselineCount, PromptCodes,  MaxThreshold,  ObserveDuration,  RecordDuration,  PopupDuration, SubTargetIds,  " +
                    "IntervalScheduleId,  FrequencySortOrder, IndependentPromptCode,  PromptScheduleId,  ErrorlessPrompts, OnHold, ClosedDate)" +
                    $"VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

                AppSingleton.Repository.BatchQuery(sql, target.TargetId, target.StudentCaseId, target.TargetKind, target.DurationInSeconds, target.Status,
                    target.LastMaintenanceRecordedDate, target.ProgramName, target.SD, target.Name, target.Notes, target.HTMLNotes, target.ProgramInstructions,
                    target.MaintenanceInterval, target.MaintenanceLevelName, target.MaintainenceLevelId, target.IsDeleted, target.DesiredTrials, target.GroupTeaching,
                    target.CurrentPromptDelay, target.CurrentBaselineCount, target.PromptCodes, target.MaxThreshold, target.ObserveDuration, target.RecordDuration, target.PopupDuration, target.SubTargetIds,
                    target.IntervalScheduleId, target.FrequencySortOrder, target.IndependentPromptCode, target.PromptScheduleId, target.ErrorlessPrompts, target.OnHold, target.ClosedDate);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error creating target");
            }
        }

        public IList<Target> GetTargetsByStatusAndGroup(TargetStatus status, Guid studentCaseId, Guid groupId)
        {
            // The JOIN yields one row per matching group assignment, ordered by the assignment's
            // OrderNumber rather than by name; a target with no assignment in groupId is left out.
            // Status is cast to int to compare with the stored integer.
            return AppSingleton.Repository.Session.Query<Target>("select * from Target JOIN SessionGroupAssignment USING(targetId) where Target.Status = ? AND Target.StudentCaseId = ? AND SessionGroupAssignment.SessionGroupId = ? ORDER by SessionGroupAssignment.OrderNumber", false, (int)status, studentCaseId, groupId);
        }

        public IList<Target> GetTargetsByStatus(TargetStatus status, Guid studentCaseId)
        {
            // Sorted by Name and blind to group assignments, unlike the group query above.
            return AppSingleton.Repository.Session.Query<Target>("select * from Target where Status = ? AND StudentCaseId = ? ORDER by Name", false, (int)status, studentCaseId);
        }

        public IList<string> GetMaintenanceLevelNames(Guid studentCaseId)
        {
            // Only targets currently flagged CanCollectMaintenance contribute, and DISTINCT gives
            // each level name once.
            var sql = $"SELECT DISTINCT MaintenanceLevelName FROM Target WHERE Status = ? AND StudentCaseId = ? AND CanCollectMaintenance = 1";

            // Each row is read into a Target carrying only MaintenanceLevelName, then projected to
            // that string.
            return AppSingleton.Repository.Session.Query<Target>(sql, false, (int)TargetStatus.Maintenance, studentCaseId).Select(x => x.MaintenanceLevelName).ToList();
        }

        public IList<string> GetAllMaintenanceLevelNames(Guid studentCaseId)
        {
            // Same query without the CanCollectMaintenance filter, so levels whose targets are not
            // yet due are listed too.
            var sql = $"SELECT DISTINCT MaintenanceLevelName FROM Target WHERE Status = ? AND StudentCaseId = ?";

            return AppSingleton.Repository.Session.Query<Target>(sql, false, (int)TargetStatus.Maintenance, studentCaseId).Select(x => x.MaintenanceLevelName).ToList();
        }

        public IList<Target> GetAllMaintenanceTargets(Guid studentCaseId)
        {
            IList<Target> targets;
            // A null selection means no level filter: every maintenance target of the case comes
            // back.
            if (TeachingService.Instance.SelectedMaintenanceLevels == null)
            {
                // Ordered by Name, like the filtered branch, so both branches return the same
                // ordering.
                targets = AppSingleton.Repository.Session.Query<Target>("select * from Target where Status = ? AND StudentCaseId = ? ORDER by Name", false, (int)TargetStatus.Maintenance, studentCaseId);
            }
            else
            {
                // Cast to object so the level values can share one argument array with the status
                // and case id.
                var levels = TeachingService.Instance.SelectedMaintenanceLevels.Cast<object>().ToList();
                // One placeholder per selected level keeps the values bound rather than spliced
                // into the SQL; for levels A and B this gives "( ?,? )".
                var levelString = "( " + string.Join(",", levels.Select(x => "?")) + " )";
                var sql = $"SELECT * FROM Target WHERE Status = ? AND StudentCaseId = ? AND MaintenanceLevelName IN " + levelString + " ORDER By Name";

                // Argument order must match the SQL: status, case id, then the levels in
                // placeholder order; for A and B the array is Maintenance, studentCaseId, A, B.
                var args = new List<object> { (int)TargetStatus.Maintenance, studentCaseId };
                args.AddRange(levels);

                targets = AppSingleton.Repository.Session.Query<Target>(sql, false, args.ToArray());
            }

            return targets;
        }

        public void ResetTargetData()
        {
            // No WHERE clause: FrequencyCount, TrialCount and ZeroedOutToday are cleared on every
            // target, through a dedicated batch call.
            AppSingleton.Repository.BatchQueryResetTargetDailyData("UPDATE Target set FrequencyCount = 0, TrialCount = 0, ZeroedOutToday = 0");
        }

        public void ResetMaintenance(DateTime now)
        {
            // A target becomes due again when its LastMaintenanceRecordedDate is null or earlier
            // than the cutoff computed here for its interval.
            var LastSunday = now.GetLastDay(DayOfWeek.Sunday);
            var LastFirstOr15th = now.GetLast1stOr15th();
            var LastFirstOfTheMonth = now.GetLast1stOfMonth();
            var LastFirstOf2Months = now.GetLast1stXMonths(2);
            var LastFirstOf6Months = now.GetLast1stXMonths(6);
            // If now falls in year Y, this cutoff is January 1 of Y-1. A yearly target recorded
            // during Y-1 therefore stays closed through all of Y and reopens on January 1 of Y+1.
            var LastFirstOfTheYear = new DateTime(now.Year - 1, 1, 1);
            var LastFirstOfCurrentYear = new DateTime(now.Year, 1, 1);
            var LastTwoWeeks = now.GetLastXWeeks(2);
            // Subtracts exactly 48 hours and keeps now's time of day, so this cutoff is not
            // aligned to midnight.
            var twoDaysAgo = now.AddDays(-2);

            // Clearing every status-6 row first removes stale due flags; each later statement only
            // sets the flag back to 1 for its own interval code. A status-6 target whose
            // MaintenanceInterval is none of 1 to 9 therefore stays at 0.
            AppSingleton.Repository.BatchQuery("UPDATE Target set CanCollectMaintenance = 0 WHERE STATUS = 6 ");
            Task.Delay(1000);
            // Weekly: Rule = As of the last Sunday
            AppSingleton.Repository.BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =1 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", LastSunday);
            Task.Delay(1000);
            // Monthly: Rule = As of the first of the current month
            AppSingleton.Repository.BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =2 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", LastFirstOfTheMonth);
            Task.Delay(1000);
            // 1st or 15th: Rule = As of the 1st or 15th of this month
            AppSingleton.Repository.BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =3 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", LastFirstOr15th);
            Task.Delay(1000);
            // Every 2 months: As of the first day of the 2nd month that we were in.
            AppSingleton.Repository.BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =4 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", LastFirstOf2Months);
            Task.Delay(1000);
            // Every 6 months: As of the first day of the 6 months ago/Two quarters from the current month.
            AppSingleton.Repository.BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =5 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", LastFirstOf6Months);
            Task.Delay(1000);
            //12 month/Yearly: Rule = As of January 1st of the last calendar year
            AppSingleton.Repository.BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =6 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", LastFirstOfTheYear);
            Task.Delay(1000);
            // Jan 1st:  Rule = Should remain CanCollect = true until if we are truely on a new calendar year as of Jan 1st
            AppSingleton.Repository.BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =7 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", LastFirstOfCurrentYear);
            Task.Delay(1000);
            // Bi- weekly: As of the last week (2 weeks ago)
            AppSingleton.Repository.BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =8 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", LastTwoWeeks);
            Task.Delay(1000);
            // Weekdays - Morning & Afternoon: Rule = As of 2 days ago
            // This works because our teachers only work weekdays so we can go off of 2 days.
            AppSingleton.Repository.BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =9 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", twoDaysAgo);
        }
    }
}
