/*
 * Stores one echoic trial as a SQLite row keyed by TargetDataId and indexed by TargetId, holding
 * five ratings: articulation, intonation, rhythm, speed and volume.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// The ratings of one echoic trial.
    /// </summary>
    public class TargetEchoicData : Entity<TargetEchoicData>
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
        /// Each rating is nullable, so a dimension that was not rated stays null rather than zero.
        /// </summary>
        public float? Articulation { get; set; }

        public float? Intonation { get; set; }

        public float? Rhythm { get; set; }

        public float? Speed { get; set; }

        public float? Volume { get; set; }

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
            // Adds TimeStampOffset as minutes to give the client's clock time.
            get { return TimeStampUtc.AddMinutes(TimeStampOffset); }
        }
    }
}
