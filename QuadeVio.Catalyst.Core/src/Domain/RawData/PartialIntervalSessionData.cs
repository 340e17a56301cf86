namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// Whether a behavior was seen in one interval of a partial interval session still in progress.
    /// </summary>
    public class PartialIntervalSessionData : Entity<PartialIntervalSessionData>
    {
        [PrimaryKey]
        public Guid DataId { get; set; }

        [Indexed]
        public Guid SessionId { get; set; }

        public Guid BehaviorId { get; set; }

        public Guid TherapistId { get; set; }

        public int IntervalNumber { get; set; }

        public bool DidExhibitBehavior { get; set; }

        public bool WasSaved { get; set; }

        public DateTime TimeStamp { get; set; }

        public void Toggle()
        {
            DidExhibitBehavior = !DidExhibitBehavior;
        }
    }
}
