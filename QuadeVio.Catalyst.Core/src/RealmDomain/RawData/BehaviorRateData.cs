using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    /// <summary>
    /// How many times did something happen
    /// </summary>
    public class BehaviorRateData : RealmObject
    {
        /// <summary>
        /// Primary Key
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Behavior we are recording
        /// </summary>
        public Behavior Behavior { get; set; }

        /// <summary>
        /// Ther therapist in question
        /// </summary>
        public User Therapist { get; set; }

        /// <summary>
        /// Duration of this rate record
        /// </summary>
        public double DurationInSeconds { get; set; }

        /// <summary>
        /// How many of these behaviors did you observe?
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// When did this occur?
        /// </summary>
        public DateTimeOffset TimeStampUtc { get; set; }

        /// <summary>
        /// The timezone this was performed, double for fractional timezones.
        /// </summary>
        public double TimeStampOffset { get; set; }
    }
}
