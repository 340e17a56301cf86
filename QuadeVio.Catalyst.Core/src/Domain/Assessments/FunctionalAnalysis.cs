/*
 * Stores a functional analysis as a SQLite row whose behavior and condition lists are
 * comma-separated Guid strings. Computed properties marked [Ignore] are not mapped to columns;
 * they derive seconds and Guid arrays from the stored values.
 */
namespace QuadeVio.Catalyst.Domain.Assessments
{
    using System;
    using System.Linq;
    using SQLite;

    public class FunctionalAnalysis : Entity<FunctionalAnalysis>
    {
        [PrimaryKey]
        public Guid FunctionalAnalysisId { get; set; }
        [Indexed]
        public Guid StudentCaseId { get; set; }
        public string Name { get; set; }
        public int NumberOfSessions { get; set; }
        public int SessionDuration { get; set; }
        /// <summary>
        /// SessionDuration is in minutes here, so 5 gives 300.
        /// </summary>
        [Ignore]
        public int SessionDurationSeconds { get { return SessionDuration * 60; } }
        public int Status { get; set; }
        public string Behaviors { get; set; }
        public string Conditions { get; set; }
        public virtual DateTime DateLastUpdated { get; set; }
        public virtual bool Archived { get; set; }
        [Indexed]
        public virtual bool IsDeleted { get; set; }
        [Ignore]
        public Guid[] BehaviorArray
        {
            get {
                // Each comma-separated entry must be a valid Guid or Guid.Parse throws
                // FormatException; null yields an empty array, and a new array is built on every
                // read.
                return Behaviors != null
                    ? Behaviors.Split(',').Select(Guid.Parse).ToArray()
                    : new Guid[0];
            }
        }
        [Ignore]
        public Guid[] ConditionArray
        {
            get {
                return Conditions != null
                    ? Conditions.Split(',').Select(Guid.Parse).ToArray()
                    : new Guid[0];
            }
        }
    }
}
