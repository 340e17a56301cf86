/*
 * Gathers a conditional discrimination target's trial responses in memory. The constructor fixes
 * the target, therapist, offset, session kind and location. Each AddTrialResponse call turns one
 * StimulusRecord into a TargetConditionalDiscriminationData row that carries those shared values
 * and is stamped with the current UTC time.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using System.Collections.Generic;
    using QuadeVio.Catalyst.Enums;

    /// <summary>
    /// The responses recorded so far for the trials of a conditional discrimination target, and by whom and how they are recorded.
    /// </summary>
    public class ConditionalDiscriminationData
    {
        /// <summary>
        /// Leaves the ids at Guid.Empty until the properties are set.
        /// </summary>
        public ConditionalDiscriminationData() { }

        public ConditionalDiscriminationData(Guid targetId, Guid therapistId, double timeStampOffset, SessionKind sessionKind, Guid? locationId)
        {
            TargetId = targetId;
            TherapistId = therapistId;
            TimeStampOffset = timeStampOffset;
            SessionKind = sessionKind;
            LocationId = locationId;
        }

        public Guid TargetId { get; set; }
        public Guid TherapistId { get; set; }
        public double TimeStampOffset { get; set; }
        public SessionKind SessionKind { get; set; }
        public Guid? LocationId { get; set; }

        /// <summary>
        /// Starts empty and is never deduplicated, so adding one record twice gives two rows with
        /// the same DataId.
        /// </summary>
        public IList<TargetConditionalDiscriminationData> TrialResponses { get; set; } = new List<TargetConditionalDiscriminationData>();

        public void AddTrialResponse(StimulusRecord record)
        {
            // Parent target, therapist and offset come from this object rather than the record, so
            // they must be set before the first call; TrialId is left unset.
            TrialResponses.Add(new TargetConditionalDiscriminationData
            {
                DataId = record.DataId,
                ParentTargetId = TargetId,
                TherapistId = TherapistId,
                PromptCodeId = record.PromptCodeId,
                SampleStimulusTargetId = record.SampleStimulusTargetId,
                SampleStimulusPosition = record.SampleStimulusPosition,
                SelectedStimulusTargetId = record.SelectedStimulusTargetId,
                SelectedStimulusPosition = record.SelectedStimulusPosition,
                IsProbe = record.IsProbe,
                TimeStampUtc = DateTime.UtcNow,
                TimeStampOffset = TimeStampOffset
            });
        }
    }
}
