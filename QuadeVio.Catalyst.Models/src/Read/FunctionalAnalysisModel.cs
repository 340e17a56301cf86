/*
 * A student's functional analysis with its session count, session duration and status.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class FunctionalAnalysisModel
    {
        public Guid FunctionalAnalysisId { get; set; }
        public Guid StudentCaseId { get; set; }
        public string Name { get; set; }
        public int NumberOfSessions { get; set; }
        public int SessionDuration { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Behaviors and Conditions are each held as a single string.
        /// </summary>
        public string Behaviors { get; set; }
        public string Conditions { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public bool Archived { get; set; }
        public bool IsDeleted { get; set; }
    }
}
