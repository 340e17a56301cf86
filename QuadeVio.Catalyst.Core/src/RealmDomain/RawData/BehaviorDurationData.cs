/*
 * Stores one recorded duration for a behavior as a Realm object, linked to the Behavior and the
 * therapist User, with seconds and a timestamp.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    public class BehaviorDurationData : RealmObject
    {

        [Preserve]
        public BehaviorDurationData()
        {
        }

        /// <summary>
        /// Id is the primary key, so no two records in one Realm share it.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string Id { get; set; }

        [Preserve]
        public Behavior Behavior { get; set; }

        [Preserve]
        public User Therapist { get; set; }

        [Preserve]
        public double DurationInSeconds { get; set; }

        [Preserve]
        public DateTimeOffset TimeStampUtc { get; set; }

        [Preserve]
        public double TimeStampOffset { get; set; }
    }
}
