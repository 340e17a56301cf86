/*
 * Records one target's state within an interval: its identity, name and notes, whether the
 * behaviour was exhibited, and the UTC time of the last change, or null when the change is not
 * tracked.
 */
using System;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// View model for a single target in an interval-based (TR) session
    /// </summary>
    public class IntervalSubTargetViewModel
    {
        public Guid TargetId { get; set; }

        public string Name { get; set; }

        public string Notes { get; set; }

        public bool HasExhibited { get; set; }

        /// <summary>
        /// As we save event and state changes to disk, this represents
        /// the last time, in UTC, that the state changed. It is set back to
        /// null to signify it is not being tracked in interval-based sessions
        /// </summary>
        public DateTime? TimeStamp { get; set; }
    }
}
