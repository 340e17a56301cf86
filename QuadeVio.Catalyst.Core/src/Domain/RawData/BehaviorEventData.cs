/*
 * Stores one ABC event as a SQLite row keyed by Id and indexed by StudentCaseId, so a case's
 * events are looked up directly. The antecedent, behavior, consequence and location lists are each
 * a single string, and the optional measures are nullable ints.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// An ABC event: its antecedents, behaviors, consequences and locations, as comma separated ids.
    /// </summary>
    public class BehaviorEventData : Entity<BehaviorEventData>
    {
        DateTime _timestamp;
        [PrimaryKey]
        public Guid Id { get; set; }

        [Indexed]
        public Guid StudentCaseId { get; set; }

        public Guid PortalUserId { get; set; }

        public string Antecedents { get; set; }

        public string Behaviors { get; set; }

        public string Consequences { get; set; }

        public string Locations { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Null here and in the measures below means nothing was recorded, which is kept apart from
        /// zero.
        /// </summary>
        public int? DurationInSeconds { get; set; }

        public int? GroupSize { get; set; }

        public int? Response { get; set; }

        public int? Severity { get; set; }

        public DateTime TimeStampUtc
        {
            get
            {
                return _timestamp;
            }
            set
            {
                // Only Local values are converted; Utc and Unspecified ones are stored as given.
                if (value.Kind == DateTimeKind.Local)
                    value = value.ToUniversalTime();
                _timestamp = value;
            }
        }
        public double TimeStampOffset { get; set; }

        /// <summary>
        /// This is the actual date of the client.
        /// </summary>
        [Ignore]
        public DateTime LocalTime
        {
            // Adds TimeStampOffset as minutes, so 08:00 UTC with offset 120 gives 10:00.
            get { return TimeStampUtc.AddMinutes(TimeStampOffset); }
        }
    }
}
