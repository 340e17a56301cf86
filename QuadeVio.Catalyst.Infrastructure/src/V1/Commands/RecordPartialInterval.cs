/*
 * Records whether a behavior occurred during one numbered interval of a session, with the interval
 * time and the session bounds passed in rather than read from the clock.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RecordPartialInterval : BaseCommand, ICommand
    {
        /// <summary>
        /// Most properties have public setters and can change after construction; TimeStampOffset
        /// is the only one fixed by the constructor.
        /// </summary>
        public Guid BehaviorId { get; set; }
        public Guid TherapistId { get; set; }
        public bool DidExhibitBehavior { get; set; }
        public int Interval { get; set; }

        public Guid SessionId { get; set; }
        public DateTime TimeStampUtc { get; set; }
        public DateTime SessionStartUtc { get; set; }
        public DateTime SessionEndUtc { get; set; }
        public double TimeStampOffset { get; private set; }
        public RecordPartialInterval(Guid behaviorId, Guid therapistId, DateTime timeStampUtc, bool didExhibitBehavior, int interval, Guid sessionId, DateTime sessionStartUtc, DateTime sessionEndUtc, double timeStampOffset)
        {
            BehaviorId = behaviorId;
            TherapistId = therapistId;
            TimeStampUtc = timeStampUtc;
            DidExhibitBehavior = didExhibitBehavior;
            Interval = interval;

            SessionId = sessionId;
            SessionStartUtc = sessionStartUtc;
            SessionEndUtc = sessionEndUtc;
            TimeStampOffset = timeStampOffset;
        }

        /// <summary>
        /// Performs no checks, so interval numbers and session bounds are never compared with each
        /// other.
        /// </summary>
        public void Validate()
        {

        }
    }
}
