/*
 * Stops the duration timer for a behavior, with an optional EndTime that may be null;
 * ShouldSendToServer is set false and Validate never rejects.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class StopDurationTimer : BaseCommand, ICommand
    {
        public Guid BehaviorId { get; set; }
        public DateTime? EndTime { get; set; }

        public StopDurationTimer(Guid behaviorId, DateTime? endTime)
        {
            BehaviorId = behaviorId;
            EndTime = endTime;
            ShouldSendToServer = false;
        }

        public void Validate()
        {

        }
    }
}
