/*
 * Stores a student with identity, display and many session, interval and prompting settings, and
 * converts times between UTC and the student's tzdb time zone using NodaTime. PrettyName and
 * StudentNameOrCode pick the display label. TimeZoneOffset feeds NowInStudentsTimezone, and the
 * two Convert methods resolve the offset for a given moment. A region of members marked with
 * DontOverwriteFromServerAttribute, aliased as DC, holds timer and session state.
 */
using System;
using NodaTime;
using SQLite;
using DC = QuadeVio.Catalyst.Attributes.DontOverwriteFromServerAttribute;
namespace QuadeVio.Catalyst.Domain
{
    public class Student : Entity<Student>
    {
        [PrimaryKey]
        public virtual Guid StudentCaseId { get; set; }

        [Indexed]
        public virtual Guid OrganizationId { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string LastName { get; set; }
        public virtual string StudentCode { get; set; }
        public virtual bool? Active { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }


        
        public int MomentaryTimeSampleIntervalInSeconds { get; set; }
        public int PartialIntervalInSeconds { get; set; }
        public bool ScoreTaskAnalysisAsPrompt { get; set; }
        public bool ShowBehaviorsOnBottom { get; set; }
        public string TimeZone { get; set; }
        public bool UsePromptDelays { get; set; }
        public int DelayInterval { get; set; }
        public int MaxDelay { get; set; }
        public int AdvanceDelayAfter { get; set; }
        public int RegressDelayAfter { get; set; }
        public int BaselineTrialsRequired { get; set; }
        public int PartialIntervalRecordSeconds { get; set; }
        public int CurrentIntervalNumber { get; set; }
        public bool PlaySoundForInterval { get; set; }
        public bool LockIntervalSettings { get; set; }
        public bool KeepPromptingOnceDDTMet { get; set; }
        public bool AutoStartMomentary { get; set; }
        public bool UseStudentPromptCodes { get; set; }
        public int BaselineTrialsPerDay { get; set; }
        public DateTime? LastOpenDate { get; set; }
        public int Gender { get; set; }
        public int TallyButtonMode { get; set; }

        /// <summary>
        /// Not stored, and it calls StudentNameOrCode with the default nameOnly of false, so a
        /// non-empty StudentCode takes precedence over the name.
        /// </summary>
        [Ignore]
        public virtual string PrettyName => StudentNameOrCode();


        /// <summary>
        /// Returns the StudentCode unless nameOnly is set or the code is empty; otherwise, returns the student's name
        /// </summary>
        public string StudentNameOrCode(bool nameOnly = false)
        {
            if (!nameOnly && !string.IsNullOrEmpty(StudentCode))
                return StudentCode;

            // String concatenation treats null parts as empty, so LastName "L" with a null
            // FirstName gives "L, ".
            return LastName + ", " + FirstName;
        }

        public int MomentaryPopupDuration { get; set; }
        public int CorrectionTrials { get; set; }
        public int MomentumProbes { get; set; }
        public int MomentumType { get; set; }
        public int SelectionMode { get; set; }
        public bool LockSessionSettings { get; set; }
        public Guid MaintenanceLevelToPullFrom { get; set; }
        public Guid? ExcludeTargetsFromMaintenanceLevel { get; set; }

        #region Non Synced Properties

        /// <summary>
        /// Within this region only the members tagged [DC] carry the attribute;
        /// AdvanceDelayCorrectOnly, the Require flags and IsUsingTeachingSessions do not.
        /// </summary>
        [DC]
        public DateTime? PartialIntervalTimerStart { get; set; }

        [DC]
        public DateTime? PartialIntervalTimerStop { get; set; }
        [DC]
        public bool PartialIntervalIsRunning { get; set; }
        [DC]
        public Guid? CurrentSessionId { get; set; }
        public bool AdvanceDelayCorrectOnly { get; set; }
        [DC]
        public DateTime? RateTimerStartTime { get; set; }
        [DC]
        public DateTime? RateTimerEndTime { get; set; }
        [DC]
        public DateTime? SessionStart { get; set; }
        [DC]
        public DateTime? LastSyncDate { get; set; }
        [DC]
        public DateTime? SessionEnd { get; set; }
        public bool RequireTimeSheet { get; set; }
        public bool RequireGPS { get; set; }
        public bool RequireSignature { get; set; }
        public bool IsUsingTeachingSessions { get; set; }
        public bool RequireSoapNotes { get; set; }

        /// <summary>
        /// Not stored. The offset is resolved at the current instant, so the result follows
        /// daylight-saving changes; for a zone at UTC-05:00 it returns -300. The tzdb indexer
        /// throws if TimeZone is not a known zone id.
        /// </summary>
        [Ignore]
        public double TimeZoneOffset { get {
                var nodaInstant = NodaTime.SystemClock.Instance.GetCurrentInstant();
                var nodatime = NodaTime.DateTimeZoneProviders.Tzdb[TimeZone];

                var timeInfo = nodatime.GetUtcOffset(nodaInstant);
                var timeSpan = timeInfo.ToTimeSpan();
                return timeSpan.TotalMinutes;
            } }

        [Ignore]
        public DateTime NowInStudentsTimezone {
            get {
                // Shifts UTC now by the offset, so 15:00 UTC with -300 minutes gives 10:00. The
                // Local kind marks a wall-clock time in the student's zone, not the device's zone.
                var local = DateTime.UtcNow.AddMinutes(TimeZoneOffset);
                var locald = DateTime.SpecifyKind(local, DateTimeKind.Local);
                return locald;
            } }

        public DateTime ConvertDateTimeToStudentTimezone(DateTime dateTimeUTC)
        {
            // The input is forced to Utc kind because Instant.FromDateTimeUtc rejects any other
            // kind. The offset is taken at that instant rather than now, so a past time gets the
            // offset that was in force then.
            var nodaInstant = Instant.FromDateTimeUtc(DateTime.SpecifyKind(dateTimeUTC, DateTimeKind.Utc));
            var offset = DateTimeZoneProviders.Tzdb[TimeZone].GetUtcOffset(nodaInstant).ToTimeSpan();
            var local = dateTimeUTC.Add(offset);
            var locald = DateTime.SpecifyKind(local, DateTimeKind.Local);
            return locald;
        }

        public DateTime ConvertDateTimeToUTC(DateTime dateTimeLocal)
        {
            // LocalDateTime.FromDateTime ignores the input's Kind. InZoneLeniently moves a time
            // skipped by a forward clock change later by the length of the gap, and picks the
            // earlier of two ambiguous times.
            var utc = LocalDateTime.FromDateTime(dateTimeLocal).InZoneLeniently(DateTimeZoneProviders.Tzdb[TimeZone]).ToDateTimeUtc();
            var utcd = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
            return utcd;
        }

        #endregion
    }
}
