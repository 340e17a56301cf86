/*
 * Starts a target's duration timer by loading the Target and setting its start to now and its end
 * to the command's EndTime.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class StartTimerHandler : BaseCommandHandler<StartTimer>
    {
        public StartTimerHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(StartTimer cmd)
        {
            var target = Session.Load<Target>(cmd.TargetId);
            // The start is local time from DateTime.Now; the end is taken as given.
            target.DurationStartTime = DateTime.Now;
            target.DurationEndTime = cmd.EndTime;
        }
    }
}
