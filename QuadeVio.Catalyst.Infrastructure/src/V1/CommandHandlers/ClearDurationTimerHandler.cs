/*
 * Resets a Behavior's duration timer by setting both its start and stop times to null on the
 * loaded entity; no Save call is made here.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class ClearDurationTimerHandler : BaseCommandHandler<ClearDurationTimer>
	{
		public ClearDurationTimerHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(ClearDurationTimer cmd)
		{
			var behavior = Session.Load<Behavior>(cmd.BehaviorId);
			behavior.DurationStopTime = null;
			behavior.DurationStartTime = null;
		}
	}
}
