namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// A momentary time sample: whether the behavior was occurring at the sample.
    /// </summary>
    public class BehaviorMomentaryData : Entity<BehaviorMomentaryData>
    {
        DateTime _timestamp;
        [PrimaryKey]
        public Guid Id { get; set; }

        [Indexed]
        public Guid BehaviorId { get; set; }

        public Guid TherapistId { get; set; }

        public Guid? LocationId { get; set; }

        public bool IsExibitingBehavior { get; set; }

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
