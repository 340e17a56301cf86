/*
 * Plain holder for one whole-interval record that says whether the behavior was shown, with
 * optional session bounds and no base class or SQLite attributes.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;

    public class TargetWholeIntervalData
    {
        public Guid WholeIntervalDataId { get; set; }

        public Guid TargetId { get; set; }

        public Guid TherapistId { get; set; }

        public bool HasExhibited { get; set; }

        public int IntervalNumber { get; set; }

        public Guid SessionId { get; set; }

        public DateTime? SessionStart { get; set; }

        public DateTime? SessionEnd { get; set; }
    }
}
