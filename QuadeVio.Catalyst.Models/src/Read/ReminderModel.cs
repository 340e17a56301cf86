/*
 * Plain data for a titled reminder of a student case. FromTime always has a value; ToTime and
 * Interval are nullable TimeSpans, so either may be absent.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class ReminderModel
    {
        public Guid ReminderId { get; set; }
        public Guid StudentCaseId { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public TimeSpan FromTime { get; set; }
        public TimeSpan? ToTime { get; set; }
        public TimeSpan? Interval { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public bool IsDeleted { get; set; }
    }
}
