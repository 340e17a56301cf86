/*
 * Stores students in two separate stores. The Domain.Student methods send positional SQL
 * statements and reads through the shared AppSingleton.Repository, keyed by the Guid case id. The
 * RealmDomain.Student methods open Realm instances from the configuration captured at
 * construction, keyed by a string primary key. Most methods log and swallow exceptions, returning
 * null, zero or nothing. Create and GetAll let exceptions reach the caller, and Save logs and then
 * rethrows. Nothing here links the two stores, so writing a student to one leaves the other
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class StudentRepository : IStudentRepository
    {
        /// <summary>
        /// Realm configuration read once from CatalystDB when the repository is built; every Realm
        /// method below opens its instance from it, so they all work against the same database.
        /// </summary>
        RealmConfiguration config;

        public StudentRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        /// <summary>
        /// Removes the SQL row whose StudentCaseId matches. A missing row or a failing statement
        /// gives the caller no signal beyond the error log.
        /// </summary>
        public void Delete(Guid studentCaseId)
        {
            try
            {
                // BatchQuery binds the ? placeholder to studentCaseId, so the Guid never becomes
                // part of the SQL text.
                string query = "delete from Student where StudentCaseId = ?";
                AppSingleton.Repository.BatchQuery(query, studentCaseId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting student");
            }
        }

        /// <summary>
        /// Overwrites every stored setting of an existing student with the values on the given
        /// object, so fields left at their defaults on a partly filled object are written as those
        /// defaults. A case id with no matching row is not reported.
        /// </summary>
        public void Update(Domain.Student student)
        {
            try
            {
                // The SET list and the arguments below pair purely by position: the 42 columns
                // come first and the case id comes last, for the WHERE clause. A new column needs
                // its placeholder and its argument at the same position in both lists, or values
                // land in the wrong columns.
                string query =
                    "UPDATE Student set OrganizationId = ?, FirstName= ?, LastName= ?, StudentCode = ?, Active = ?, IsDeleted = ?, MomentaryTimeSampleIntervalInSeconds = ?, PartialIntervalInSeconds = ?,  ScoreTaskAnalysisAsPrompt = ?,ShowBehaviorsOnBottom = ?, TimeZone = ?, UsePromptDelays = ?, DelayInterval = ?, MaxDelay = ?,AdvanceDelayAfter = ?,  RegressDelayAfter = ?, BaselineTrialsRequired = ?,  PartialIntervalRecordSeconds = ?,CurrentIntervalNumber = ?,  PlaySoundForInterval = ?,  LockIntervalSettings = ?,  KeepPromptingOnceDDTMet = ?,AutoStartMomentary = ?, UseStudentPromptCodes = ?,  BaselineTrialsPerDay = ?,  LastOpenDate = ?, Gender = ?,MomentaryPopupDuration = ?, CorrectionTrials = ?, MomentumProbes = ?, MomentumType = ?, SelectionMode = ?,LockSessionSettings = ?, MaintenanceLevelToPullFrom = ?, ExcludeTargetsFromMaintenanceLevel = ?,RequireTimeSheet = ?, RequireGPS = ?, RequireSignature = ?, IsUsingTeachingSessions = ?, RequireSoapNotes = ?, AdvanceDelayCorrectOnly = ?, TallyButtonMode = ? WHERE StudentCaseId = ?";
                AppSingleton.Repository.BatchQuery(query,
                    student.OrganizationId, student.FirstName, student.LastName, student.StudentCode, student.Active,
                    student.IsDeleted, student.MomentaryTimeSampleIntervalInSeconds,
                    student.PartialIntervalInSeconds, student.ScoreTaskAnalysisAsPrompt, student.ShowBehaviorsOnBottom,
                    student.TimeZone, student.UsePromptDelays, student.DelayInterval, student.MaxDelay,
                    student.AdvanceDelayAfter, student.RegressDelayAfter, student.BaselineTrialsRequired,
                    student.PartialIntervalRecordSeconds, student.CurrentIntervalNumber, student.PlaySoundForInterval,
                    student.LockIntervalSettings, student.KeepPromptingOnceDDTMet, student.AutoStartMomentary,
                    student.UseStudentPromptCodes, student.BaselineTrialsPerDay, student.LastOpenDate, student.Gender,
                    student.MomentaryPopupDuration, student.CorrectionTrials, student.MomentumProbes,
                    student.MomentumType,
                    student.SelectionMode, student.LockSessionSettings, student.MaintenanceLevelToPullFrom,
                    student.ExcludeTargetsFromMaintenanceLevel,
                    student.RequireTimeSheet, student.RequireGPS, student.RequireSignature, student.IsUsingTeachingSessions, student.RequireSoapNotes, student.AdvanceDelayCorrectOnly, student.TallyButtonMode, student.StudentCaseId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating student");
            }
        }

        /// <summary>
        /// Inserts a new SQL row. Unlike Update and Delete there is no catch here, so any exception
        /// from BatchQuery reaches the caller.
        /// </summary>
        public void Create(Domain.Student student)
        {
            // Columns and arguments again pair by position, but here StudentCaseId comes first
            // rather than last as in Update, so the two statements must be changed together when a
            // field is added.
            string query =
                "INSERT INTO Student(StudentCaseId, OrganizationId, FirstName, LastName, StudentCode, Active, IsDeleted,  MomentaryTimeSampleIntervalInSeconds, PartialIntervalInSeconds,ScoreTaskAnalysisAsPrompt,  ShowBehaviorsOnBottom, TimeZone,  UsePromptDelays, DelayInterval, MaxDelay,  AdvanceDelayAfter,  RegressDelayAfter,   BaselineTrialsRequired, PartialIntervalRecordSeconds,  CurrentIntervalNumber,   PlaySoundForInterval, LockIntervalSettings,   KeepPromptingOnceDDTMet,  AutoStartMomentary,   UseStudentPromptCodes, BaselineTrialsPerDay,   LastOpenDate, Gender,  MomentaryPopupDuration,  CorrectionTrials,  MomentumProbes, MomentumType,   SelectionMode,  LockSessionSettings, MaintenanceLevelToPullFrom, ExcludeTargetsFromMaintenanceLevel,   RequireTimeSheet,  RequireGPS,   RequireSignature,  IsUsingTeachingSessions, RequireSoapNotes, AdvanceDelayCorrectOnly, TallyButtonMode)VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
            AppSingleton.Repository.BatchQuery(query,
                student.StudentCaseId, student.OrganizationId, student.FirstName, student.LastName,
                student.StudentCode, student.Active, student.IsDeleted, student.MomentaryTimeSampleIntervalInSeconds,
                student.PartialIntervalInSeconds, student.ScoreTaskAnalysisAsPrompt, student.ShowBehaviorsOnBottom,
                student.TimeZone, student.UsePromptDelays, student.DelayInterval, student.MaxDelay,
                student.AdvanceDelayAfter, student.RegressDelayAfter, student.BaselineTrialsRequired,
                student.PartialIntervalRecordSeconds, student.CurrentIntervalNumber, student.PlaySoundForInterval,
                student.LockIntervalSettings, student.KeepPromptingOnceDDTMet, student.AutoStartMomentary,
                student.UseStudentPromptCodes, student.BaselineTrialsPerDay, student.LastOpenDate, student.Gender,
                student.MomentaryPopupDuration, student.CorrectionTrials, student.MomentumProbes, student.MomentumType,
                student.SelectionMode, student.LockSessionSettings, student.MaintenanceLevelToPullFrom,
                student.ExcludeTargetsFromMaintenanceLevel,
                student.RequireTimeSheet, student.RequireGPS, student.RequireSignature, student.IsUsingTeachingSessions, student.RequireSoapNotes, student.AdvanceDelayCorrectOnly, student.TallyButtonMode);
        }

        /// <summary>
        /// Reads through the shared repository's generic Get by Guid. Any exception is logged and
        /// turned into null, so a null result can come from a failure as well as from the lookup
        /// itself.
        /// </summary>
        public Domain.Student Get(Guid id)
        {
            try
            {
                return AppSingleton.Repository.Get<Domain.Student>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to get student from database");
                return null;
            }
        }

        /// <summary>
        /// Looks up the Realm copy by its string primary key. Find returns null when no object has
        /// that key, and a failure also yields null after logging.
        /// </summary>
        public QuadeVio.Catalyst.RealmDomain.Student GetById(string id)
        {
            try
            {
                // The instance is not disposed here, because a Realm object read through a
                // disposed instance can no longer be accessed, and the returned student depends on
                // this instance staying open.
                var realm = Realm.GetInstance(config);

                return realm.Find<QuadeVio.Catalyst.RealmDomain.Student>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting student");
            }

            return null;
        }

        /// <summary>
        /// Counts all Realm students and disposes the instance afterwards, which is fine here
        /// because only a number leaves the method. A failure returns 0, which looks the same as an
        /// empty store.
        /// </summary>
        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    var student = realm.All<QuadeVio.Catalyst.RealmDomain.Student>();
                    return student.Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Student log count failed");
            }

            return 0;
        }

        /// <summary>
        /// Copies every Realm student into a list. The instance stays open for the same reason as
        /// in GetById, and with no catch, open or query failures reach the caller.
        /// </summary>
        public List<QuadeVio.Catalyst.RealmDomain.Student> GetAll()
        {
            var realm = Realm.GetInstance(config);

            return realm.All<QuadeVio.Catalyst.RealmDomain.Student>().ToList();
        }

        /// <summary>
        /// Removes a student object held by Realm inside a write transaction, as Realm requires for
        /// any change. Errors are logged and swallowed.
        /// </summary>
        public void Delete(QuadeVio.Catalyst.RealmDomain.Student student)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() => realm.Remove(student));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting student");
            }
        }

        /// <summary>
        /// Upserts the student: passing true to Add replaces an existing object with the same
        /// primary key instead of failing on the duplicate.
        /// </summary>
        public void Save(QuadeVio.Catalyst.RealmDomain.Student student)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() => realm.Add(student, true));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving student");
                // Rethrown after logging, so callers of Save, unlike callers of the other methods
                // here, see the failure.
                throw;
            }
        }
    }
}
