/*
 * Starts a Behavior's duration timer by setting its start to the local clock time (DateTime.Now,
 * not UTC) and its stop to the command's EndTime. Nothing is saved explicitly here.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class StartDurationTimerHandler : BaseCommandHandler<StartDurationTimer>
	{
		public StartDurationTimerHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(StartDurationTimer cmd)
		{
			var behavior = Session.Load<Behavior>(cmd.BehaviorId);
			behavior.DurationStartTime = DateTime.Now;
            behavior.DurationStopTime = cmd.EndTime;
		}
	}
}
