using System;
using System.Linq;
using Realms;
using Realms.Schema;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    /// <summary>
    /// An event (ABC) based data collection of events
    /// </summary>
    public class BehaviorEventData : RealmObject
    {
        /// <summary>
        /// Primary Key
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Student in question
        /// </summary>
        public Student Student { get; set; }

        /// <summary>
        /// Duration of this event
        /// </summary>
        public int? DurationInSeconds { get; set; }

        /// <summary>
        /// Severity of this event
        /// </summary>
        public int? Severity { get; set; }

        /// <summary>
        /// Student response to this event if any
        /// </summary>
        public int? Response { get; set; }

        /// <summary>
        /// Count of individuals involved in this event
        /// </summary>
        public int? GroupSize { get; set; }

        /// <summary>
        /// Comma delimited list of behaviors
        /// </summary>
        public string Behaviors { get; set; }

        /// <summary>
        /// Comma delimited list of Antecedents
        /// </summary>
        public string Antecedents { get; set; }

        /// <summary>
        /// Comma delimited list of consequences
        /// </summary>
        public string Consequences { get; set; }

        /// <summary>
        /// Comma delimited list of locations
        /// </summary>
        public string Locations { get; set; }

        /// <summary>
        /// Additional Notes
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// User who took this measurement.
        /// </summary>
        public User PortalUser { get; set; }

        /// <summary>
        /// What time does this happen at?
        /// </summary>
        public DateTimeOffset TimeStampUtc { get; set; }

        /// <summary>
        /// Timezone where this cam from
        /// </summary>
        public double TimeStampOffset { get; set; }
    }
}
