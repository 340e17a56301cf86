/*
 * Stores one conditional discrimination response as a SQLite row keyed by DataId and indexed by
 * both TrialId and ParentTargetId, so a trial's or a target's responses are looked up directly.
 * ConditionalDiscriminationData.AddTrialResponse builds these rows from stimulus records.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using SQLite;

    /// <summary>
    /// One response of a conditional discrimination trial: the sample and the stimulus selected.
    /// </summary>
    public class TargetConditionalDiscriminationData : Entity<TargetConditionalDiscriminationData>
    {
        DateTime _timestamp;
        [PrimaryKey]
        public Guid DataId { get; set; }

        [Indexed]
        public Guid TrialId { get; set; }

        [Indexed]
        public Guid ParentTargetId { get; set; }

        public Guid PromptCodeId { get; set; }

        public Guid SampleStimulusTargetId { get; set; }

        /// <summary>
        /// Sample and selected positions are stored beside the target ids, so a response records
        /// where each stimulus sat as well as which one it was.
        /// </summary>
        public int SampleStimulusPosition { get; set; }

        public Guid SelectedStimulusTargetId { get; set; }

        public int SelectedStimulusPosition { get; set; }

        public bool IsProbe { get; set; }

        public Guid TherapistId { get; set; }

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
            get { return TimeStampUtc.AddMinutes(TimeStampOffset); }
        }
    }
}
