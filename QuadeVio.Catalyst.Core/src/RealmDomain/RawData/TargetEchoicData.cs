/*
 * Defines a Realm-persisted record of one echoic observation of a target. The constructor converts
 * the caller's Guid ids to strings for storage and copies the timestamp and the five optional
 * ratings. Its setters are limited to the assembly and subclasses, so other code can read a record
 * but cannot edit it.
 */
using Realms;
using System;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    public class TargetEchoicData : RealmObject
    {
        /// <summary>
        /// Records are keyed by the string form of the data id, so each Guid identifies at most one
        /// stored echoic record.
        /// </summary>
        [PrimaryKey]
        public string TargetDataId { get; protected internal set; }
        public string TargetId { get; protected internal set; }
        public string TherapistId { get; protected internal set; }
        public int SessionKind { get; protected internal set; }
        /// <summary>
        /// Each rating is nullable, so any of the five can be left unset on its own.
        /// </summary>
        public float? Volume { get; protected internal set; }
        public float? Articulation { get; protected internal set; }
        public float? Intonation { get; protected internal set; }
        public float? Speed { get; protected internal set; }
        public float? Rhythm { get; protected internal set; }
        public DateTimeOffset TimeStampUtc { get; protected internal set; }
        public double TimeStampOffset { get; protected internal set; }
        public string LocationId { get; protected internal set; }

        public TargetEchoicData(
            Guid targetDataId, Guid targetId, Guid therapistId, double timeStampOffset, DateTimeOffset timeStampUTC,
            int sessionKind, Guid? locationId, float? volume, float? articulation, float? intonation, float? speed, float? rhythm)
        {
            TargetDataId = targetDataId.ToString();
            TargetId = targetId.ToString();
            TherapistId = therapistId.ToString();
            TimeStampOffset = timeStampOffset;
            SessionKind = sessionKind;
            TimeStampUtc = timeStampUTC;
            // A null locationId still produces a string here, because Nullable ToString returns an
            // empty string rather than null.
            LocationId = locationId.ToString();
            Rhythm = rhythm;
            Volume = volume;
            Speed = speed;
            Intonation = intonation;
            Articulation = articulation;
        }

        /// <summary>
        /// This parameterless constructor lets Realm create instances when it reads stored objects
        /// back.
        /// </summary>
        public TargetEchoicData() {}
    }
}
