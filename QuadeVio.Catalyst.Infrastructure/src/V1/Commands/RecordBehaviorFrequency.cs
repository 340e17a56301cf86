/*
 * Three commands on a behavior's frequency count. Record and decrement take the UTC time at
 * construction, while clear is flagged not to be sent to the server. None of them carries a time
 * offset.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RecordBehaviorFrequency : BaseCommand, ICommand
    {
        public Guid BehaviorId { get; private set; }
        public Guid? LocationId { get; private set; }
        public Guid TherapistId { get; private set; }
        public DateTime TimeStampUtc { get; private set; }

        public RecordBehaviorFrequency(Guid behaviorId, Guid? locationId, Guid therapistId)
        {
            TimeStampUtc = DateTime.UtcNow;
            BehaviorId = behaviorId;
            LocationId = locationId;
            TherapistId = therapistId;
        }

        /// <summary>
        /// Both ids must be non-empty; LocationId may be null.
        /// </summary>
        public void Validate()
        {
            ValidateGuid(BehaviorId);
            ValidateGuid(TherapistId);
        }
    }

    public class DecrementBehaviorFrequency : BaseCommand, ICommand
    {
        public Guid BehaviorId { get; private set; }
        public Guid TherapistId { get; private set; }
        public DateTime TimeStampUtc { get; private set; }

        public DecrementBehaviorFrequency(Guid behaviorId, Guid therapistId)
        {
            TimeStampUtc = DateTime.UtcNow;
            BehaviorId = behaviorId;
            TherapistId = therapistId;
        }

        /// <summary>
        /// Checks only BehaviorId, so an empty TherapistId passes here.
        /// </summary>
        public void Validate()
        {
            ValidateGuid(BehaviorId);
        }
    }

    public class ClearBehaviorFrequency : BaseCommand, ICommand
    {
        public Guid BehaviorId { get; private set; }

        public ClearBehaviorFrequency(Guid behaviorId)
        {
            BehaviorId = behaviorId;
            // Marked not to be sent, unlike the record and decrement commands, which keep the
            // default flag.
            ShouldSendToServer = false;
        }

        public void Validate()
        {
            ValidateGuid(BehaviorId);
        }
    }
}
