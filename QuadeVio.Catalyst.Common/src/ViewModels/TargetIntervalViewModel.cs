/*
 * Holds the state of one interval-based session: its start and end times, its session id, the
 * zero-based current interval, the targets recorded for each interval, and the kind of target
 * being tracked.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// View model for an interval-based (TR) session
    /// </summary>
    public class TargetIntervalViewModel
    {
        /// <summary>
        /// The current local time of creation (when the session is initiated)
        /// </summary>
        public DateTime SessionStart { get; set; }

        /// <summary>
        /// The end current local time
        /// </summary>
        public DateTime SessionEnd { get; set; }

        /// <summary>
        /// The studentside acquisition id
        /// </summary>
        public Guid SessionId { get; set; }

        /// <summary>
        /// The current interval index (zero-based)
        /// </summary>
        public int CurrentInterval { get; set; }

        /// <summary>
        /// Ordered targets for each interval
        /// </summary>
        public Dictionary<int, IEnumerable<IntervalSubTargetViewModel>> TargetsPerInterval { get; set; }

        /// <summary>
        /// The enum type is reached through the Enums namespace by a relative name, since it is not
        /// imported with a using directive.
        /// </summary>
        public Enums.TargetKind TargetKind { get; set; }
    }
}
