/*
 * Defines the Realm-persisted fluency record for a target, which pairs a count with the number of
 * seconds it was observed over. Like the echoic record, its constructor converts every Guid id to
 * a string, and its setters are limited to the assembly and subclasses.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    public class TargetFluencyData : RealmObject
    {
        [PrimaryKey]
        public string TargetDataId { get; protected internal set; }
        public string TargetId { get; protected internal set; }
        public string TherapistId { get; protected internal set; }
        public int SessionKind { get; protected internal set; }
        public int DurationInSeconds { get; protected internal set; }
        public int Count { get; protected internal set; }
        public DateTimeOffset TimeStampUtc { get; protected internal set; }
        public double TimeStampOffset { get; protected internal set; }
        public string LocationId { get; protected internal set; }

        public TargetFluencyData(
            Guid targetDataId, Guid targetId, Guid therapistId, int sessionKind,
            double timeStampOffset, DateTimeOffset timeStampUTC, Guid? locationId,
            int durationInSeconds, int count)
        {
            TargetDataId = targetDataId.ToString();
            TargetId = targetId.ToString();
            TherapistId = therapistId.ToString();
            TimeStampOffset = timeStampOffset;
            SessionKind = sessionKind;
            TimeStampUtc = timeStampUTC;
            // When locationId is null, this stores an empty string instead of null.
            LocationId = locationId.ToString();
            DurationInSeconds = durationInSeconds;
            Count = count;
        }

        /// <summary>
        /// Realm uses this constructor to build stored objects when it reads them.
        /// </summary>
        public TargetFluencyData() {}
    }
}
