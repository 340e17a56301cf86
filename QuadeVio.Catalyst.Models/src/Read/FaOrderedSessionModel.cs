/*
 * One ordered session of a functional analysis, linking the analysis, the student and a condition
 * at a sequence number.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class FaOrderedSessionModel
    {
        public Guid OrderedSessionId { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid FunctionalAnalysisId { get; set; }
        public Guid ConditionId { get; set; }
        public int Sequence { get; set; }
        public Guid? Identifier { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Null when no completion date is recorded.
        /// </summary>
        public DateTime? DateCompleted { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public bool IsDeleted { get; set; }
    }
}
