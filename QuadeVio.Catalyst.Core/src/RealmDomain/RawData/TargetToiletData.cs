/*
 * Stores one toileting record for a target as a Realm object, keyed by an id string the caller
 * supplies. The constructor takes every value at once and turns each Guid into a string. The
 * setters stay closed to code outside the assembly or subclasses, so a record is written in one
 * step rather than field by field.
 */
using System;
using QuadeVio.Catalyst.Shared;
using Realms;
using QuadeVio.Catalyst.RealmDomain;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    [Preserve(AllMembers = true)]
    public class TargetToiletData : RealmObject
    {

        public TargetToiletData(
                                Guid targetDataId,
                                Guid targetId,
                                Guid therapistId,
                                Guid promptCodeId,
                                string abbreviation,

                                double timeStampOffset,
                                DateTimeOffset timeStampUTC,

                                int sessionKind,
                                bool bmOn,
                                bool bmOff,
                                bool uriOn,
                                bool uriOff,
                                bool noVoid,
                                int? duration,
                                Guid? locationId
                               )
        {
            // The required Guids always give a non-empty string. Only LocationId, built from the
            // nullable locationId, becomes an empty string when no location is given.
            this.TargetDataId = targetDataId.ToString();
            this.TargetId = targetId.ToString();
            this.TherapistId = therapistId.ToString();
            this.TimeStampOffset = timeStampOffset;
            this.SessionKind = sessionKind;
            this.TimeStampUtc = timeStampUTC;
            // The five void flags are copied as given with no check between them, so any
            // combination is accepted, such as both BmOn and BmOff set to true.
            this.BmOn = bmOn;
            this.BmOff = bmOff;
            this.UriOn = uriOn;
            this.UriOff = uriOff;
            this.NoVoid = noVoid;
            // Duration stays null when it is not supplied, unlike the id fields, which hold empty
            // strings instead.
            this.Duration = duration;
            this.LocationId = locationId.ToString();
            this.PromptCodeId = promptCodeId.ToString();
            this.Abbreviation = abbreviation;
        }

        /// <summary>
        /// Realm uses this parameterless constructor to materialize stored records.
        /// </summary>
        [Preserve(AllMembers = true)]
        public TargetToiletData() { }

        //Since this a raw data object, let the client pass in an ID they want to use
         
        [PrimaryKey]
        public string TargetDataId { get; protected internal set; }

        /// <summary>
        /// Unlike TargetId in TAStepData, this TargetId is not indexed, so queries that filter on
        /// it get no index.
        /// </summary>
        public string TargetId { get; protected internal set; }

        public string TherapistId { get; protected internal set; }

        public string PromptCodeId { get; protected internal set; }

        public string Abbreviation { get; protected internal set; }

        public int SessionKind { get; protected internal set; }

        public bool BmOn { get; protected internal set; }

        public bool BmOff { get; protected internal set; }

        public bool UriOn { get; protected internal set; }

        public bool UriOff { get; protected internal set; }

        public bool NoVoid { get; protected internal set; }

        public int? Duration { get; protected internal set; }

        public double TimeStampOffset { get; protected internal set; }

        public DateTimeOffset TimeStampUtc { get; protected internal set; }

        public string LocationId { get; protected internal set; }
    }
}
