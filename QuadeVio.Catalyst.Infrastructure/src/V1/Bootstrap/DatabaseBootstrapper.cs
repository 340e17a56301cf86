/*
 * Creates the SQLite tables the app needs, in two database files: a small event-log database and
 * the main local database. Initialize works out both paths, sets up the event log first, and then
 * the local database. Each database gets its own ThreadSafeSQLiteConnection, which is closed once
 * its tables exist. Every table goes through CreateNewTable, so one table that fails to create is
 * logged and the rest are still created.
 */
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Domain.Assessments;
using QuadeVio.Catalyst.Domain.FormBuilder;
using QuadeVio.Catalyst.Infrastructure.V1.DataAccess;
using QuadeVio.Catalyst.Core.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    public static class DatabaseBootstrapper
    {
        public static void Initialize(string dbPath = "", string eventLogPath = "")
        {
            // Null and empty both fall back to Paths.LocalDatabase, so the main database is always
            // initialized.
            dbPath = (string.IsNullOrEmpty(dbPath)) ? Paths.LocalDatabase : dbPath;
            // Only an empty string selects the default here, while null skips the event log
            // altogether. For example, Initialize() sets up both default files. Initialize(null,
            // null) sets up only the main database at its default path.
            eventLogPath = (eventLogPath == "") ? Paths.EventLogDatabase : eventLogPath;

            if (eventLogPath != null)
            {
                InitializeEventLog(eventLogPath);
            }

            InitializeLocalDb(dbPath);
        }

        private static void InitializeLocalDb(string path)
        {
            ThreadSafeSQLiteConnection db;

            // The connection is opened on the given path and closed at the end. The tables are
            // created when this runs and stay in the file for later connections.
            db = new ThreadSafeSQLiteConnection(path);

            db.CreateNewTable<Registration>();
            db.CreateNewTable<Organization>();
            db.CreateNewTable<Target>();
            db.CreateNewTable<TargetData>();
            db.CreateNewTable<TargetDurationData>();
            db.CreateNewTable<ToiletData>();
            db.CreateNewTable<DiagnosticCommand>();
            db.CreateNewTable<Behavior>();
            db.CreateNewTable<BehaviorDurationData>();
            db.CreateNewTable<BehaviorMomentaryData>();
            db.CreateNewTable<TargetEchoicData>();
            db.CreateNewTable<TAStepData>();
            db.CreateNewTable<PartialIntervalData>();
            db.CreateNewTable<SessionGroupAssignment>();
            db.CreateNewTable<SessionGroup>();
            db.CreateNewTable<Student>();
            db.CreateNewTable<User>();
            db.CreateNewTable<Antecedent>();
            db.CreateNewTable<Consequence>();
            db.CreateNewTable<Location>();
            db.CreateNewTable<Step>();
            db.CreateNewTable<Note>();
            db.CreateNewTable<PromptCode>();
            db.CreateNewTable<PromptScheduleCode>();
            db.CreateNewTable<SecurityPolicy>();
            db.CreateNewTable<BehaviorEventData>();
            db.CreateNewTable<BehaviorRateData>();
            db.CreateNewTable<Video>();
            db.CreateNewTable<Document>();
            db.CreateNewTable<TargetFluencyData>();
            db.CreateNewTable<TargetQuantityData>();
            db.CreateNewTable<TargetAnecdoteData>();
            db.CreateNewTable<PartialIntervalSession>();
            db.CreateNewTable<PartialIntervalSessionData>();
            db.CreateNewTable<Condition>();
            db.CreateNewTable<FunctionalAnalysis>();
            db.CreateNewTable<FunctionalAnalysisData>();
            db.CreateNewTable<FunctionalAnalysisCanceledSession>();
            db.CreateNewTable<FuntionalAnalysisOrderedSession>();
            db.CreateNewTable<Reminder>();
            db.CreateNewTable<IntervalSchedule>();
            db.CreateNewTable<Preference>();
            db.CreateNewTable<PreferenceItem>();
            db.CreateNewTable<PreferenceItemData>();
            db.CreateNewTable<TemporaryStorage>();
            db.CreateNewTable<TargetIntervalData>();
            db.CreateNewTable<TargetMomentaryData>();
            db.CreateNewTable<RegisteredUser>();
            db.CreateNewTable<TargetNote>();
            db.CreateNewTable<AssignedStudent>();
            db.CreateNewTable<Forms>();
            db.CreateNewTable<FormEntries>();
            db.CreateNewTable<FormEntryParameters>();
            db.CreateNewTable<FormResponses>();
            db.CreateNewTable<FormResponseAnswers>();
            db.CreateNewTable<FormsDraftLookup>();
            db.CreateNewTable<SoapNoteDraftLookup>();
            db.CreateNewTable<AccessibleStudent>();
            db.CreateNewTable<TargetConditionalDiscriminationData>();
            db.CreateNewTable<TeachingSessions>();
            db.CreateNewTable<TimesheetAuditLog>();
            db.CreateNewTable<SoapNoteTemplates>();
            db.CreateNewTable<ServiceLocation>();
            db.CreateNewTable<Service>();
            db.CreateNewTable<SoapNoteResponse>();
            db.CreateNewTable<UserRegistration>();
            db.CreateNewTable<UserEvent>();
            db.CreateNewTable<CommandLog>();
            db.CreateNewTable<SyncLog>();
            db.CreateNewTable<StudentSyncQueue>();
            db.CreateNewTable<UserStudent>();
            db.CreateNewTable<SupportedMobileVersion>();

            db.Close();
        }

        private static void InitializeEventLog(string path)
        {
            ThreadSafeSQLiteConnection db;

            db = new ThreadSafeSQLiteConnection(path);

            db.CreateNewTable<EventLog>();
            db.CreateNewTable<VideoTransmissionLog>();

            db.Close();
        }

        /// <summary>
        /// An extension on ThreadSafeSQLiteConnection that wraps CreateTable&lt;T&gt;. An exception
        /// for one type is written to Platform.Console instead of stopping the long list of calls
        /// above, so a failed table can go unnoticed apart from that console line.
        /// </summary>
        static void CreateNewTable<T>(this ThreadSafeSQLiteConnection db)
        {
            try
            {
                db.CreateTable<T>();
            }
            catch (Exception ex)
            {
                // Platform.Console has to be assigned before Initialize runs, or this error path
                // has no console to write to.
                Platform.Console.WriteLine("Error creating new table: " + ex);
            }
        }
    }
}
