/*
 * Plain data for a student case of an organization: name, code, gender and time zone, and the many
 * per-student settings for intervals, tallies, baselines, prompt codes and delays, session
 * selection and note requirements. No property computes anything; the type only carries values.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class StudentModel
    {
        public Guid StudentCaseId { get; set; }
        public Guid OrganizationId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string StudentCode { get; set; }
        /// <summary>
        /// A nullable bool, so a missing value stays apart from false.
        /// </summary>
        public bool? Active { get; set; }
        public int Gender { get; set; }
        public string TimeZone { get; set; }
        public DateTime? LastOpenDate { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// The interval settings whose names end in Seconds are in seconds; the popup duration and
        /// the delay values carry no unit in their names.
        /// </summary>
        public int MomentaryTimeSampleIntervalInSeconds { get; set; }
        public int MomentaryPopupDuration { get; set; }
        public bool AutoStartMomentary { get; set; }
        public int PartialIntervalInSeconds { get; set; }
        public int PartialIntervalRecordSeconds { get; set; }
        public int CurrentIntervalNumber { get; set; }
        public bool PlaySoundForInterval { get; set; }
        public bool LockIntervalSettings { get; set; }
        public bool ScoreTaskAnalysisAsPrompt { get; set; }
        public bool ShowBehaviorsOnBottom { get; set; }
        public int TallyButtonMode { get; set; }
        public int BaselineTrialsRequired { get; set; }
        public int BaselineTrialsPerDay { get; set; }
        public bool UseStudentPromptCodes { get; set; }
        public bool KeepPromptingOnceDDTMet { get; set; }
        public bool UsePromptDelays { get; set; }
        public int DelayInterval { get; set; }
        public int MaxDelay { get; set; }
        public int AdvanceDelayAfter { get; set; }
        public int RegressDelayAfter { get; set; }
        public bool AdvanceDelayCorrectOnly { get; set; }
        /// <summary>
        /// These selection, correction, momentum, lock and maintenance settings match those on
        /// SessionGroupModel, where the selection mode is named TargetSelectionMode.
        /// </summary>
        public int SelectionMode { get; set; }
        public int CorrectionTrials { get; set; }
        public int MomentumType { get; set; }
        public int MomentumProbes { get; set; }
        public bool LockSessionSettings { get; set; }
        public Guid MaintenanceLevelToPullFrom { get; set; }
        public Guid? ExcludeTargetsFromMaintenanceLevel { get; set; }
        /// <summary>
        /// What a session requires: a time sheet, GPS, a signature and SOAP notes.
        /// </summary>
        public bool RequireTimeSheet { get; set; }
        public bool RequireGPS { get; set; }
        public bool RequireSignature { get; set; }
        public bool RequireSoapNotes { get; set; }
        public bool IsUsingTeachingSessions { get; set; }
    }
}
