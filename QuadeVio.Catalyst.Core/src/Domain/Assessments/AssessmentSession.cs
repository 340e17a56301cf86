/*
 * Bundles one assessment session's analysis, condition, behaviors and per-behavior counts keyed by
 * Guid.
 */
namespace QuadeVio.Catalyst.Domain.Assessments
{
    using System;
    using System.Collections.Generic;

    public class AssessmentSession
    {
        public FunctionalAnalysis Assessment { get; set; }

        public Guid Idenitfier { get; set; }

        public Condition Condition { get; set; }

        public List<Behavior> Behaviors { get; set; }

        public Dictionary<Guid, int> BehaviorCounts { get; set; }

        public DateTime StartTime { get; set; }

        /// <summary>
        /// Adds the analysis's SessionDuration as minutes, so 10:00 plus 15 gives 10:15; Assessment
        /// must be set or this throws NullReferenceException.
        /// </summary>
        public DateTime EndTime { get { return this.StartTime.AddMinutes(Assessment.SessionDuration); } }
    }
}
