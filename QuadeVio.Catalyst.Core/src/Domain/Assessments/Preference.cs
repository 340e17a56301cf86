/*
 * Stores a preference definition per student case as a SQLite row. Kind and Measurement are plain
 * integers, and the nullable session settings may be left unset. StudentCaseId and IsDeleted are
 * indexed for filtering.
 */
namespace QuadeVio.Catalyst.Domain.Assessments
{
    using System;
    using SQLite;

    public class Preference : Entity<Preference>
    {
        [PrimaryKey]
        public Guid PreferenceId { get; set; }

        [Indexed]
        public Guid StudentCaseId { get; set; }

        public string Name { get; set; }

        public string Definition { get; set; }

        public int Kind { get; set; }

        public int Measurement { get; set; }

        public int? SessionDurationSeconds { get; set; }

        public int? MaxIntervalSeconds { get; set; }

        public int? NumberOfSessions { get; set; }

        public bool AllowOverride { get; set; }

        public bool Archived { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }

        public DateTime DateLastUpdated { get; set; }
    }
}
