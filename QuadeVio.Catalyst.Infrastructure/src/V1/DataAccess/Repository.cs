/*
 * Reads and writes the app's local SQLite store through an injected ISession, which every member
 * uses for parameterized queries, non-query statements, entity loads and deletes. Most read
 * methods bind Guid or enum-int arguments to '?' placeholders and return the mapped rows,
 * sometimes narrowed or re-sorted in memory afterwards. Writes go through BatchQuery, which hands
 * the SQL straight to ExecuteNonQuery, while the BatchQuery* bulk methods split model lists into
 * parallel per-column lists for the session. ResetMaintenance recomputes the CanCollectMaintenance
 * flag that GetMaintenanceTargets filters on, so that filter is only as current as the last reset.
 * GetDataSummaryForTarget builds per-day display strings for one target according to its kind.
 */
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Assessments;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared.Enums;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.V1.DataAccess
{
    /// <summary>
    /// Implements IRepository over one ISession held for the instance's lifetime; it keeps no other
    /// state, so calls affect each other only through the data they change.
    /// </summary>
    public class Repository : IRepository
    {
        private readonly ISession session;
        /// <summary>
        /// Exposes the same session passed to the constructor, so callers can work on the store
        /// directly alongside these methods.
        /// </summary>
        public ISession Session => this.session;

        public Repository(ISession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Counts by loading the whole pending list; because GetPendingCommands swallows read
        /// failures, an event log that can't be read reports 0.
        /// </summary>
        public int GetDirtyCount()
        {
            return GetPendingCommands().Count;
        }

        /// <summary>
        /// Any exception from reading the event log is caught and replaced with an empty array, so
        /// callers never see the failure and can't tell an empty log from a failed read.
        /// </summary>
        public IList<EventLog> GetPendingCommands()
        {
            try { return session.GetFromEventLog(); }
            catch { return new EventLog[0]; }
        }

        /// <summary>
        /// Delegates to the session with no filter or arguments.
        /// </summary>
        public void TruncateEventLog()
        {
            session.TruncateAllDataFromEventDb();
        }
        /// <summary>
        /// Loads every DiagnosticCommand row with no filter.
        /// </summary>
        public IList<DiagnosticCommand> GetDiagnosticCommands()
        {
            return session.GetAll<DiagnosticCommand>();
        }

        /// <summary>
        /// Narrows the student's maintenance targets to those whose CanCollectMaintenance flag is
        /// set; ResetMaintenance writes that flag, so the result reflects the last time it ran.
        /// </summary>
        public IList<Target> GetMaintenanceTargets(Guid studentCaseId)
        {
            return GetAllMaintenanceTargets(studentCaseId).Where(x => x.CanCollectMaintenance == true).ToList();
        }

        /// <summary>
        /// Status is bound as the enum's int value because the column stores integers; rows come
        /// back sorted alphabetically by Name.
        /// </summary>
        public IList<Target> GetAllMaintenanceTargets(Guid studentCaseId)
        {
            return session.Query<Target>(@"select * from Target where Status = ? AND StudentCaseId = ? ORDER by Name", false, (int)TargetStatus.Maintenance, studentCaseId);
        }

        /// <summary>
        /// Same shape as GetAllMaintenanceTargets, with the status supplied by the caller.
        /// </summary>
        public IList<Target> GetTargetsByStatus(TargetStatus status, Guid studentCaseId)
        {
            return session.Query<Target>(@"select * from Target where Status = ? AND StudentCaseId = ? ORDER by Name", false, (int)status, studentCaseId);
        }

        public IList<Target> GetTargetsByStudent(Guid studentCaseId)
        {
            return session.Query<Target>(@"select * from Target where StudentCaseId = ? ORDER by Name", false, studentCaseId);
        }

        /// <summary>
        /// The USING(targetId) join keeps only targets that have an assignment in the given group,
        /// and rows follow the group's OrderNumber rather than Name; a target assigned twice to the
        /// same group appears twice.
        /// </summary>
        public IList<Target> GetTargetsByStatusKindAndGroup(TargetStatus status, TargetKind targetKind, Guid studentCaseId, Guid groupId)
        {
            return session.Query<Target>(@"select * from Target JOIN SessionGroupAssignment USING(targetId) where Target.Status = ? and Target.TargetKind= ? AND Target.StudentCaseId = ? AND SessionGroupAssignment.SessionGroupId = ? ORDER by SessionGroupAssignment.OrderNumber", false, (int)status, (int)targetKind, studentCaseId, groupId);
        }

        /// <summary>
        /// Runs the same query as GetAllAccessibleStudents: the portal user's assigned students,
        /// sorted by last name and then first name.
        /// </summary>
        public IList<AssignedStudent> GetAccessibleSelectiveSyncStudents(Guid userId)
        {
            var students = session.Query<AssignedStudent>("select * from AssignedStudent where PortalUserId = ? order by LastName, FirstName", false, userId);
            return students;
        }

        /// <summary>
        /// The playlistId is matched against SessionGroupId, and both Acquisition and Maintenance
        /// targets qualify; order follows the assignment's OrderNumber.
        /// </summary>
        public IList<Target> GetMomentumTargetsForPlaylist(TargetKind targetKind, Guid studentCaseId, Guid playlistId)
        {
            return session.Query<Target>(@"select * from Target JOIN SessionGroupAssignment USING(targetId) where (Status = ? or Status = ?) and Target.TargetKind= ? AND Target.StudentCaseId = ? AND SessionGroupAssignment.SessionGroupId = ? ORDER by SessionGroupAssignment.OrderNumber", false, (int)TargetStatus.Acquisition, (int)TargetStatus.Maintenance, (int)targetKind, studentCaseId, playlistId);
        }

        /// <summary>
        /// Like GetTargetsByStatusKindAndGroup but without the kind filter, so targets of every
        /// kind in the group are returned.
        /// </summary>
        public IList<Target> GetTargetsByStatusAndGroup(TargetStatus status, Guid studentCaseId, Guid groupId)
        {
            return session.Query<Target>(@"select * from Target JOIN SessionGroupAssignment USING(targetId) where Target.Status = ? AND Target.StudentCaseId = ? AND SessionGroupAssignment.SessionGroupId = ? ORDER by SessionGroupAssignment.OrderNumber", false, (int)status, studentCaseId, groupId);
        }

        /// <summary>
        /// The type argument is bound to Status and targetKind to TargetKind, both as ints;
        /// GetIntervalTargets reuses this query.
        /// </summary>
        public IList<Target> GetTargetsByStatusAndType(TargetStatus type, TargetKind targetKind, Guid studentCaseId)
        {
            return session.Query<Target>(@"select * from Target where Status = ? and TargetKind= ? AND  StudentCaseId = ? ORDER by Name", false, (int)type, (int)targetKind, studentCaseId);
        }

        /// <summary>
        /// Returns Acquisition and Maintenance targets of one kind for the student; the optional
        /// level removes targets that already sit in that maintenance level.
        /// </summary>
        public IList<Target> GetMasteredTargets(TargetKind targetKind, Guid studentCaseId, Guid? excludeTargetsFromMaintenaceLevel)
        {
            // The extra IS NULL test keeps targets that have no level: in SQL, NULL != x yields
            // NULL rather than true, so without it those targets would be dropped as well.
            if (excludeTargetsFromMaintenaceLevel.HasValue)
                return session.Query<Target>(
                    @"select * from Target where (Status = ? or Status = ?) and TargetKind= ? AND  StudentCaseId = ? AND (MaintainenceLevelId  != ? OR MaintainenceLevelId IS NULL)",
                    false, (int)TargetStatus.Acquisition, (int)TargetStatus.Maintenance, (int)targetKind, studentCaseId,
                    excludeTargetsFromMaintenaceLevel);

            // With no level to exclude, every Acquisition or Maintenance target of the kind is
            // returned, with no ORDER BY.
            return session.Query<Target>(@"select * from Target where (Status = ? or Status = ?) and TargetKind= ? AND  StudentCaseId = ?",
                false, (int)TargetStatus.Acquisition, (int)TargetStatus.Maintenance, (int)targetKind, studentCaseId);
        }

        /// <summary>
        /// Only Maintenance-status targets of the kind that sit in the given level are returned.
        /// </summary>
        public IList<Target> GetTargetsInMaintenanceLevel(TargetKind targetKind, Guid studentCaseId, Guid maintenaceLevelToPullFrom)
        {
            return session.Query<Target>(
                @"select * from Target where Status = ? and TargetKind= ? AND  StudentCaseId = ? AND MaintainenceLevelId  = ?",
                false, (int)TargetStatus.Maintenance, (int)targetKind, studentCaseId, maintenaceLevelToPullFrom);
        }

        /// <summary>
        /// Returns the first AssignedStudent row for the case, or null when the case isn't assigned
        /// here; with no ORDER BY, the row picked among several is whichever SQLite returns first.
        /// </summary>
        public AssignedStudent GetAccessibleStudent(Guid studentCaseId)
        {
            var availableStudents = session.Query<AssignedStudent>("select * from AssignedStudent WHERE StudentCaseId=?", false, studentCaseId);
            return availableStudents.FirstOrDefault();
        }

        public IList<AssignedStudent> GetAllAccessibleStudents(Guid userId)
        {
            return session.Query<AssignedStudent>("select * from AssignedStudent where PortalUserId = ? order by LastName, FirstName", false, userId);
        }

        /// <summary>
        /// Returns the first non-deleted template for the organization, or null; as there is no
        /// ORDER BY, which template wins among several is unspecified.
        /// </summary>
        public SoapNoteTemplates GetSoapNoteTemplate(Guid organizationId)
        {
            var availableSoapNoteTemplate = session.Query<SoapNoteTemplates>("select * from SoapNoteTemplates WHERE OrganizationId=? and IsDeleted = 0", false, organizationId);
            return availableSoapNoteTemplate.FirstOrDefault();
        }

        /// <summary>
        /// Returns all non-deleted templates for the organization, unordered.
        /// </summary>
        public IList<SoapNoteTemplates> GetSoapNoteTemplates(Guid organizationId)
        {
            return session.Query<SoapNoteTemplates>("select * from SoapNoteTemplates WHERE OrganizationId=? and IsDeleted = 0", false, organizationId);
        }

        /// <summary>
        /// Returns active Student rows whose case appears in the user's AssignedStudent rows; the
        /// IN subquery lists each student once even if the case is assigned more than once.
        /// </summary>
        public IList<Student> GetAccessibleStudents(Guid userId)
        {
            return session.Query<Student>("select * from student where Active = 1 and StudentCaseId in (select studentcaseid from AssignedStudent where PortalUserId = ?) ORDER BY LastName, FirstName", false, userId);
        }

        /// <summary>
        /// A null or empty PIN returns null without querying, so a blank PIN never matches a stored
        /// blank value; otherwise the first active user with that IPadPin is returned.
        /// </summary>
        public User GetUserByPin(string pin)
        {
            if (string.IsNullOrEmpty(pin))
            {
                return null;
            }

            var users = session.Query<User>("select * from User where IPadPin = ? and Active = 1", false, pin);
            return users.FirstOrDefault();
        }

        /// <summary>
        /// Returns the organization's shared codes (null StudentCaseId) plus those tied to this
        /// student; student must not be null, since both of its ids are read.
        /// </summary>
        public IList<PromptCode> GetPromptCodes(Student student)
        {
            return session.Query<PromptCode>(@"select * from PromptCode where OrganizationId = ? and (StudentCaseId is null or StudentCaseId = ?)", false, student.OrganizationId, student.StudentCaseId);
        }

        /// <summary>
        /// Every PromptScheduleCode row, unfiltered.
        /// </summary>
        public IList<PromptScheduleCode> GetPromptScheduleCodes()
        {
            return session.Query<PromptScheduleCode>(@"select * from PromptScheduleCode", false);
        }

        /// <summary>
        /// Every UserEvent row for the organization.
        /// </summary>
        public IList<UserEvent> GetUserEvents(Guid organizationId)
        {
            return session.Query<UserEvent>(@"select * from UserEvent where OrganizationId = ?", false, organizationId);
        }

        /// <summary>
        /// Uses the device's local clock; the overload that takes a time lets callers fix the
        /// reference point.
        /// </summary>
        public void ResetMaintenance()
        {
            ResetMaintenance(DateTime.Now);
        }

        /// <summary>
        /// Recomputes CanCollectMaintenance for every STATUS 6 target across all students: each
        /// MaintenanceInterval value from 1 to 9 has its own cutoff, and a target becomes
        /// collectable when it was never recorded or its last recording is before that cutoff.
        /// </summary>
        public void ResetMaintenance(DateTime now)
        {

            // The cutoffs come from DateTime extension helpers and are compared with
            // LastMaintenanceRecordedDate, so a recording on or after its cutoff keeps the target
            // closed.
            var lastWeek = now.GetLastDay(DayOfWeek.Sunday);
            var lastMonth = now.GetLast1stOr15th();
            var last1stOfMonth = now.GetLast1stOfMonth();
            var last1st2OrMoredMonths = now.GetLast1stXMonths(2);
            var last1st6OrMoredMonths = now.GetLast1stXMonths(6);
            // Interval 6 cuts off at 1 January of the previous year: for any day in year Y the
            // cutoff is 1 January of Y-1, so a target last recorded during Y-1 stays closed for
            // all of Y.
            var last1stOfYear = new DateTime(now.Year - 1, 1, 1);
            // Interval 7 uses midnight today, so anything recorded before today reopens; a
            // recording at 23:59 yesterday is before the cutoff and the target is collectable
            // again this morning.
            var DayOf = now.Date;
            var last2Weeks = now.GetLastXWeeks(2);
            // Unlike the date-only cutoffs, this keeps the current time of day: at 14:00, a
            // recording from three days ago at 15:00 qualifies, but one from two days ago at 15:00
            // does not.
            var last2Days = now.AddDays(-2);

            // Set them all to zero to be safe
            BatchQuery("UPDATE Target set CanCollectMaintenance = 0 WHERE STATUS = 6 ");
            Task.Delay(1000);

            // Because every flag was cleared first, a target whose MaintenanceInterval is outside
            // 1 to 9 ends at 0, and every other target is matched by at most one of these updates,
            // since each tests a single interval value.
            BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =1 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", lastWeek);
            Task.Delay(1000);
            BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =2 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", last1stOfMonth);
            Task.Delay(1000);
            BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =3 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", lastMonth);
            Task.Delay(1000);
            BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =4 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", last1st2OrMoredMonths);
            Task.Delay(1000);
            BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =5 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", last1st6OrMoredMonths);
            Task.Delay(1000);
            BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =6 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", last1stOfYear);
            Task.Delay(1000);
            BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =7 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", DayOf);
            Task.Delay(1000);
            BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =8 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", last2Weeks);
            Task.Delay(1000);
            // Interval 9 is the only cutoff built from the raw time, so its result can change
            // within a single day.
            BatchQuery("UPDATE Target set CanCollectMaintenance = 1 WHERE STATUS = 6 AND MaintenanceInterval =9 AND (LastMaintenanceRecordedDate is null OR LastMaintenanceRecordedDate < ?)", last2Days);

        }

        /// <summary>
        /// Zeroes TrialCount on every target of the case; a null studentCaseId binds NULL, and
        /// StudentCaseId = NULL is never true in SQL, so no rows change.
        /// </summary>
        public void ResetThermometers(Guid? studentCaseId)
        {
            BatchQuery("UPDATE Target set TrialCount = 0 WHERE StudentCaseId = ?", studentCaseId);
        }

        /// <summary>
        /// Clears the daily counters on every target and behavior in the store, for all students,
        /// and resets ZeroedOutToday on targets.
        /// </summary>
        public void ResetAllDailyData()
        {
            BatchQuery("UPDATE Target set FrequencyCount = 0, TrialCount = 0, ZeroedOutToday = 0");
            BatchQuery("UPDATE Behavior set FrequencyCount = 0");
        }

        /// <summary>
        /// Most writes in this class go through here; s must use '?' placeholders that items fills
        /// one-to-one, in order.
        /// </summary>
        public void BatchQuery(string s, params object[] items)
        {
            session.ExecuteNonQuery(s, items);
        }

        /// <summary>
        /// The session's target call runs before the statement, so it has already happened even if
        /// the SQL then throws.
        /// </summary>
        public void BatchQueryResetTargetDailyData(string s, params object[] items)
        {
            session.RemoveTargetsFromAttachedEntities();
            session.ExecuteNonQuery(s, items);
        }

        /// <summary>
        /// Same ordering as BatchQueryResetTargetDailyData, with the behavior call before the
        /// statement.
        /// </summary>
        public void BatchQueryResetBehaviorDailyData(string s, params object[] items)
        {
            session.RemoveBehaviorsFromAttachedEntities();
            session.ExecuteNonQuery(s, items);
        }

        /// <summary>
        /// Splits the models into one list per column, each built from the same sequence, so index
        /// i in every list belongs to the i-th model; the session receives these parallel lists
        /// with the SQL. An empty input gives empty lists, and a null input throws from Select.
        /// </summary>
        public void BatchQueryPromptCodes(string s, List<PromptCodeModel> promptCodeModels)
        {
            session.ExecuteNonQueryPromptCodes(s,
                                               promptCodeModels.Select(x => x.PromptCodeId).ToList(),
                                               promptCodeModels.Select(x => x.StudentCaseId).ToList(),
                                               promptCodeModels.Select(x => x.OrganizationId).ToList(),
                                               promptCodeModels.Select(x => x.SortOrder).ToList(),
                                               promptCodeModels.Select(x => x.Independent).ToList(),
                                               promptCodeModels.Select(x => x.IsDeleted).ToList(),
                                               promptCodeModels.Select(x => x.Label).ToList(),
                                               promptCodeModels.Select(x => x.Abbreviation).ToList(),
                                               promptCodeModels.Select(x => x.DTT).ToList(),
                                               promptCodeModels.Select(x => x.Toileting).ToList(),
                                               promptCodeModels.Select(x => x.TaskAnalysis).ToList(),
                                               promptCodeModels.Select(x => x.Baseline).ToList(),
                                               promptCodeModels.Select(x => x.Maintenance).ToList(),
                                               promptCodeModels.Select(x => x.Position).ToList());
        }

        /// <summary>
        /// Same column split as BatchQueryPromptCodes, giving five parallel lists in the order the
        /// session method takes them.
        /// </summary>
        public void BatchQueryPromptScheduleCodes(string s, List<PromptScheduleCodeModel> promptScheduleCodeModels)
        {
            session.ExecuteNonQueryPromptScheduleCodes(s,
                                                       promptScheduleCodeModels.Select(x => x.Id).ToList(),
                                                       promptScheduleCodeModels.Select(x => x.PromptScheduleId).ToList(),
                                                       promptScheduleCodeModels.Select(x => x.OrganizationId).ToList(),
                                                       promptScheduleCodeModels.Select(x => x.Position).ToList(),
                                                       promptScheduleCodeModels.Select(x => x.PromptCodeId).ToList());
        }

        /// <summary>
        /// Thirteen parallel lists, one per FormEntriesModel property, all in input order so each
        /// index lines up across them.
        /// </summary>
        public void BatchQueryFormEntries(string s, List<FormEntriesModel> formEntriesModels)
        {
            session.ExecuteNonQueryFormEntries(s,
                                               formEntriesModels.Select(x => x.FormEntryId).ToList(),
                                               formEntriesModels.Select(x => x.Type).ToList(),
                                               formEntriesModels.Select(x => x.Text).ToList(),
                                               formEntriesModels.Select(x => x.FormAnswerTypeId).ToList(),
                                               formEntriesModels.Select(x => x.SortOrder).ToList(),
                                               formEntriesModels.Select(x => x.IsRequired).ToList(),
                                               formEntriesModels.Select(x => x.CustomEntryIdentifier).ToList(),
                                               formEntriesModels.Select(x => x.FormId).ToList(),
                                               formEntriesModels.Select(x => x.FormAnswerName).ToList(),
                                               formEntriesModels.Select(x => x.DateDeleted).ToList(),
                                               formEntriesModels.Select(x => x.DateLastUpdated).ToList(),
                                               formEntriesModels.Select(x => x.IsDeleted).ToList(),
                                               formEntriesModels.Select(x => x.OrganizationId).ToList());
        }

        /// <summary>
        /// Eight parallel lists, one per FormEntryParameterModel property, aligned by index as in
        /// the other bulk methods.
        /// </summary>
        public void BatchQueryFormEntryParameter(string s, List<FormEntryParameterModel> formEntryParameterModels)
        {
            session.ExecuteNonQueryFormEntryParameter(s,
                                                      formEntryParameterModels.Select(x => x.Id).ToList(),
                                                      formEntryParameterModels.Select(x => x.FormAnswerTypeId).ToList(),
                                                      formEntryParameterModels.Select(x => x.FormEntryId).ToList(),
                                                      formEntryParameterModels.Select(x => x.FormId).ToList(),
                                                      formEntryParameterModels.Select(x => x.DateLastUpdated).ToList(),
                                                      formEntryParameterModels.Select(x => x.IsDeleted).ToList(),
                                                      formEntryParameterModels.Select(x => x.Name).ToList(),
                                                      formEntryParameterModels.Select(x => x.Value).ToList());
        }

        /// <summary>
        /// Deletes all SecurityPolicy rows, with no filter.
        /// </summary>
        public void ClearSecurityPolicy()
        {
            BatchQuery("Delete from SecurityPolicy");
        }

        /// <summary>
        /// Returns the student's session groups scheduled for today, each with a count of its
        /// assignments.
        /// </summary>
        public IList<VSessionGroup> GetSessionGroups(Guid studentCaseId)
        {
            // Although the joins are LEFT joins, the WHERE test on target.Status = 1 rejects the
            // NULL target columns of unmatched rows, so a group appears only if at least one of
            // its assignments has a target with that status, and Count counts only those
            // assignments.
            var query = @"SELECT SessionGroup.SessionGroupId, SessionGroup.NAME, RunMonday, RunTuesday, RunWednesday, RunThursday, RunFriday, RunSaturday, RunSunday, COUNT(SessionGroupAssignmentId) AS Count FROM
                        SessionGroup left JOIN SessionGroupAssignment ON SessionGroup.SessionGroupId = SessionGroupAssignment.SessionGroupId left join target on sessionGroupAssignment.TargetId = target.targetId
                        WHERE SessionGroup.StudentCaseId = ? AND target.Status = 1 GROUP BY SessionGroup.SessionGroupId, SessionGroup.Name, RunMonday, RunTuesday, RunWednesday, RunThursday,
                        RunFriday, RunSaturday, RunSunday ORDER BY SessionGroup.NAME";
            var groups = session.Query<VSessionGroup>(query, false, studentCaseId);
            // The day comes from the local DateTime.Today, and the filter on the Run* flags runs
            // in memory; on a Wednesday, for example, only groups with RunWednesday set are
            // returned.
            switch (DateTime.Today.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return groups.Where(x => x.RunMonday).ToList();
                case DayOfWeek.Tuesday:
                    return groups.Where(x => x.RunTuesday).ToList();
                case DayOfWeek.Wednesday:
                    return groups.Where(x => x.RunWednesday).ToList();
                case DayOfWeek.Thursday:
                    return groups.Where(x => x.RunThursday).ToList();
                case DayOfWeek.Friday:
                    return groups.Where(x => x.RunFriday).ToList();
                case DayOfWeek.Saturday:
                    return groups.Where(x => x.RunSaturday).ToList();
                case DayOfWeek.Sunday:
                    return groups.Where(x => x.RunSunday).ToList();
                // DayOfWeek has exactly seven values, all handled above, so this branch is never
                // reached.
                default:
                    throw new Exception("Cant get here");

            }
        }

        /// <summary>
        /// Steps of a task-analysis target, in ascending DisplayOrder.
        /// </summary>
        public IList<Step> GetStepsForTA(Guid targetId)
        {
            return session.Query<Step>(@"select * from Step where TargetId = ? order by DisplayOrder ASC", false, targetId);
        }

        /// <summary>
        /// Loads every Video row and keeps those flagged ReadyToSync or stamped more than 15
        /// minutes before the local current time; at 10:00, an unflagged video stamped 9:40 is
        /// included and one stamped 9:50 is not.
        /// </summary>
        public IList<Video> GetUnSyncedVideos()
        {
            return session.Query<Video>(@"select * from Video", false).Where(x => x.ReadyToSync || x.TimeStamp < DateTime.Now.AddMinutes(-15)).ToList();
        }

        /// <summary>
        /// Non-archived behaviors are sorted twice: SQLite orders by Name, then OrderBy re-sorts in
        /// memory with .NET's default string comparison, and callers get that second order wherever
        /// the two disagree, for example on case or accents.
        /// </summary>
        public IList<Behavior> GetBehaviors(Guid studentCaseId)
        {
            return session.Query<Behavior>(@"select * from Behavior where Archived = 0 AND StudentCaseId = ? order by Name", false, studentCaseId).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Loads the full non-archived behavior list and checks whether any has the Momentary data
        /// type, comparing the stored int with the enum's value.
        /// </summary>
        public bool HasMomentaryBehaviors(Guid studentCaseId)
        {
            return GetBehaviors(studentCaseId).Any(x => x.DataType == (int)BehaviorDataType.Momentary);
        }

        public IList<Antecedent> GetAntecedents(Guid studentCaseId)
        {
            // Same filter and double sort by Name as GetBehaviors.
            return session.Query<Antecedent>(@"select * from Antecedent where Archived = 0 AND StudentCaseId = ? order by Name", false, studentCaseId).OrderBy(x => x.Name).ToList();
        }

        public IList<Consequence> GetConsequences(Guid studentCaseId)
        {
            // Same filter and double sort by Name as GetBehaviors.
            return session.Query<Consequence>(@"select * from Consequence where Archived = 0 AND StudentCaseId = ? order by Name", false, studentCaseId).OrderBy(x => x.Name).ToList();
        }

        public IList<Location> GetLocations(Guid studentCaseId)
        {
            // Same filter and double sort by Name as GetBehaviors.
            return session.Query<Location>(@"select * from Location where Archived = 0 AND StudentCaseId = ? order by Name", false, studentCaseId).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Builds the undo list by reading all of the student's rows from nine data tables, mapping
        /// each to TargetDataToUndo with a label in PromptCodeName where the table supplies one,
        /// and then keeping the newest 20 of the merged set.
        /// </summary>
        public IList<TargetDataToUndo> GetLast20TargetData(Guid studentCaseId)
        {
            // Toilet entries take their label from the joined PromptCode; the INNER JOINs drop
            // data rows whose target or prompt code is absent locally.
            var listOne = session.Query<TargetDataToUndo>(
                "SELECT td.TargetId, td.TargetDataId, td.TimeStampUtc AS DateTimeOfSession,t.ProgramName, t.Name, t.StudentCaseId, p.Label as PromptCodeName, td.Abbreviation FROM ToiletData td INNER JOIN Target t on td.TargetId = t.TargetId INNER JOIN PromptCode p on p.PromptCodeId = td.PromptCodeId WHERE t.StudentCaseId = ? Order by DateTimeOfSession DESC",
                false, studentCaseId).ToList();

            // Conditional-discrimination rows use ParentTargetId and DataId, aliased to TargetId
            // and TargetDataId so they fit the shared shape.
            var listTwo = session.Query<TargetDataToUndo>(
                "SELECT tcd.ParentTargetId as TargetId, tcd.DataId as TargetDataId, tcd.TimeStampUtc as DateTimeOfSession, t.ProgramName, t.Name, t.StudentCaseId, p.Label as PromptCodeName FROM TargetConditionalDiscriminationData tcd INNER JOIN Target t on tcd.ParentTargetId = t.TargetId INNER JOIN PromptCode p on p.PromptCodeId = tcd.PromptCodeId WHERE t.StudentCaseId = ? ORDER BY DateTimeOfSession DESC",
                false, studentCaseId).ToList();

            // Anecdote rows build their label from a prefix of the text instead of a prompt code,
            // so no PromptCode join is needed.
            var listThree = session.Query<TargetDataToUndo>(
                "SELECT tad.TargetId, tad.TargetDataId, tad.TimeStampUtc as DateTimeOfSession, 'Anecdote' || substr(tad.Text, 0, 15) || '...' AS PromptCodeName, t.ProgramName, t.Name, t.StudentCaseId FROM TargetAnecdoteData tad INNER JOIN Target t ON tad.TargetId = t.TargetId WHERE t.StudentCaseId = ? ORDER BY DateTimeOfSession DESC",
                false, studentCaseId).ToList();

            // Fluency rows show the duration in the label, as in 'Duration In Seconds: 45'.
            var listFour = session.Query<TargetDataToUndo>(
                "SELECT tfd.TargetId, tfd.TargetDataId, tfd.TimeStampUtc AS DateTimeOfSession, 'Duration In Seconds: ' || tfd.DurationInSeconds AS PromptCodeName, t.ProgramName, t.Name, t.StudentCaseId FROM TargetFluencyData tfd INNER JOIN Target t on tfd.TargetId = t.TargetID WHERE t.StudentCaseId = ? ORDER BY DateTimeOfSession DESC",
                false, studentCaseId).ToList();

            // Echoic rows select no label column, so PromptCodeName stays unset for them.
            var listFive = session.Query<TargetDataToUndo>(
                "SELECT ted.TargetId, ted.TargetDataId, ted.TimeStampUtc AS DateTimeOfSession, t.ProgramName, t.Name, t.StudentCaseId FROM TargetEchoicData ted INNER JOIN Target t on ted.TargetId = t.TargetId WHERE t.StudentCaseId = ? ORDER BY DateTimeOfSession DESC",
                false, studentCaseId).ToList();

            // Duration rows use the same 'Duration In Seconds: ' label as fluency rows.
            var listSix = session.Query<TargetDataToUndo>(
                "SELECT tdd.TargetId, tdd.TargetDataId, tdd.TimeStampUtc AS DateTimeOfSession, ('Duration In Seconds: ' ||  tdd.DurationInSeconds) AS PromptCodeName, t.ProgramName, t.Name, t.StudentCaseId FROM TargetDurationData tdd INNER JOIN Target t on tdd.TargetId = t.TargetId WHERE t.StudentCaseId = ? ORDER BY DateTimeOfSession DESC",
                false, studentCaseId).ToList();

            // Interval rows supply IntervalDataId as the id and show the interval number, as in
            // 'Interval: 3'.
            var listSeven = session.Query<TargetDataToUndo>(
                "SELECT tid.TargetId, tid.IntervalDataId as TargetDataId, tid.TimeStampUtc AS DateTimeOfSession,('Interval: ' ||  tid.IntervalNumber) AS PromptCodeName,t.ProgramName, t.Name, t.StudentCaseId FROM TargetIntervalData tid INNER JOIN Target t on tid.TargetId = t.TargetId WHERE t.StudentCaseId = ? ORDER BY DateTimeOfSession DESC",
                false, studentCaseId).ToList();

            // Quantity rows show the recorded amount, as in 'Quantity: 4'.
            var listEight = session.Query<TargetDataToUndo>(
                "SELECT tqd.TargetId, tqd.TargetDataId, tqd.TimeStampUtc AS DateTimeOfSession,('Quantity: ' ||  tqd.Quantity) AS PromptCodeName,t.ProgramName, t.Name, t.StudentCaseId FROM TargetQuantityData tqd INNER JOIN Target t on tqd.TargetId = t.TargetId WHERE t.StudentCaseId = ? ORDER BY DateTimeOfSession DESC",
                false, studentCaseId).ToList();

            // Accuracy data from TargetData also fills PromptCodeAbbrev alongside the prompt code
            // label.
            var listNine = session.Query<TargetDataToUndo>(
                "select d.TargetId, d.TargetDataId, d.TimeStampUtc AS DateTimeOfSession, t.ProgramName, t.Name, t.StudentCaseId, p.label as PromptCodeName, d.PromptCodeAbbrev " +
                                                                        "from TargetData d " +
                                                                        "inner join target t on t.targetId = d.TargetId " +
                                                                        "inner join PromptCode p on p.PromptCodeId = d.promptCodeid   " +
                                                                        "where t.studentCaseId = ? " +
                                                                        "order by DateTimeOfSession DESC",
                false, studentCaseId).ToList();

            // Union drops items that compare equal under TargetDataToUndo's equality; the
            // per-query ORDER BY clauses don't shape the result, because the merged list is
            // re-sorted newest first before Take(20). With 12 toilet rows and 15 accuracy rows,
            // for example, the 20 newest of those 27 are returned.
            return listOne.Union(listTwo).Union(listThree).Union(listFour).Union(listFive).Union(listSix).Union(listSeven).Union(listEight).Union(listNine).OrderByDescending(x => x.DateTimeOfSession).Take(20).ToList();
        }

        /// <summary>
        /// Returns the target's toilet entries whose LocalTime falls after midnight at the start of
        /// yesterday, so yesterday's and today's entries, newest first; the time filter runs in
        /// memory after all of the target's rows are loaded.
        /// </summary>
        public IList<ToiletData> GetPastToiletTrips(Guid targetId)
        {
            return session.Query<ToiletData>(@"select * from ToiletData where TargetId =?  order by TimeStampUTC DESC",
                false, targetId, DateTime.Today.AddDays(-1)).Where(x => x.LocalTime > DateTime.Today.AddDays(-1)).ToList();
        }

        /// <summary>
        /// The student's notes, newest first by TimeStampUtc.
        /// </summary>
        public IList<Note> GetNotes(Guid studentCaseId)
        {
            return session.Query<Note>(@"select * from Note where StudentCaseId = ? ORDER BY TimeStampUtc Desc",
                false, studentCaseId);
        }

        /// <summary>
        /// Loads every Document whose latest version isn't marked downloaded and keeps the first
        /// 10, so a caller gets at most ten per call.
        /// </summary>
        public IList<Document> GetDirtyDocuments()
        {
            return session.Query<Document>(@"select * from Document where LatestVersionDownloaded = ?", false, false).Take(10).ToList();
        }

        /// <summary>
        /// With no parentId, every document of the student marked SendToDevice is returned, not
        /// only top-level ones; with a parentId, only its direct children are. Folders sort ahead
        /// of files, then by name.
        /// </summary>
        public IList<Document> GetDocuments(Guid studentCaseId, Guid? parentId = null)
        {
            return
                parentId == null
                ? session.Query<Document>(@"select * from Document where StudentCaseId = ? and SendToDevice = 1 order by IsFolder Desc, Name", false, studentCaseId)
                : session.Query<Document>(@"select * from Document where StudentCaseId = ? And ParentId = ? and SendToDevice = 1 order by IsFolder Desc, Name", false, studentCaseId, parentId);
        }

        /// <summary>
        /// Unlike GetDocuments, this ignores SendToDevice and returns every document row for the
        /// student, folders first.
        /// </summary>
        public IList<Document> GetFolders(Guid studentCaseId)
        {
            return session.Query<Document>(@"select * from Document where StudentCaseId = ? order by IsFolder Desc, Name", false, studentCaseId);
        }

        /// <summary>
        /// Excludes both deleted and archived analyses, sorted by name.
        /// </summary>
        public IList<FunctionalAnalysis> GetFunctionalAnalysis(Guid studentCaseId)
        {
            return session.Query<FunctionalAnalysis>(@"select * from FunctionalAnalysis where StudentCaseId = ? AND IsDeleted = 0 AND Archived = 0 order by Name", false, studentCaseId);
        }

        /// <summary>
        /// Open sessions are those with no EndDateTimeUTC; that test runs in memory after the SQL
        /// filters by user, student and deletion.
        /// </summary>
        public IList<TeachingSessions> GetOpenTeachingSessionsForStudent(Guid userId, Guid studentCaseId)
        {
            var tSessions = session.Query<TeachingSessions>(@"select * from TeachingSessions where PortalUserId = ? AND StudentCaseId = ? AND IsDeleted = 0", false, userId, studentCaseId);
            return tSessions.Where(x => x.EndDateTimeUTC == null).ToList();

        }

        /// <summary>
        /// Each preference gets ItemCount from a correlated subquery that counts its PreferenceItem
        /// rows, so a preference with no items reports 0.
        /// </summary>
        public IList<V_Preference> GetPreferences(Guid studentCaseId)
        {
            return session.Query<V_Preference>(@"select Preference.PreferenceId, Preference.StudentCaseId, Preference.Name, Preference.Definition, Preference.Kind, Preference.Measurement, Preference.SessionDurationSeconds, Preference.MaxIntervalSeconds, Preference.NumberOfSessions, Preference.AllowOverride, Preference.Archived, Preference.IsDeleted, Preference.DateLastUpdated, (select Count(*) from PreferenceItem where PreferenceId = Preference.PreferenceId) AS ItemCount from Preference where StudentCaseId = ? AND IsDeleted = 0 AND Archived = 0 order by Name", false, studentCaseId);
        }

        /// <summary>
        /// Every ServiceLocation row, unfiltered.
        /// </summary>
        public IList<ServiceLocation> GetServiceLocations()
        {
            return session.Query<ServiceLocation>(@"select * from ServiceLocation", false);
        }

        public IList<Service> GetServices()
        {
            return session.Query<Service>(@"select * from Service", false);
        }

        /// <summary>
        /// The service with that id, or null when none exists.
        /// </summary>
        public Service GetService(Guid serviceId)
        {
            var services = session.Query<Service>(@"select * from Service where ServiceId = ?", false, serviceId);
            return services.FirstOrDefault();
        }
        /// <summary>
        /// Returns the organization's entries plus any whose OrganizationId is null or an empty
        /// string, which come back for every organization.
        /// </summary>
        public IList<FormEntries> GetFormEntriesByOrgId(Guid organizationId)
        {
            return session.Query<FormEntries>(@"select * from FormEntries where OrganizationId = ? OR OrganizationId IS NULL OR OrganizationId = ''", false, organizationId);
        }

        /// <summary>
        /// Excludes deleted entries, while GetAllFormEntries keeps them; both order by SortOrder.
        /// </summary>
        public IList<FormEntries> GetFormEntries(Guid formId)
        {
            return session.Query<FormEntries>(@"select * from FormEntries where FormId = ? AND IsDeleted = 0 order by SortOrder", false, formId);
        }

        public IList<FormEntries> GetAllFormEntries(Guid formId)
        {
            return session.Query<FormEntries>(@"select * from FormEntries where FormId = ? order by SortOrder", false, formId);
        }

        /// <summary>
        /// Every FormEntries row, across all forms and organizations.
        /// </summary>
        public IList<FormEntries> GetFormEntries()
        {
            return session.Query<FormEntries>(@"select * from FormEntries", false);
        }

        /// <summary>
        /// The entry with that id, or null.
        /// </summary>
        public FormEntries GetFormEntry(Guid formEntryId)
        {
            var results = session.Query<FormEntries>(@"select * from FormEntries where FormEntryId = ?", false, formEntryId);
            return results.FirstOrDefault();
        }

        public IList<SoapNoteResponse> GetSoapNoteResponsesForOrg(Guid organizationid)
        {
            return session.Query<SoapNoteResponse>(@"select * from SoapNoteResponse where OrganizationId = ?", false, organizationid);
        }

        /// <summary>
        /// Responses for one template and one student, unordered.
        /// </summary>
        public IList<SoapNoteResponse> GetSoapNoteResponses(Guid soapnoteTemplateId, Guid studentCaseId)
        {
            return session.Query<SoapNoteResponse>(@"select * from SoapNoteResponse where SoapNoteTemplateId = ? and StudentCaseId = ?", false, soapnoteTemplateId, studentCaseId);
        }

        public IList<SoapNoteResponse> GetSoapNoteResponsesForStudent(Guid studentCaseId)
        {
            return session.Query<SoapNoteResponse>(@"select * from SoapNoteResponse where StudentCaseId = ?", false, studentCaseId);
        }

        public IList<SoapNoteResponse> GetSoapNoteResponses(Guid formId)
        {
            return session.Query<SoapNoteResponse>(@"select * from SoapNoteResponse where FormId = ?", false, formId);
        }

        /// <summary>
        /// The response with that FormResponseId, or null.
        /// </summary>
        public SoapNoteResponse GetSoapNoteResponse(Guid formResponseId)
        {
            var results = session.Query<SoapNoteResponse>(@"select * from SoapNoteResponse where FormResponseId = ?", false, formResponseId);
            return results.FirstOrDefault();
        }

        public IList<FormResponseAnswers> GetFRAnswers()
        {
            return session.Query<FormResponseAnswers>(@"select * from FormResponseAnswers", false);
        }

        /// <summary>
        /// The first answer for the entry across all responses; with several responses the one
        /// returned is unspecified, since there is no ORDER BY.
        /// </summary>
        public FormResponseAnswers GetFormEntryAnswer(Guid formEntryId)
        {
            var results = session.Query<FormResponseAnswers>(@"select * from FormResponseAnswers where FormEntryId = ?", false, formEntryId);
            return results.FirstOrDefault();
        }

        public IList<FormResponseAnswers> GetFormResponseAnswers(Guid formResponseId)
        {
            return session.Query<FormResponseAnswers>(@"select * from FormResponseAnswers where FormResponseId = ?", false, formResponseId);
        }

        /// <summary>
        /// Parameters matching all three ids at once.
        /// </summary>
        public IList<FormEntryParameters> GetFormEntryParameters(Guid formEntityId, Guid formId, Guid formAnswerTypeId)
        {
            return session.Query<FormEntryParameters>(@"select * from FormEntryParameters where FormEntryId = ? and FormId = ? and FormAnswerTypeId = ?", false, formEntityId, formId, formAnswerTypeId);
        }

        public IList<FormEntryParameters> GetFormEntryParameters(Guid organizationId)
        {
            return session.Query<FormEntryParameters>(@"select * from FormEntryParameters", false);
        }

        /// <summary>
        /// The draft lookup for one therapist, form and student, or null; DeleteDraftLookup removes
        /// rows by the same three keys.
        /// </summary>
        public FormsDraftLookup GetFormsDraftLookup(Guid therapistId, Guid formId, Guid studentCaseId)
        {
            return session
                .Query<FormsDraftLookup>(
                    @"select * from FormsDraftLookup where TherapistId  = ? AND FormId = ? AND StudentCaseId = ?",
                    false, therapistId, formId, studentCaseId)
                .FirstOrDefault();
        }
        /// <summary>
        /// The SOAP-note draft lookup for one therapist, response and student, or null;
        /// DeleteSoapNoteLookup removes rows by the same keys.
        /// </summary>
        public SoapNoteDraftLookup GetSoapNoteDraftLookup(Guid therapistId, Guid soapNoteResponseId, Guid studentCaseId)
        {
            return session
                .Query<SoapNoteDraftLookup>(
                    @"select * from SoapNoteDraftLookup where TherapistId  = ? AND SoapNoteResponseId = ? AND StudentCaseId = ?",
                    false, therapistId, soapNoteResponseId, studentCaseId)
                .FirstOrDefault();
        }

        /// <summary>
        /// All of a therapist's SOAP-note draft lookups for one student.
        /// </summary>
        public IList<SoapNoteDraftLookup> GetSoapNoteDraftLookups(Guid therapistId, Guid studentCaseId)
        {
            return session
                .Query<SoapNoteDraftLookup>(
                    @"select * from SoapNoteDraftLookup where TherapistId  = ?  AND StudentCaseId = ?",
                    false, therapistId, studentCaseId);
        }

        /// <summary>
        /// Deletes by the same three keys that GetSoapNoteDraftLookup reads by, so that lookup
        /// returns null afterwards.
        /// </summary>
        public void DeleteSoapNoteLookup(Guid therapistId, Guid soapNoteResponseId, Guid studentCaseId)
        {
            BatchQuery("delete from SoapNoteDraftLookup where TherapistId  = ? AND SoapNoteResponseId = ? AND StudentCaseId = ?",
                therapistId, soapNoteResponseId, studentCaseId);
        }

        public void DeleteDraftLookup(Guid therapistId, Guid formId, Guid studentCaseId)
        {
            BatchQuery("delete from FormsDraftLookup where TherapistId  = ? AND FormId = ? AND StudentCaseId = ?",
                therapistId, formId, studentCaseId);
        }

        /// <summary>
        /// orgStudentId is matched against LogId, and the log type is bound as its int value; the
        /// result is null when no row exists, which UpdateLastSyncDate uses to choose between
        /// insert and update.
        /// </summary>
        public SyncLog GetSyncLog(Guid orgStudentId, SyncLogType syncLogType)
        {
            return session
                .Query<SyncLog>(@"select * from SyncLog where LogId  = ? AND LogType = ?",
                                false, orgStudentId, (int)syncLogType)
                .FirstOrDefault();
        }

        /// <summary>
        /// The first row for the OS type, or null.
        /// </summary>
        public SupportedMobileVersion GetSupportedMobileVersion(string osType)
        {
            var versions = session.Query<SupportedMobileVersion>(@"select * from SupportedMobileVersion where OsType = ?",
                false, osType);
            return versions.FirstOrDefault();
        }

        /// <summary>
        /// Updates the row matched by OsType; any exception is caught and written to the console,
        /// so the caller is never told the update failed, and no row changes if that OsType is
        /// absent.
        /// </summary>
        public void UpdateSupportedMobileVersion(SupportedMobileVersion supportedMobileVersion)
        {
            try
            {
                var sql = "UPDATE SupportedMobileVersion set " +
                            "CurrentActive = ?, " +
                            "MinimumSupported = ?  " +
                            "WHERE OsType = ?";
                BatchQuery(sql, supportedMobileVersion.CurrentActive, supportedMobileVersion.MinimumSupported, supportedMobileVersion.OsType);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Error " + ex.Message);
            }
        }

        /// <summary>
        /// Helper for UpdateLastSyncDate; like the other sync-log writes, it prints errors and
        /// swallows them.
        /// </summary>
        private void InsertIntoSyncLog(Guid logId, SyncLogType type, DateTime syncDate)
        {
            try
            {
                session.ExecuteNonQuery("INSERT INTO SyncLog (LogId, LastSyncDate, LogType) " +
                                        "VALUES(?, ?, ?)", logId, syncDate, (int)type);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error " + ex.Message);
            }
        }

        /// <summary>
        /// Works as an upsert: it reads the log first, inserting a row when none exists and
        /// otherwise overwriting LastSyncDate. Only the write steps are guarded, so an exception
        /// from the GetSyncLog read still reaches the caller.
        /// </summary>
        public void UpdateLastSyncDate(Guid logId, SyncLogType type, DateTime syncDate)
        {
            //insert the SyncLog if it doesnt exist
            if (GetSyncLog(logId, type) == null)
            {
                InsertIntoSyncLog(logId, type, syncDate);
            }
            else
            {
                try
                {
                    var sql = "UPDATE SyncLog set LastSyncDate = ? WHERE LogId = ? and LogType = ?";
                    session.ExecuteNonQuery(sql, syncDate, logId, (int)type);

                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("Error " + ex.Message);
                }
            }
        }

        public void DeleteSyncLog(Guid logId, SyncLogType syncLogType)
        {
            // Removes the log for the id and type, so the next UpdateLastSyncDate inserts a new
            // row.
            BatchQuery(@"DELETE from SyncLog where LogId  = ? AND LogType = ?", logId, (int)syncLogType);
        }

        /// <summary>
        /// The queue entry for one student and user, or null.
        /// </summary>
        public StudentSyncQueue GetStudentSyncQueueByStudentId(Guid studentId, Guid userId)
        {
            return session.Query<StudentSyncQueue>(@"select * from StudentSyncQueue where StudentId = ? AND UserId = ?",
                false, studentId, userId).FirstOrDefault();
        }

        /// <summary>
        /// Counts by loading all of the user's queue rows into memory.
        /// </summary>
        public int StudentSyncQueueCount(Guid userId)
        {
            return session.Query<StudentSyncQueue>(@"select * from StudentSyncQueue where UserId = ?",
                false, userId).Count();
        }

        public List<StudentSyncQueue> GetStudentSyncQueueByUserId(Guid userId)
        {
            return session.Query<StudentSyncQueue>(@"select * from StudentSyncQueue where UserId = ?",
                false, userId).ToList();
        }

        /// <summary>
        /// Status here is a plain int, written to the row for this student and user.
        /// </summary>
        public void UpdateStatusStudentSyncQueue(Guid studentId, int status, Guid userId)
        {
            var sql = "UPDATE StudentSyncQueue set Status = ? WHERE StudentId = ? AND UserId = ?";
            session.ExecuteNonQuery(sql, status, studentId, userId);

        }

        /// <summary>
        /// Removes every queue row with this status, for all users.
        /// </summary>
        public void RemoveAddedStudentSyncQueue(int status)
        {
            var sql = "DELETE from StudentSyncQueue WHERE Status = ?";
            session.ExecuteNonQuery(sql, status);
        }

        public void RemoveStudentSyncQueue(Guid studentId, Guid userId)
        {
            var sql = "DELETE from StudentSyncQueue WHERE StudentId = ? AND UserId = ?";
            session.ExecuteNonQuery(sql, studentId, userId);
        }

        /// <summary>
        /// The user's queue rows that have the given status.
        /// </summary>
        public List<StudentSyncQueue> GetStudentsByStatus(int status, Guid userId)
        {
            return session.Query<StudentSyncQueue>("select * from StudentSyncQueue where Status = ? AND UserId = ?",
                false, status, userId).ToList();
        }

        /// <summary>
        /// Empties the queue for every user; the interpolated string has no holes, so the statement
        /// is fixed.
        /// </summary>
        public void ClearSyncQueue()
        {
            var sql = $"DELETE from StudentSyncQueue";
            session.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// All UserStudent rows for the user.
        /// </summary>
        public List<UserStudent> GetStudentUsersByUserId(Guid userId)
        {
            return session.Query<UserStudent>(@"select * from UserStudent where UserId = ?",
                false, userId).ToList();
        }

        /// <summary>
        /// Deletes using the entity's StudentId and UserId.
        /// </summary>
        public void DeleteStudentUser(UserStudent userStudent)
        {
            BatchQuery("DELETE from UserStudent where StudentId  = ? AND UserId = ?", userStudent.StudentId, userStudent.UserId);
        }

        /// <summary>
        /// The parameters arrive as userId then studentId but are bound as studentId then userId,
        /// matching the placeholder order in the SQL.
        /// </summary>
        public void DeleteStudentUser(string userId, string studentId)
        {
            BatchQuery("DELETE from UserStudent where StudentId  = ? AND UserId = ?", studentId, userId);
        }

        /// <summary>
        /// Removes every UserStudent row for the user.
        /// </summary>
        public void RemoveAllStudentsForUser(Guid userId)
        {
            var sql = "DELETE from UserStudent where UserId = ?";
            session.ExecuteNonQuery(sql, userId);

        }

        /// <summary>
        /// Returns full Preference rows under the same filter and order as GetPreferences, without
        /// the item count.
        /// </summary>
        public IList<Preference> GetPreferenceAssessments(Guid studentCaseId)
        {
            return session.Query<Preference>(@"select * from Preference where StudentCaseId = ? AND IsDeleted = 0 AND Archived = 0 order by Name", false, studentCaseId);
        }

        /// <summary>
        /// Loads one entity by id through the session; the constraints require a class with a
        /// parameterless constructor that implements IEntity.
        /// </summary>
        public T Get<T>(Guid id) where T : class, IEntity, new()
        {
            return session.Load<T>(id);
        }

        /// <summary>
        /// Builds the display summary for one target on one calendar day: each kind loads all of
        /// its data rows for the target, keeps those whose LocalTime date equals day's date, and
        /// orders them by time. A kind with no case here returns the summary with its default
        /// values.
        /// </summary>
        public TargetDataSummary GetDataSummaryForTarget(Target target, DateTime day)
        {
            var targetDataSummary = new TargetDataSummary();
            switch (target.TargetKind)
            {
                // Discrete and CondDis share TargetData rows: Trials is the prompt abbreviations
                // joined by spaces, and TrialCount is the number of rows.
                case (int)TargetKind.Discrete:
                case (int)TargetKind.CondDis:
                    var data =
                       session.GetAllByFK<TargetData>("TargetId", target.TargetId).Where(x => x.LocalTime.Date == day.Date).OrderBy(x => x.LocalTime);
                    var correctAnswers = data.Select(x => x.IndependentResponse);
                    var trials = data.Select(x => x.PromptCodeAbbrev);
                    targetDataSummary.Trials = string.Join(" ", trials);
                    targetDataSummary.TrialCount = correctAnswers.Count();
                    // Percentage of rows with IndependentResponse true: 2 of 3 gives 66.666...,
                    // shown as '66.67%'; 3 of 3 gives '100%'; and a day with no rows gives '0%'
                    // instead of dividing by zero.
                    double percentage = correctAnswers.Count() == 0 ? 0 : ((correctAnswers.Where(x => x == true).Count() * 1.0) / (correctAnswers.Count() * 1.0)) * 100;
                    targetDataSummary.Percentage = string.Format("{0:0.##}%", percentage);
                    break;
                case (int)TargetKind.Toileting:
                    // Only the time of day of each toilet entry is kept.
                    var toiletData = session.GetAllByFK<ToiletData>("TargetId", target.TargetId).Where(x => x.LocalTime.Date == day.Date).OrderBy(x => x.LocalTime).Select(x => x.LocalTime.TimeOfDay);
                    var str = "";
                    foreach (var time in toiletData)
                    {
                        // Each TimeSpan is turned into a string and parsed back as a DateTime so
                        // that '{0:t}' can print it as a short time in the current culture; 09:05
                        // and 13:30 become '9:05 AM, 1:30 PM' under en-US.
                        var dt = Convert.ToDateTime(time.ToString());
                        var timestr = string.Format("{0:t}", dt);
                        // The first time starts the string, and each later one is appended after
                        // ', '.
                        str = str == "" ? timestr : string.Join(", ", new string[] { str, timestr });
                    }
                    targetDataSummary.Trials = str;
                    targetDataSummary.TrialCount = toiletData.Count();
                    targetDataSummary.Percentage = toiletData.Count().ToString() + " trials";
                    break;
                case (int)TargetKind.Quantity:
                    var quantityData = session.GetAllByFK<TargetQuantityData>("TargetId", target.TargetId).Where(x => x.LocalTime.Date == day.Date).OrderBy(x => x.LocalTime);
                    var quantities = quantityData.Select(x => x.Quantity);
                    targetDataSummary.Percentage = quantityData.Count().ToString() + " trials";
                    // Quantities are joined with commas, so three entries give Trials such as '3,
                    // 5, 2' and Percentage '3 trials'.
                    targetDataSummary.Trials = string.Join(", ", quantities);
                    targetDataSummary.TrialCount = quantityData.Count();
                    break;
                case (int)TargetKind.Echoic:
                    var echoicData = session.GetAllByFK<TargetEchoicData>("TargetId", target.TargetId).Where(x => x.LocalTime.Date == day.Date).OrderBy(x => x.LocalTime);
                    var echoicX = "";
                    // Adds one 'X ' per entry, so three echoic entries give 'X X X ', with a
                    // trailing space.
                    for (int i = 0; i < echoicData.Count(); i++)
                    {
                        echoicX += "X ";
                    }
                    targetDataSummary.Trials = echoicX;
                    targetDataSummary.Percentage = echoicData.Count().ToString() + " trials";
                    targetDataSummary.TrialCount = echoicData.Count();
                    break;
                case (int)TargetKind.Anecdotal:
                    var anecdoteData = session.GetAllByFK<TargetAnecdoteData>("TargetId", target.TargetId).Where(x => x.LocalTime.Date == day.Date).OrderBy(x => x.LocalTime);
                    var anecdoteX = "";
                    // Same 'X ' per entry as the echoic case.
                    for (int i = 0; i < anecdoteData.Count(); i++)
                    {
                        anecdoteX += "X ";
                    }
                    targetDataSummary.Trials = anecdoteX;
                    targetDataSummary.Percentage = anecdoteData.Count().ToString() + " trials";
                    targetDataSummary.TrialCount = anecdoteData.Count();
                    break;
                case (int)TargetKind.Duration:
                    // Each duration is formatted with ToFormattedTime before the comma join.
                    var durationData = session.GetAllByFK<TargetDurationData>("TargetId", target.TargetId).Where(x => x.LocalTime.Date == day.Date).OrderBy(x => x.LocalTime)
                        .Select(x => x.DurationInSeconds.ToFormattedTime());
                    targetDataSummary.Trials = string.Join(", ", durationData);
                    targetDataSummary.Percentage = durationData.Count().ToString() + " trials";
                    targetDataSummary.TrialCount = durationData.Count();
                    break;
                case (int)TargetKind.Fluency:
                    // Rate per minute is Count divided by the duration in minutes, rounded to two
                    // places: 30 responses over 90 seconds gives 30 / 1.5 = 20, and 10 over 45
                    // seconds gives 13.33.
                    var fluencyData = session.GetAllByFK<TargetFluencyData>("TargetId", target.TargetId).Where(x => x.LocalTime.Date == day.Date).OrderBy(x => x.LocalTime)
                        .Select(x => Math.Round(((x.Count * 1.0) / ((x.DurationInSeconds * 1.0) / 60.0)), 2));
                    targetDataSummary.Trials = string.Join(", ", fluencyData);
                    targetDataSummary.Percentage = fluencyData.Count().ToString() + " trials";
                    targetDataSummary.TrialCount = fluencyData.Count();
                    break;
                case (int)TargetKind.TaskAnalysis:
                    // Step rows collapse to distinct TrialIds, so a five-step trial counts once;
                    // steps from trials A, A and B give 2 trials.
                    var tasteps = session.GetAllByFK<TAStepData>("targetId", target.TargetId).Where(x => x.LocalTime.Date == day.Date).OrderBy(x => x.LocalTime).Select(x => x.TrialId).Distinct();
                    var taX = "";
                    for (int i = 0; i < tasteps.Count(); i++)
                    {
                        taX += "X ";
                    }
                    targetDataSummary.Trials = taX;
                    targetDataSummary.Percentage = tasteps.Count().ToString() + " trials";
                    targetDataSummary.TrialCount = tasteps.Count();
                    break;
                case (int)TargetKind.Frequency:
                    targetDataSummary.Trials = ""; //No Trails for Frequency Count
                    // Frequency uses the counter stored on the target rather than dated data rows,
                    // so the day argument has no effect for this kind; ResetAllDailyData zeroes
                    // this counter.
                    targetDataSummary.Percentage = "Count: " + target.FrequencyCount.ToString();
                    targetDataSummary.TrialCount = target.FrequencyCount;
                    break;
            }
            return targetDataSummary;
        }

        /// <summary>
        /// Joins each TA step data row to its Step for the name and display order, newest first,
        /// then keeps rows whose LocalTime falls after the start of yesterday.
        /// </summary>
        public IList<V_TAStepData> GetPastTAData(Guid targetId)
        {
            return session.Query<V_TAStepData>(@"select TAStepData.DataId, TAStepData.Correct, Step.Name, Step.DisplayOrder, TAStepData.Abbreviation, TAStepData.TimestampUtc, TAStepData.TimeStampOffset, TAStepData.TrialId, TAStepData.TherapistId from TAStepData inner join Step on Step.StepId = TAStepData.StepId where TAStepData.TargetId =? order by TimeStampUtc DESC",
                false, targetId).Where(x => x.LocalTime > DateTime.Today.AddDays(-1)).ToList();
        }

        /// <summary>
        /// Returns the student's first partial-interval session with its data rows attached, or
        /// null when none exists, in which case the second query is skipped.
        /// </summary>
        public PartialIntervalSession GetPartialIntervalSession(Guid studentCaseId)
        {
            var result = session.Query<PartialIntervalSession>(@"select * from PartialIntervalSession WHERE StudentCaseId = ?", false, studentCaseId).FirstOrDefault();
            if (result != null)
            {
                result.SessionData = session.Query<PartialIntervalSessionData>(
                    @"select * from PartialIntervalSessionData WHERE SessionId = ?", false, result.SessionId).ToList();
            }
            return result;
        }

        /// <summary>
        /// Uses the same yesterday-and-today window, applied in memory, as GetPastToiletTrips.
        /// </summary>
        public IList<TargetAnecdoteData> GetPastAnecdotalData(Guid targetId)
        {
            return session.Query<TargetAnecdoteData>(@"select * from TargetAnecdoteData where TargetId =? order by TimeStampUTC DESC",
                false, targetId).Where(x => x.LocalTime > DateTime.Today.AddDays(-1)).ToList();
        }

        /// <summary>
        /// Same in-memory yesterday-and-today window.
        /// </summary>
        public IList<TargetEchoicData> GetPastEchoicData(Guid targetId)
        {
            return session.Query<TargetEchoicData>(@"select * from TargetEchoicData where TargetId =? order by TimeStampUTC DESC",
                false, targetId).Where(x => x.LocalTime > DateTime.Today.AddDays(-1)).ToList();
        }

        /// <summary>
        /// Same in-memory yesterday-and-today window, over TargetData rows.
        /// </summary>
        public IList<TargetData> GetPastAccuracyData(Guid targetId)
        {
            return session.Query<TargetData>(@"select * from TargetData where TargetId =? order by TimeStampUTC DESC",
                false, targetId).Where(x => x.LocalTime > DateTime.Today.AddDays(-1)).ToList();
        }

        /// <summary>
        /// One day of history, the same window as the other GetPast methods.
        /// </summary>
        public IList<TargetDurationData> GetPastDurationData(Guid targetId)
        {
            return GetPastDurationData(targetId, 1);
        }

        /// <summary>
        /// The window grows with daysOfHistory: with 3, the cutoff is midnight three days before
        /// today, so entries from those three days and from today are returned.
        /// </summary>
        public IList<TargetDurationData> GetPastDurationData(Guid targetId, int daysOfHistory)
        {
            return session.Query<TargetDurationData>(@"select * from TargetDurationData where TargetId =? order by TimeStampUTC DESC",
                false, targetId, DateTime.Today.AddDays(-daysOfHistory)).Where(x => x.LocalTime > DateTime.Today.AddDays(-daysOfHistory)).ToList();
        }

        public IList<TargetQuantityData> GetPastQuantityData(Guid targetId)
        {
            // Same in-memory yesterday-and-today window.
            return session.Query<TargetQuantityData>(@"select * from TargetQuantityData where TargetId =?  order by TimeStampUTC DESC",
                false, targetId).Where(x => x.LocalTime > DateTime.Today.AddDays(-1)).ToList();
        }

        public IList<TargetFluencyData> GetPastFluencyData(Guid targetId)
        {
            // Sorted by TimeStamp instead of TimeStampUTC, then filtered to the same
            // yesterday-and-today window.
            return session.Query<TargetFluencyData>(@"select * from TargetFluencyData where TargetId =? order by TimeStamp DESC",
                false, targetId).Where(x => x.LocalTime > DateTime.Today.AddDays(-1)).ToList();
        }

        /// <summary>
        /// The condition with that id, or null.
        /// </summary>
        public Condition GetCondition(Guid conditionId)
        {
            return session.Query<Condition>(@"select * from Condition where ConditionId = ? ", false, conditionId).FirstOrDefault();
        }

        public IList<Condition> GetConditions()
        {
            return session.GetAll<Condition>();
        }

        /// <summary>
        /// The newest data point by TimeStamp for the analysis, condition and behavior triple, or
        /// null.
        /// </summary>
        public FunctionalAnalysisData GetLastFADataPoint(Guid functionalAnalysisId, Guid conditionId, Guid behaviorId)
        {
            return session.Query<FunctionalAnalysisData>(
                @"select * from FunctionalAnalysisData where FunctionalAnalysisId = ? and ConditionId = ? and BehaviorId = ? order by TimeStamp DESC",
                false, functionalAnalysisId, conditionId, behaviorId).FirstOrDefault();
        }

        /// <summary>
        /// The analysis's sessions in ascending Sequence.
        /// </summary>
        public IList<FuntionalAnalysisOrderedSession> GetSessions(Guid functionalAnalysisId)
        {
            return session.Query<FuntionalAnalysisOrderedSession>(
                "select * from FuntionalAnalysisOrderedSession where FunctionalAnalysisId = ? order by Sequence ASC",
                false, functionalAnalysisId);
        }

        public FuntionalAnalysisOrderedSession GetSessionsById(Guid sessionId)
        {
            // The session with that id, or null.
            return session.Query<FuntionalAnalysisOrderedSession>(
                "select * from FuntionalAnalysisOrderedSession where OrderedSessionId = ? order by Sequence ASC",
                false, sessionId).FirstOrDefault();
        }

        public IList<User> GetUsers()
        {
            return session.Query<User>(@"select * from User", false);
        }

        public IList<Reminder> GetReminders(Guid studentCaseId)
        {
            // The student's reminders, unordered.
            return session.Query<Reminder>(@"select * from Reminder where StudentCaseId = ?", false, studentCaseId);
        }

        public IList<QuadeVio.Catalyst.Domain.Assessments.PreferenceItem> GetPreferenceItems(Guid id)
        {
            return session.Query<QuadeVio.Catalyst.Domain.Assessments.PreferenceItem>(
                @"select * from PreferenceItem where PreferenceId = ?",
                false, id);
        }

        /// <summary>
        /// Returns the entry for the key only while it is unexpired, meaning its TimeStamp is later
        /// than the current UTC time minus TimeToLive seconds. With TimeToLive 300, an entry
        /// stamped 4 minutes ago is returned and one stamped 6 minutes ago gives null; a null
        /// TimeToLive counts as 0, so the TimeStamp must then lie in the future.
        /// </summary>
        public TemporaryStorage GetTemporaryStorage(Guid id)
        {
            return session.Query<TemporaryStorage>(
                @"select * from TemporaryStorage where Key = ? ",
                false, id).Where(where => where.TimeStamp > DateTime.UtcNow.AddSeconds(-where.TimeToLive.GetValueOrDefault())).FirstOrDefault();
        }

        /// <summary>
        /// Same key lookup with no expiry check, so a stale entry is still returned.
        /// </summary>
        public TemporaryStorage GetDraftForm(Guid id)
        {
            return session.Query<TemporaryStorage>(
                @"select * from TemporaryStorage where Key = ? ",
                false, id).FirstOrDefault();
        }

        /// <summary>
        /// Flush is called right after Delete, so the removal is pushed through the session before
        /// the method returns.
        /// </summary>
        public void DeleteStorage(TemporaryStorage storage)
        {
            session.Delete(storage);
            session.Flush();
        }

        /// <summary>
        /// Only completed item data for the preference, newest first.
        /// </summary>
        public IList<PreferenceItemData> GetPreferenceResults(Guid id)
        {
            return session.Query<PreferenceItemData>(
                @"select * from PreferenceItemData where PreferenceId = ? and IsComplete = 1 order by TimeStamp Desc",
                false, id);
        }

        /// <summary>
        /// Completed item data for one session, unordered.
        /// </summary>
        public IList<PreferenceItemData> GetPreferenceResultsBySessionId(Guid id)
        {
            return session.Query<PreferenceItemData>(
                @"select * from PreferenceItemData where SessionId = ? and IsComplete = 1",
                false, id);
        }

        /// <summary>
        /// The join to Target limits results to schedules referenced by at least one target, and
        /// DISTINCT keeps a schedule used by several targets from repeating.
        /// </summary>
        public IList<IntervalSchedule> GetIntervalSchedules(Guid studentCaseId)
        {
            return session.Query<IntervalSchedule>(@"select distinct IntervalSchedule.* from IntervalSchedule JOIN Target ON Target.IntervalScheduleId = IntervalSchedule.IntervalScheduleId where IntervalSchedule.StudentCaseId = ? and IntervalSchedule.IsDeleted = 0", false, studentCaseId);
        }

        public IList<Target> GetIntervalTargets(Guid studentCaseId, Guid intervalScheduleId, TargetStatus status)
        {
            // Reuses the status-and-kind query for Interval targets and narrows to the one
            // schedule in memory.
            return GetTargetsByStatusAndType(status, TargetKind.Interval, studentCaseId).Where(x => x.IntervalScheduleId == intervalScheduleId).ToList();
        }

        public IList<TargetNote> GetPastTargetNotes(Guid targetId)
        {
            // Same in-memory yesterday-and-today window as the other GetPast methods.
            return session.Query<TargetNote>(@"select * from TargetNote where TargetId =? order by TimeStampUTC DESC",
                false, targetId).Where(x => x.LocalTime > DateTime.Today.AddDays(-1)).ToList();
        }

        /// <summary>
        /// Counts every AssignedStudent row for all users by loading them into memory.
        /// </summary>
        public int GetAssignedCount()
        {
            return session.Query<AssignedStudent>("select * from AssignedStudent", false).Count();
        }

        /// <summary>
        /// Inserts a row with ten columns, bound in the same order as the placeholders; the caller
        /// supplies every id, including SoapNoteResponseId.
        /// </summary>
        public void CreateSoapNote(Domain.SoapNoteResponse soapNote)
        {
            BatchQuery("INSERT INTO SoapNoteResponse (" +
                        "SoapNoteResponseId, " +
                        "SoapNoteTemplateId, " +
                        "OrganizationId, " +
                        "FormId, " +
                        "StudentCaseId, " +
                        "PortalUserId, " +
                        "FormResponseId, " +
                        "ResponseTimeStampUtc, " +
                        "DateLastUpdated, " +
                        "TherapistName" +
                        ")" +
                        "VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                soapNote.SoapNoteResponseId,
                soapNote.SoapNoteTemplateId,
                soapNote.OrganizationId,
                soapNote.FormId,
                soapNote.StudentCaseId, soapNote.PortalUserId,
                soapNote.FormResponseId, soapNote.ResponseTimeStampUtc,
                soapNote.DateLastUpdated, soapNote.TherapistName);
        }

        public void CreateAnswer(FormResponseAnswers answer)
        {
            // Inserts one answer row using the ids already set on the object.
            BatchQuery("INSERT INTO FormResponseAnswers (" +
                        "FormResponseAnswerId, " +
                        "FormResponseId, " +
                        "FormEntryId, " +
                        "Answer" +
                        ")" +
                        "VALUES(?, ?, ?, ?)",
                answer.FormResponseAnswerId,
                answer.FormResponseId,
                answer.FormEntryId,
                answer.Answer);
        }

        /// <summary>
        /// Overwrites the response, entry and answer of the row with FormResponseAnswerId, which is
        /// bound last to match the WHERE placeholder; no row changes if that id is absent.
        /// </summary>
        public void UpdateAnswer(FormResponseAnswers answer)
        {
            var sql = "UPDATE FormResponseAnswers set FormResponseId = ?," +
                                                      " FormEntryId = ?," +
                                                      " Answer = ?" +
                                                "  WHERE FormResponseAnswerId = ?";
            BatchQuery(sql, answer.FormResponseId, answer.FormEntryId, answer.Answer, answer.FormResponseAnswerId);
        }
    }
}
