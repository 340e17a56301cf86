/*
 * Holds one recorded step result as a Realm object and keeps every id as a string. The constructor
 * fills all fields at once. The setters are closed to code outside the assembly or subclasses.
 */
using QuadeVio.Catalyst.Shared;
using Realms;
using System;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    //Documentation Guide at https://realm.io/docs/xamarin/latest/#realm-database For more details
    [Preserve(AllMembers = true)]
    public class TAStepData : RealmObject
    {
        /// <summary>
        /// Each Guid is converted with ToString(). A null Guid? gives an empty string rather than
        /// null, so an absent therapist, location, prompt code or trial id is stored as an empty
        /// string.
        /// </summary>
        public TAStepData(Guid dataId, Guid targetId, Guid stepId, bool correct, 
                           Guid? therapistId, Guid? locationId, Guid? promptCodeId, string abbreviation, 
                           DateTimeOffset timeStampUtc, double timeStampOffset, 
                           Guid? trialId)
        {
            this.DataId = dataId.ToString();
            this.TargetId = targetId.ToString();
            this.StepId = stepId.ToString();
            this.Correct = correct;
            this.TherapistId = therapistId.ToString();
            this.LocationId = locationId.ToString();
            this.PromptCodeId = promptCodeId.ToString();
            this.Abbreviation = abbreviation;
            this.TimeStampUtc = timeStampUtc;
            this.TimeStampOffset = timeStampOffset;
            this.TrialId = trialId.ToString();
        }

        /// <summary>
        /// Realm needs this parameterless constructor to create instances when it reads stored
        /// objects.
        /// </summary>
        [Preserve(AllMembers = true)]
        public TAStepData() { }


        /// <summary>
        /// DataId must be unique among stored TAStepData objects, because Realm rejects a second
        /// add with the same key unless it is an update.
        /// </summary>
        [PrimaryKey]
        public string DataId { get; protected internal set; }

        /// <summary>
        /// TargetId and StepId are indexed, which speeds up queries that filter on them.
        /// </summary>
        [Indexed]
        public string TargetId { get; protected internal set; }

        [Indexed]
        public string StepId { get; protected internal set; }

        public bool Correct { get; protected internal set; }

        public string TherapistId { get; protected internal set; }

        public string LocationId { get; protected internal set; }

        public string PromptCodeId { get; protected internal set; }

        public string Abbreviation { get; protected internal set; }

        public DateTimeOffset TimeStampUtc { get; protected internal set; }

        public double TimeStampOffset { get; protected internal set; }

        public string TrialId { get; protected internal set; }
    }
}
