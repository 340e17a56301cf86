using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    /// <summary>
    /// A momentary observation of whether a behavior was occurring
    /// </summary>
    public class BehaviorMomentaryData : RealmObject
    {
        /// <summary>
        /// primary key
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// what behavior we measured.
        /// </summary>
        public Behavior Behavior { get; set; }

        /// <summary>
        /// User who took this measurement.
        /// </summary>
        public User Therapist { get; set; }

        /// <summary>
        /// Whether or not the subject was exibiting the behavior
        /// </summary>
        public bool IsExibitingBehavior { get; set; }

        /// <summary>
        /// The time the momentary observation was taken
        /// </summary>
        public DateTimeOffset TimeStampUtc { get; set; }

        /// <summary>
        /// Timezone the sample was taken at
        /// </summary>
        public double TimeStampOffset { get; set; }
    }
}
