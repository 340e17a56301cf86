namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// A scored trial (accuracy) of a target: the prompt used and whether the response was independent.
    /// </summary>
    public class TargetData : Entity<TargetData>
    {
        DateTime _timestamp;
        [PrimaryKey]
        public Guid TargetDataId { get; set; }

        [Indexed]
        public Guid TargetId { get; set; }

        public Guid TherapistId { get; set; }

        public int SessionKind { get; set; }

        public Guid? LocationId { get; set; }

        public Guid PromptCodeId { get; set; }

        public string PromptCodeAbbrev { get; set; }

        public bool IndependentResponse { get; set; }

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
