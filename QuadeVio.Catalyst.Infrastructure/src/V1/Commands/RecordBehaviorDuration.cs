/*
 * Records a duration observation for one behavior, stamped with the current UTC time and a fresh
 * DataId at construction.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RecordBehaviorDuration : BaseCommand, ICommand
    {
        public Guid BehaviorId { get; private set; }
        public Guid TherapistId { get; private set; }
        public Guid? LocationId { get; private set; }
        public int DurationInSeconds { get; private set; }

        public DateTime TimeStampUtc { get; private set; }
        public double TimeStampOffset { get; private set; }
        public Guid DataId { get; private set; }

        public RecordBehaviorDuration(Guid behaviorId, Guid therapistId, Guid? locationId, int durationInSeconds, double timeStampOffset)
        {
            TimeStampUtc = DateTime.UtcNow;
            TimeStampOffset = timeStampOffset;
            DataId = Guid.NewGuid();

            BehaviorId = behaviorId;
            TherapistId = therapistId;
            LocationId = locationId;

            // Stored as given with no range check, so zero or negative seconds are kept unchanged.
            DurationInSeconds = durationInSeconds;
        }

        /// <summary>
        /// Only the behavior and therapist ids are checked; LocationId may be null.
        /// </summary>
        public void Validate()
        {
            ValidateGuid(BehaviorId);
            ValidateGuid(TherapistId);
        }
    }
}
