namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// Whether a behavior was seen in one interval of a saved partial interval session.
    /// </summary>
    public class PartialIntervalData : Entity<PartialIntervalData>
    {
        [PrimaryKey]
        public Guid DataId { get; set; }

        [Indexed]
        public Guid SessionId { get; set; }

        public Guid BehaviorId { get; set; }

        public Guid TherapistId { get; set; }

        public Guid? LocationId { get; set; }

        public int IntervalNumber { get; set; }

        public bool DidExhibitBehavior { get; set; }

        public DateTime TimeStamp { get; set; }

        public double TimeStampOffset { get; set; }
    }
}
