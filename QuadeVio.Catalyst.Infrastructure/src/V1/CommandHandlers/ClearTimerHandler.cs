/*
 * Resets a target's duration timer by loading the Target and setting both its start and end times
 * to null.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class ClearTimerHandler : BaseCommandHandler<ClearTimer>
    {
        public ClearTimerHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(ClearTimer cmd)
        {
            var target = Session.Load<Target>(cmd.TargetId);
            // Both fields are cleared together, so no start time is left behind without an end.
            target.DurationStartTime = null;
            target.DurationEndTime = null;
        }
    }
}
