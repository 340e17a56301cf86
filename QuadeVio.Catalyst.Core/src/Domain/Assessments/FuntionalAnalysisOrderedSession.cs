/*
 * Stores one ordered session of a functional analysis as a SQLite row, tied to a condition and
 * placed by Sequence; DateCompleted and Identifier stay null until they are set.
 */
namespace QuadeVio.Catalyst.Domain.Assessments
{
    using System;
    using SQLite;

    public class FuntionalAnalysisOrderedSession : Entity<FuntionalAnalysisOrderedSession>
    {
        [PrimaryKey]
        public Guid OrderedSessionId { get; set; }
        [Indexed]
        public Guid StudentCaseId { get; set; }
        [Indexed]
        public Guid FunctionalAnalysisId { get; set; }
        public Guid ConditionId { get; set; }
        public int Sequence { get; set; }
        public Guid? Identifier { get; set; }
        public string Note { get; set; }
        public DateTime? DateCompleted { get; set; }
        public DateTime DateLastUpdated { get; set; }
        [Indexed]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Replaces the note outright; null is accepted and clears it.
        /// </summary>
        public void UpdateNote(string note)
        {
            this.Note = note;
        }
    }
}
