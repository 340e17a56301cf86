/*
 * Stores a named interval schedule for a student case as a SQLite row keyed by a Guid, with
 * interval and record lengths in seconds, auto-start, sound and stop settings.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class IntervalSchedule : Entity<IntervalSchedule>
    {
        [PrimaryKey]
        public virtual Guid IntervalScheduleId { get; set; }

        [Indexed]
        public virtual Guid StudentCaseId { get; set; }
        public virtual string Name { get; set; }
        public virtual int IntervalInSeconds { get; set; }
        public virtual int RecordDurationInSeconds { get; set; }
        public virtual bool AutoStart { get; set; }
        /// <summary>
        /// Nullable, so a schedule may have no StopAfter value.
        /// </summary>
        public virtual int? StopAfter { get; set; }
        public virtual bool PlaySound { get; set; }
        public virtual DateTime DateLastUpdated { get; set; }

        [Indexed]
        public virtual bool IsDeleted { get; set; }

        public virtual Guid OrganizationId { get; set; }
        /// <summary>
        /// Nullable, so a schedule need not name a site while OrganizationId is always set.
        /// </summary>
        public virtual Guid? SiteId { get; set; }
    }
}
