/*
 * Stops a target's duration timer by loading the Target and setting its end time from the command.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class StopTimerHandler : BaseCommandHandler<StopTimer>
    {
        public StopTimerHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(StopTimer cmd)
        {
            var target = Session.Load<Target>(cmd.TargetId);
            // The start time is left as it is; ClearTimerHandler resets both.
            target.DurationEndTime = cmd.EndTime;
        }
    }
}
