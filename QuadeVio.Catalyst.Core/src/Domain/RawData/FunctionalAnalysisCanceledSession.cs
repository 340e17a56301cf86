/*
 * Records one cancelled functional analysis session as a SQLite row keyed by Id and indexed by
 * FunctionalAnalysisId, naming its condition and ordered session.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// A functional analysis session that was cancelled.
    /// </summary>
    public class FunctionalAnalysisCanceledSession : Entity<FunctionalAnalysisCanceledSession>
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        [Indexed]
        public Guid FunctionalAnalysisId { get; set; }

        public Guid ConditionId { get; set; }

        public Guid OrderedSessionId { get; set; }

        /// <summary>
        /// Stored as given, with no UTC conversion.
        /// </summary>
        public DateTime TimeStamp { get; set; }
    }
}
