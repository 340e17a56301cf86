/*
 * Flat record of a target's settings and state. It holds ids for student case, program,
 * organization and site, plus lifecycle dates, prompt and maintenance settings, notes and several
 * durations. Every member is an auto-property and the constructor does nothing.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class TargetModel
    {
        /// <summary>
        /// Non-nullable Guids such as TargetId, StudentCaseId and ProgramId are Guid.Empty until
        /// assigned. SiteId and the other Guid? members start as null.
        /// </summary>
        public Guid TargetId { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid ProgramId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Each lifecycle date is nullable, so an unset date is null rather than DateTime.MinValue.
        /// InBaselineMode is a bool?, so it can be null as well as true or false.
        /// </summary>
        public DateTime? Baselined { get; set; }
        public bool? InBaselineMode { get; set; }
        public DateTime? DateOpened { get; set; }
        public DateTime? DateMastered { get; set; }
        public DateTime? DateReopened { get; set; }
        public DateTime? DateMaintained { get; set; }
        public string SD { get; set; }
        public string Notes { get; set; }
        public int? DurationInSeconds { get; set; }
        public string ProgramName { get; set; }
        public DateTime? CloseDate { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid? SiteId { get; set; }
        public string MaintenanceLevelName { get; set; }
        public int? MaintenanceInterval { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? LastMaintenanceRecordedDate { get; set; }
        public Guid? MaintainenceLevelId { get; set; }
        /// <summary>
        /// Status, TargetKind, Type and DataType are raw integers. This class does not map them to
        /// named values.
        /// </summary>
        public int Status { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public bool OnHold { get; set; }
        public int DesiredTrials { get; set; }
        public int TargetKind { get; set; }
        public int CurrentPromptDelay { get; set; }
        public int CurrentBaselineCount { get; set; }
        /// <summary>
        /// PromptCodes, SubTargetIds and ErrorlessPrompts are plain strings and are not parsed
        /// here.
        /// </summary>
        public string PromptCodes { get; set; }
        public int? MaxThreshold { get; set; }
        public Guid? IntervalScheduleId { get; set; }
        public string HTMLNotes { get; set; }
        public string SubTargetIds { get; set; }
        public int? Type { get; set; }
        public int? DataType { get; set; }
        public Int16? FrequencySortOrder { get; set; }
        public Guid? IndependentPromptCode { get; set; }
        public string ProgramInstructions { get; set; }
        public long? PromptScheduleId { get; set; }
        public string ErrorlessPrompts { get; set; }
        public bool GroupTeaching { get; set; }
        public int? ObserveDuration { get; set; }
        public int? RecordDuration { get; set; }
        public int? PopupDuration { get; set; }

        public TargetModel()
        {
        }
    }
}
