/*
 * Pulls one student's record from the selective sync API and mirrors it into two local stores: a
 * SQL store, read through the session exposed by AppSingleton.Repository, and a Realm store built
 * from RealmDomain objects, both written through the unit of work's StudentRepository.
 * GetStudentsAsync gets a token, builds the URL, times the request, wraps the single response in a
 * list and passes that list to SaveSQL first and SaveRealm second. Both save methods walk the same
 * list with the same rule: a record flagged IsDeleted is removed and any other record is written.
 * An exception in the fetch or in either save is logged and turned into a false result.
 */
namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    using QuadeVio.Catalyst.Domain;
    using QuadeVio.Catalyst.Infrastructure.Repositories;
    using QuadeVio.Catalyst.Infrastructure.Services;
    using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
    using QuadeVio.Catalyst.Models.Read;
    using QuadeVio.Catalyst.RealmDomain;
    using QuadeVio.Catalyst.Shared;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;


    /// <summary>
    /// HttpCallLog and TrackException are not declared in this class, so they resolve through
    /// BaseClient, whose constructor receives the same unit of work.
    /// </summary>
    public class StudentClient : BaseClient
    {
        /// <summary>
        /// Dependencies are fixed at construction. unitOfWork is kept here as well as passed to the
        /// base constructor so that both save methods can reach StudentRepository.
        /// </summary>
        private IRequestProvider requestProvider;
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;
        /// <summary>
        /// Log text for every failure caught in GetStudentsAsync, whether it comes from the request
        /// or from either save.
        /// </summary>
        private const string message = "Error syncing student";

        /// <summary>
        /// Route prefix that GetStudentsAsync extends with
        /// /{organizationId}/student/{studentCaseId} and the updated query value. The target,
        /// target note and teaching session clients use the same prefix.
        /// </summary>
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        /// <summary>
        /// No null checks are made here. A null dependency only surfaces when GetStudentsAsync
        /// first uses it, where it is caught and reported as false.
        /// </summary>
        public StudentClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// Returns true once the fetch and both saves finish, including when the server sends
        /// nothing, and false when any step throws, so exceptions do not escape. ticks is sent
        /// unchanged: with an endpoint E the request goes to
        /// E/v1/selectivesyncv2/organization/{organizationId}/student/{studentCaseId}?updated={ticks}.
        /// </summary>
        public async Task<bool> GetStudentsAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                // Timing starts before the token fetch, so the logged duration covers the token
                // call and the HTTP request. The local saves are excluded because they run after
                // Stop.
                Stopwatch watch = new Stopwatch();
                watch.Start();
                List<StudentModel> students = new List<StudentModel>();
                string authToken = await authTokenService.GetToken();

                var url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}?updated={ticks}";

                // The response is a single StudentModel, not a list. GetResult waits for the
                // request synchronously and rethrows its exception unwrapped, so the catch below
                // sees the original error.
                var result = requestProvider.GetAsync<StudentModel>(url, authToken).GetAwaiter().GetResult();

                watch.Stop();
                // Logged before the null check, so an empty response still records a timed call.
                HttpCallLog("GetStudentsAsync", watch.Elapsed, organizationId, studentCaseId);

                // Wrapping the one result in a list lets both save methods share their list loops.
                // When the server returns null, the list stays empty, both saves write nothing,
                // and the method still returns true.
                if (result != null)
                {
                    students.Add(result);
                }

                // SQL is written before Realm. If SaveSQL throws, SaveRealm never runs and the
                // method returns false. A Realm failure is raised only after SaveSQL has already
                // run.
                SaveSQL(students);
                SaveRealm(students);

                return true;
            }
            catch (Exception ex)
            {
                // The same exception goes to BaseClient's tracking and to Serilog with the fixed
                // message.
                TrackException(ex, "GetStudentsAsync");
                Serilog.Log.Error(ex, message);
                return false;
            }
        }

        /// <summary>
        /// Mirrors each record into Realm, keyed by the string form of StudentCaseId. Deletion is a
        /// lookup followed by Delete, so a record that Realm never held is skipped. Every other
        /// record is rebuilt in full and passed to Save, whether or not it already exists there.
        /// </summary>
        private void SaveRealm(List<StudentModel> students)
        {
            if (students == null) { return; };

            foreach (StudentModel student in students)
            {
                // Realm lookups use the Guid's string form, while the SQL path below uses the Guid
                // itself.
                var id = student.StudentCaseId.ToString();

                if (student.IsDeleted)
                {
                    // Delete takes the Realm object rather than an id, so the record is fetched
                    // first; a missing record is simply skipped.
                    RealmDomain.Student realmStudent = unitOfWork.StudentRepository.GetById(id);

                    if (realmStudent != null)
                    {
                        unitOfWork.StudentRepository.Delete(realmStudent);
                    }

                    continue;
                }

                // The constructor takes every setting positionally, so the argument order must
                // match RealmDomain.Student's parameter list. Swapping two values of the same type
                // would still compile and store them in the wrong fields. IsDeleted is always
                // false here because deleted records continued above.
                var realmDomain = new RealmDomain.Student(student.StudentCaseId, student.OrganizationId, student.FirstName, student.LastName,
                    student.StudentCode, student.Active, student.Gender, student.IsDeleted, student.MomentaryTimeSampleIntervalInSeconds,
                    student.TimeZone,  student.ScoreTaskAnalysisAsPrompt, student.ShowBehaviorsOnBottom,  student.BaselineTrialsRequired, student.AutoStartMomentary,
                    student.UseStudentPromptCodes, student.BaselineTrialsPerDay, student.TallyButtonMode, 
                    student.CorrectionTrials, student.MaintenanceLevelToPullFrom, student.AdvanceDelayCorrectOnly,
                    student.MomentumType, student.MomentumProbes, student.KeepPromptingOnceDDTMet, student.SelectionMode,
                    student.ExcludeTargetsFromMaintenanceLevel, student.LockSessionSettings,
                    student.PartialIntervalInSeconds, student.PartialIntervalRecordSeconds, student.CurrentIntervalNumber, student.PlaySoundForInterval,
                    student.LockIntervalSettings, student.MomentaryPopupDuration
                    , student.UsePromptDelays, student.DelayInterval, student.MaxDelay, student.AdvanceDelayAfter, student.RegressDelayAfter,
                    student.RequireTimeSheet, student.RequireGPS, student.RequireSignature, student.IsUsingTeachingSessions, student.RequireSoapNotes);

                // Save gets a freshly built object for both new and existing students; this path
                // never reads before it writes.
                unitOfWork.StudentRepository.Save(realmDomain);
            }
        }

        /// <summary>
        /// Writes each record into the SQL store. Deleted records are removed by StudentCaseId
        /// without a lookup. The rest are read through the shared session and then either created
        /// or updated in place.
        /// </summary>
        private void SaveSQL(List<StudentModel> students)
        {
            foreach (StudentModel student in students)
            {

                if (student.IsDeleted)
                {
                    // Removed by the Guid key without loading the entity first.
                    unitOfWork.StudentRepository.Delete(student.StudentCaseId);
                    continue;
                }
                // A null result means the student is not stored locally and selects the create
                // branch. A non-null result is the existing entity that the else branch changes.
                var current = AppSingleton.Repository.Session.Get<QuadeVio.Catalyst.Domain.Student>(student.StudentCaseId);
                if (current == null)
                {
                    // A new row copies every synced field, including the StudentCaseId key.
                    // IsDeleted is false here for the same reason as in SaveRealm.
                    QuadeVio.Catalyst.Domain.Student stu = new QuadeVio.Catalyst.Domain.Student
                    {
                        StudentCaseId = student.StudentCaseId, OrganizationId = student.OrganizationId, FirstName = student.FirstName,
                        LastName = student.LastName, StudentCode = student.StudentCode, Active = student.Active, IsDeleted = student.IsDeleted, MomentaryTimeSampleIntervalInSeconds = student.MomentaryTimeSampleIntervalInSeconds,
                        PartialIntervalInSeconds = student.PartialIntervalInSeconds, ScoreTaskAnalysisAsPrompt = student.ScoreTaskAnalysisAsPrompt, ShowBehaviorsOnBottom = student.ShowBehaviorsOnBottom,
                        TimeZone = student.TimeZone, UsePromptDelays = student.UsePromptDelays, DelayInterval = student.DelayInterval, MaxDelay = student.MaxDelay, AdvanceDelayAfter = student.AdvanceDelayAfter,
                        RegressDelayAfter = student.RegressDelayAfter, BaselineTrialsRequired = student.BaselineTrialsRequired, PartialIntervalRecordSeconds = student.PartialIntervalRecordSeconds, CurrentIntervalNumber = student.CurrentIntervalNumber,
                        PlaySoundForInterval = student.PlaySoundForInterval, LockIntervalSettings = student.LockIntervalSettings, KeepPromptingOnceDDTMet = student.KeepPromptingOnceDDTMet, AutoStartMomentary = student.AutoStartMomentary,
                        UseStudentPromptCodes = student.UseStudentPromptCodes, BaselineTrialsPerDay = student.BaselineTrialsPerDay, LastOpenDate = student.LastOpenDate, Gender = student.Gender, 
                        MomentaryPopupDuration = student.MomentaryPopupDuration, CorrectionTrials = student.CorrectionTrials, MomentumProbes = student.MomentumProbes, MomentumType = student.MomentumType, SelectionMode = student.SelectionMode, 
                        LockSessionSettings = student.LockSessionSettings, MaintenanceLevelToPullFrom = student.MaintenanceLevelToPullFrom, ExcludeTargetsFromMaintenanceLevel = student.ExcludeTargetsFromMaintenanceLevel,
                        AdvanceDelayCorrectOnly = student.AdvanceDelayCorrectOnly, RequireTimeSheet = student.RequireTimeSheet, RequireGPS = student.RequireGPS, RequireSignature = student.RequireSignature, 
                        IsUsingTeachingSessions = student.IsUsingTeachingSessions, RequireSoapNotes = student.RequireSoapNotes,
                        TallyButtonMode = student.TallyButtonMode
                    };

                    unitOfWork.StudentRepository.Create(stu);
                }
                else
                {
                    // An existing row keeps its StudentCaseId and takes every other synced value
                    // from the server copy, so any local change to these fields is overwritten on
                    // each sync.
                    current.OrganizationId = student.OrganizationId;
                    current.FirstName = student.FirstName;
                    current.LastName = student.LastName;
                    current.StudentCode = student.StudentCode;
                    current.Active = student.Active;
                    current.IsDeleted = student.IsDeleted;
                    current.MomentaryTimeSampleIntervalInSeconds = student.MomentaryTimeSampleIntervalInSeconds;
                    current.PartialIntervalInSeconds = student.PartialIntervalInSeconds;
                    current.ScoreTaskAnalysisAsPrompt = student.ScoreTaskAnalysisAsPrompt;
                    current.ShowBehaviorsOnBottom = student.ShowBehaviorsOnBottom;
                    current.TimeZone = student.TimeZone;
                    current.UsePromptDelays = student.UsePromptDelays;
                    current.DelayInterval = student.DelayInterval;
                    current.MaxDelay = student.MaxDelay;
                    current.AdvanceDelayAfter = student.AdvanceDelayAfter;
                    current.RegressDelayAfter = student.RegressDelayAfter;
                    current.BaselineTrialsRequired = student.BaselineTrialsRequired;
                    current.PartialIntervalRecordSeconds = student.PartialIntervalRecordSeconds;
                    current.CurrentIntervalNumber = student.CurrentIntervalNumber;
                    current.PlaySoundForInterval = student.PlaySoundForInterval;
                    current.LockIntervalSettings = student.LockIntervalSettings;
                    current.KeepPromptingOnceDDTMet = student.KeepPromptingOnceDDTMet;
                    current.AutoStartMomentary = student.AutoStartMomentary;
                    current.UseStudentPromptCodes = student.UseStudentPromptCodes;
                    current.BaselineTrialsPerDay = student.BaselineTrialsPerDay;
                    current.LastOpenDate = student.LastOpenDate;
                    current.Gender = student.Gender;
                    current.MomentaryPopupDuration = student.MomentaryPopupDuration;
                    current.CorrectionTrials = student.CorrectionTrials;
                    current.MomentumProbes = student.MomentumProbes;
                    current.MomentumType = student.MomentumType;
                    current.SelectionMode = student.SelectionMode;
                    current.LockSessionSettings = student.LockSessionSettings;
                    current.MaintenanceLevelToPullFrom = student.MaintenanceLevelToPullFrom;
                    current.ExcludeTargetsFromMaintenanceLevel = student.ExcludeTargetsFromMaintenanceLevel;
                    current.RequireTimeSheet = student.RequireTimeSheet;
                    current.RequireGPS = student.RequireGPS;
                    current.RequireSignature = student.RequireSignature;
                    current.IsUsingTeachingSessions = student.IsUsingTeachingSessions;
                    current.RequireSoapNotes = student.RequireSoapNotes;

                    current.MomentaryTimeSampleIntervalInSeconds = student.MomentaryTimeSampleIntervalInSeconds;
                    current.PartialIntervalInSeconds = student.PartialIntervalInSeconds;
                    current.ScoreTaskAnalysisAsPrompt = student.ScoreTaskAnalysisAsPrompt;
                    current.ShowBehaviorsOnBottom = student.ShowBehaviorsOnBottom;
                    current.TimeZone = student.TimeZone;
                    current.UsePromptDelays = student.UsePromptDelays;
                    current.DelayInterval = student.DelayInterval;
                    current.MaxDelay = student.MaxDelay;
                    current.AdvanceDelayAfter = student.AdvanceDelayAfter;
                    current.RegressDelayAfter = student.RegressDelayAfter;
                    current.BaselineTrialsRequired = student.BaselineTrialsRequired;
                    current.PartialIntervalRecordSeconds = student.PartialIntervalRecordSeconds;
                    current.CurrentIntervalNumber = student.CurrentIntervalNumber;
                    current.PlaySoundForInterval = student.PlaySoundForInterval;
                    current.LockIntervalSettings = student.LockIntervalSettings;
                    current.KeepPromptingOnceDDTMet = student.KeepPromptingOnceDDTMet;
                    current.AutoStartMomentary = student.AutoStartMomentary;
                    current.UseStudentPromptCodes = student.UseStudentPromptCodes;
                    current.BaselineTrialsPerDay = student.BaselineTrialsPerDay;
                    current.LastOpenDate = student.LastOpenDate;
                    current.Gender = student.Gender;
                    current.MomentaryPopupDuration = student.MomentaryPopupDuration;
                    current.CorrectionTrials = student.CorrectionTrials;
                    current.MomentumProbes = student.MomentumProbes;
                    current.MomentumType = student.MomentumType;
                    current.SelectionMode = student.SelectionMode;
                    current.LockSessionSettings = student.LockSessionSettings;
                    current.MaintenanceLevelToPullFrom = student.MaintenanceLevelToPullFrom;
                    current.ExcludeTargetsFromMaintenanceLevel = student.ExcludeTargetsFromMaintenanceLevel;
                    current.AdvanceDelayCorrectOnly = student.AdvanceDelayCorrectOnly;
                    current.RequireTimeSheet = student.RequireTimeSheet;
                    current.RequireGPS = student.RequireGPS;
                    current.RequireSignature = student.RequireSignature;
                    current.IsUsingTeachingSessions = student.IsUsingTeachingSessions;
                    current.RequireSoapNotes = student.RequireSoapNotes;

                    current.TallyButtonMode = student.TallyButtonMode;
                    // Update hands the changed entity back to the repository; the assignments
                    // above reach storage only through this call.
                    unitOfWork.StudentRepository.Update(current);
                }
            }
        }
    }
}
