namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// A behavior recorded during a condition of a functional analysis session.
    /// </summary>
    public class FunctionalAnalysisData : Entity<FunctionalAnalysisData>
    {
        [PrimaryKey]
        public Guid FunctionalAnalysisDataId { get; set; }

        [Indexed]
        public Guid FunctionalAnalysisId { get; set; }

        public Guid ConditionId { get; set; }

        public Guid BehaviorId { get; set; }

        public Guid OrderedSessionId { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
