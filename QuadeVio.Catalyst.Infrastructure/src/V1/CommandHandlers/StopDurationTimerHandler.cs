/*
 * Sets a Behavior's duration stop time to the command's EndTime and leaves the start time as
 * StartDurationTimer set it. No Save call is made here.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class StopDurationTimerHandler : BaseCommandHandler<StopDurationTimer>
	{
		public StopDurationTimerHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(StopDurationTimer cmd)
		{
			var behavior = Session.Load<Behavior>(cmd.BehaviorId);
			behavior.DurationStopTime = cmd.EndTime;
		}
	}
}
