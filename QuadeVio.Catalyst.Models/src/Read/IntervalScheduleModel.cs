/*
 * A student's interval schedule with its interval and record durations, optional stop-after value,
 * and auto-start and sound flags.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class IntervalScheduleModel
    {
        public Guid IntervalScheduleId { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid? SiteId { get; set; }
        public string Name { get; set; }
        public int IntervalInSeconds { get; set; }
        public int RecordDurationInSeconds { get; set; }
        /// <summary>
        /// Nullable, so a schedule may have no stop-after value.
        /// </summary>
        public int? StopAfter { get; set; }
        public bool AutoStart { get; set; }
        public bool PlaySound { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public bool IsDeleted { get; set; }
    }
}
