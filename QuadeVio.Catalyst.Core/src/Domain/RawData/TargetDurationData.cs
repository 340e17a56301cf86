/*
 * Stores one timed recording of a duration target as a SQLite row keyed by TargetDataId and
 * indexed by TargetId.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// A timed recording of a duration target.
    /// </summary>
    public class TargetDurationData : Entity<TargetDurationData>
    {
        DateTime _timestamp;
        [PrimaryKey]
        public Guid TargetDataId { get; set; }

        [Indexed]
        public Guid TargetId { get; set; }

        public Guid TherapistId { get; set; }

        public int SessionKind { get; set; }

        public Guid? LocationId { get; set; }

        /// <summary>
        /// Whole seconds, so 1 min 30 s is stored as 90.
        /// </summary>
        public int DurationInSeconds { get; set; }

        public DateTime TimeStampUtc
        {
            get
            {
                return _timestamp;
            }
            set
            {
                // Only Local values are converted; Utc and Unspecified ones are stored as given.
                if (value.Kind == DateTimeKind.Local)
                    value = value.ToUniversalTime();
                _timestamp = value;
            }
        }
        public double TimeStampOffset { get; set; }

        /// <summary>
        /// This is the actual date of the client.
        /// </summary>
        [Ignore]
        public DateTime LocalTime
        {
            // Adds TimeStampOffset as minutes, so 12:00 UTC with offset -240 gives 08:00.
            get { return TimeStampUtc.AddMinutes(TimeStampOffset); }
        }
    }
}
