/*
 * Stores one interval observation for a target as a SQLite row. It records whether the behavior
 * was shown in a numbered interval of a session, with that session's UTC start and end kept
 * alongside. The timestamp setter normalizes to UTC, and LocalTime applies the stored offset.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using Newtonsoft.Json;
    using SQLite;

    public class TargetIntervalData : Entity<TargetIntervalData>
    {
        DateTime _timestamp;
        [PrimaryKey]
        public Guid IntervalDataId { get; set; }
        public Guid TargetId { get; set; }
        public Guid TherapistId { get; set; }
        public bool HasExhibited { get; set; }
        public int IntervalNumber { get; set; }
        public DateTime TimeStampUtc
        {
            get {
                return _timestamp;
            }
            set
            {
                // Converts only Local-kind values; Utc and Unspecified values pass through as
                // given.
                if (value.Kind == DateTimeKind.Local)
                    value = value.ToUniversalTime();
                _timestamp = value;
            }
        }
        public int TargetKind { get; set; }
        public Guid SessionId { get; set; }
        public DateTime SessionStartUtc { get; set; }
        public DateTime SessionEndUtc { get; set; }
        public double TimeStampOffset { get; set; }

        /// <summary>
        /// This is the actual date of the client.
        /// </summary>
        [Ignore]
        public DateTime LocalTime
        {
            // The offset is in minutes, so 08:30 UTC plus 120 gives 10:30.
            get { return TimeStampUtc.AddMinutes(TimeStampOffset); }
        }

        [Obsolete("This is no longer used, but still required for legacy devices to sync")]
        public DateTime TimeStamp { get; set; }
    }
}
