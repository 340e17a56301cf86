/*
 * Defines a learner record persisted in a Realm database, holding identity, organisation and
 * per-learner session settings as flat properties. The full constructor copies every argument into
 * a property and turns Guid identifiers into strings before storing them. Realm builds instances
 * through the empty constructor when reading from the database. Setters are protected internal, so
 * only this assembly or subclasses can change values after construction. StudentNameOrCode gives
 * the display label from the stored code or names.
 */
using System;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class Student : Realms.RealmObject
    {
        /// <summary>
        /// Arguments map to properties by position, and many of them share the types int or bool,
        /// so swapping two of them at a call site still compiles but stores the values in the wrong
        /// settings. Some parameter names differ from their properties, such as
        /// baseLineTrialsPerDay, regressionDelayAfter, requiredGPS and isUsingTeachingSession.
        /// </summary>
        public Student(Guid studentCaseId, Guid orgId, string firstName, string lastName, string studentCode, bool? active, int gender, bool isDeleted, int momentaryTimeSampleIntervalInSeconds, string timeZone, bool scoreTaskAnalysisAsPrompt, bool showBehaviorsOnBottom, int baselineTrialsRequired, bool autoStartMomentary, bool useStudentPromptCodes, int baseLineTrialsPerDay, int tallyButtonMode, int correctionTrials, Guid maintenanceLevelToPullFrom, bool advanceDelayCorrectOnly, int momentumType, int momentumProbes, bool keepPromptingOnceDDTMet, int selectionMode, Guid? excludeTargetsFromMaintenanceLevel, bool lockSessionSettings, int partialIntervalInSeconds, int partialIntervalRecordSeconds, int currentIntervalNumber, bool playSoundForInterval, bool lockIntervalSettings, int momentaryPopupDuration, bool usePromptDelays, int delayInterval, int maxDelay, int advanceDelayAfter, int regressionDelayAfter, bool requireTimeSheet, bool requiredGPS, bool requireSignature, bool isUsingTeachingSession, bool requireSoapNotes)
        {
            // Guid.ToString() gives the 36-character hyphenated form, for example "d3b07384-...".
            // Any lookup by StudentCaseId must use that same form, because the value is compared
            // as a string.
            StudentCaseId = studentCaseId.ToString();
            OrganizationId = orgId.ToString();
            FirstName = firstName;
            LastName = lastName;
            StudentCode = studentCode;
            Active = active;
            IsDeleted = isDeleted;
            Gender = gender;
            MomentaryTimeSampleIntervalInSeconds = momentaryTimeSampleIntervalInSeconds;
            TimeZone = timeZone;
            ScoreTaskAnalysisAsPrompt = scoreTaskAnalysisAsPrompt;
            ShowBehaviorsOnBottom = showBehaviorsOnBottom;
            BaselineTrialsRequired = baselineTrialsRequired;
            AutoStartMomentary = autoStartMomentary;
            UseStudentPromptCodes = useStudentPromptCodes;
            BaselineTrialsPerDay = baseLineTrialsPerDay;
            TallyButtonMode = tallyButtonMode;
            CorrectionTrials = correctionTrials;
            // Like the case and organisation IDs, this Guid is kept as text, so callers must parse
            // it to get a Guid back.
            MaintenanceLevelToPullFrom = maintenanceLevelToPullFrom.ToString();
            AdvanceDelayCorrectOnly = advanceDelayCorrectOnly;
            MomentumType = momentumType;
            MomentumProbes = momentumProbes;
            SelectionMode = selectionMode;
            KeepPromptingOnceDDTMet = keepPromptingOnceDDTMet;
            ExcludeTargetsFromMaintenanceLevel = excludeTargetsFromMaintenanceLevel.ToString();
            LockSessionSettings = lockSessionSettings;
            PartialIntervalInSeconds = partialIntervalInSeconds;
            PartialIntervalRecordSeconds = partialIntervalRecordSeconds;
            CurrentIntervalNumber = currentIntervalNumber;
            PlaySoundForInterval = playSoundForInterval;
            PartialIntervalRecordSeconds = partialIntervalRecordSeconds;
            LockIntervalSettings = lockIntervalSettings;
            MomentaryPopupDuration = momentaryPopupDuration;
            UsePromptDelays = usePromptDelays;
            DelayInterval = delayInterval;
            MaxDelay = maxDelay;
            AdvanceDelayAfter = advanceDelayAfter;
            RegressDelayAfter = regressionDelayAfter;
            RequireTimeSheet = requireTimeSheet;
            RequireGPS = requiredGPS;
            RequireSignature = requireSignature;
            IsUsingTeachingSessions = isUsingTeachingSession;
            RequireSoapNotes = requireSoapNotes;
        }

        /// <summary>
        /// Realm needs a parameterless constructor to create objects it loads. Every property then
        /// keeps its default value: null strings, 0 ints, false bools and a null Active.
        /// </summary>
        public Student()
        {
        }

        /// <summary>
        /// StudentCaseId is the primary key, so each learner case can appear only once in the
        /// realm. Changing it on an object that is already stored would change its identity.
        /// </summary>
        [Realms.PrimaryKey]
        public string StudentCaseId { get; protected internal set; }

        /// <summary>
        /// The index makes queries that filter learners by organisation string faster.
        /// </summary>
        [Realms.Indexed]
        public string OrganizationId { get; protected internal set; }

        public string FirstName { get; protected internal set; }

        public string LastName { get; protected internal set; }

        public string StudentCode { get; protected internal set; }

        /// <summary>
        /// Active is nullable, so an unset state (null) stays distinct from an explicit false.
        /// Queries must handle all three values.
        /// </summary>
        public bool? Active { get; protected internal set; }

        public int Gender { get; protected internal set; }

        public int MomentaryTimeSampleIntervalInSeconds { get; protected internal set; }

        public bool ScoreTaskAnalysisAsPrompt { get; protected internal set; }

        public bool ShowBehaviorsOnBottom { get; protected internal set; }

        public string TimeZone { get; protected internal set; }

        public int BaselineTrialsRequired { get; protected internal set; }

        public bool AutoStartMomentary { get; protected internal set; }

        public bool UseStudentPromptCodes { get; protected internal set; }

        public int BaselineTrialsPerDay { get; protected internal set; }

        public int TallyButtonMode { get; protected internal set; }

        public int CorrectionTrials { get; protected internal set; }

        public string MaintenanceLevelToPullFrom { get; protected internal set; }

        public bool AdvanceDelayCorrectOnly { get; protected internal set; }

        public int MomentumType { get; protected internal set; }

        public int MomentumProbes { get; protected internal set; }

        public bool KeepPromptingOnceDDTMet { get; protected internal set; }

        public int SelectionMode { get; protected internal set; }

        /// <summary>
        /// This setting is stored as the string form of an optional Guid passed to the constructor.
        /// </summary>
        public string ExcludeTargetsFromMaintenanceLevel { get; protected internal set; }

        public bool LockSessionSettings { get; protected internal set; }

        public int PartialIntervalInSeconds { get; protected internal set; }

        public int PartialIntervalRecordSeconds { get; protected internal set; }

        public int CurrentIntervalNumber { get; protected internal set; }

        public bool PlaySoundForInterval { get; protected internal set; }

        public bool LockIntervalSettings { get; protected internal set; }

        public int MomentaryPopupDuration { get; protected internal set; }

        public bool UsePromptDelays { get; protected internal set; }

        public int DelayInterval { get; protected internal set; }

        public int MaxDelay { get; protected internal set; }

        public int AdvanceDelayAfter { get; protected internal set; }

        public int RegressDelayAfter { get; protected internal set; }

        public bool RequireTimeSheet { get; protected internal set; }

        public bool RequireGPS { get; protected internal set; }

        public bool RequireSignature { get; protected internal set; }

        public bool IsUsingTeachingSessions { get; protected internal set; }

        public bool RequireSoapNotes { get; protected internal set; }

        /// <summary>
        /// The index serves queries that include or exclude records by their deleted flag.
        /// </summary>
        [Realms.Indexed]
        public bool IsDeleted { get; protected internal set; }

        /// <summary>
        /// Returns the code when it is non-null and non-empty. Otherwise it returns "Last, First".
        /// For example, StudentCode "AB12" gives "AB12", while a null code with LastName "Smith"
        /// and FirstName "Jo" gives "Smith, Jo".
        /// </summary>
        public string StudentNameOrCode()
        {
            if (!String.IsNullOrEmpty(StudentCode))
                return StudentCode;

            // C# concatenation treats null strings as empty. Missing names therefore produce a
            // partial label such as "Smith, " instead of throwing.
            return LastName + ", " + FirstName;
        }
    }
}
