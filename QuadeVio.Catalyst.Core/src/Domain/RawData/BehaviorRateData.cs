namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// A rate recording of a behavior: a count over a duration.
    /// </summary>
    public class BehaviorRateData : Entity<BehaviorRateData>
    {
        DateTime _timestamp;
        [PrimaryKey]
        public Guid Id { get; set; }

        [Indexed]
        public Guid BehaviorId { get; set; }

        public Guid TherapistId { get; set; }

        public Guid? LocationId { get; set; }

        public int Count { get; set; }

        public int DurationInSeconds { get; set; }

        public DateTime TimeStampUtc
        {
            get
            {
                return _timestamp;
            }
            set
            {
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
            get { return TimeStampUtc.AddMinutes(TimeStampOffset); }
        }
    }
}
