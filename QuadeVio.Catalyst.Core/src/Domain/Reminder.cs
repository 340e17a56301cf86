/*
 * Stores a titled reminder for a student case as a SQLite row keyed by ReminderId, with a start
 * time of day and an optional end time and repeat interval.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class Reminder : Entity<Reminder>
    {
        [PrimaryKey]
        public Guid ReminderId { get; set; }

        [Indexed]
        public Guid StudentCaseId { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public TimeSpan FromTime { get; set; }
        public TimeSpan? ToTime { get; set; }
        public TimeSpan? Interval { get; set; }
        public DateTime DateLastUpdated { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }
    }
}
