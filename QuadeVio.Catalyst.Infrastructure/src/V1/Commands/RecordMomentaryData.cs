/*
 * Records whether a behavior is occurring at one moment, stamped with the current UTC time and a
 * new DataId.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RecordMomentaryData: BaseCommand, ICommand
    {
        public Guid BehaviorId { get; private set; }
        public Guid TherapistId { get; private set; }
        public Guid? LocationId { get; private set; }
        /// <summary>
        /// Unlike the other fields, this has a public setter, so the observed value can change
        /// after construction.
        /// </summary>
        public bool IsExibitingBehavior { get; set; }
        public DateTime TimeStampUtc { get; private set; }
        public double TimeStampOffset { get; private set; }
        public Guid DataId { get; private set; }

        public RecordMomentaryData(Guid behaviorId, Guid therapistId, Guid? locationId, bool isExibitingBehavior, double timeStampOffset)
        {
            TimeStampUtc = DateTime.UtcNow;
            TimeStampOffset = timeStampOffset;
            DataId = Guid.NewGuid();

            BehaviorId = behaviorId;
            TherapistId = therapistId;
            LocationId = locationId;

            IsExibitingBehavior = isExibitingBehavior;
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
