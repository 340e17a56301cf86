/*
 * Carries the same fields as Preference plus an ItemCount, without SQLite key or index attributes;
 * every member is a plain settable property with no derived values.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;

    public class V_Preference : Entity<V_Preference>
    {
        public Guid PreferenceId { get; set; }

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

        public bool IsDeleted { get; set; }

        public DateTime DateLastUpdated { get; set; }

        public int ItemCount { get; set; }
    }
}
