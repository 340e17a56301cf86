/*
 * Records one measurement for a preference item within a session, with ids, name, session index,
 * and optional value and duration supplied by the caller.
 */
using QuadeVio.Catalyst.Enums;
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RecordAssessmentTask : BaseCommand, ICommand
    {
        public Guid PreferenceItemDataId { get; private set; }
        public Guid PreferenceItemId { get; private set; }
        public Guid PreferenceId { get; private set; }
        public Guid SessionId { get; private set; }
        public string PreferenceItemName { get; private set; }
        public int SessionIndex { get; private set; }
        public int? Value { get; private set; }
        public TimeSpan? Duration { get; private set; }
        public MeasurementType Measurement { get; private set; }
        public DateTime TimeStampUtc { get; private set; }
        public double TimeStampOffset { get; private set; }
        public RecordAssessmentTask(Guid preferenceItemDataId,Guid preferenceItemId, Guid preferenceId, Guid sessionId, int sessionIndex, string preferenceItemName, MeasurementType measurement, int? value, TimeSpan? duration, double timeStampOffset)
        {
            PreferenceItemDataId = preferenceItemDataId;
            PreferenceItemId = preferenceItemId;
            PreferenceId = preferenceId;
            SessionId = sessionId;
            PreferenceItemName = preferenceItemName;
            Measurement = measurement;
            SessionIndex = sessionIndex;
            Value = value;
            Duration = duration;
            // The UTC stamp is read from the clock at construction rather than passed in; only the
            // offset comes from the caller.
            TimeStampUtc = DateTime.UtcNow;
            TimeStampOffset = timeStampOffset;
        }

        /// <summary>
        /// Four ids must be non-empty and the name must be non-null and non-empty. SessionIndex,
        /// Value, Duration and Measurement are not checked, so a negative index, or both Value and
        /// Duration null, still pass.
        /// </summary>
        public void Validate()
        {
            ValidateGuid(PreferenceItemDataId);
            ValidateGuid(PreferenceItemId);
            ValidateString(PreferenceItemName);
            ValidateGuid(PreferenceId);
            ValidateGuid(SessionId);
        }
    }
}
