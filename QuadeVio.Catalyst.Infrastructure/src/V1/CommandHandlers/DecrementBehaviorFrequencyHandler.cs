/*
 * Loads the Behavior by id and calls its own DecrementFrequency, so any counting rule or lower
 * bound lives in that domain method; nothing is saved explicitly here.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class DecrementBehaviorFrequencyHandler : BaseCommandHandler<DecrementBehaviorFrequency>
	{
		public DecrementBehaviorFrequencyHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(DecrementBehaviorFrequency cmd)
		{
			var behavior = Session.Load<Behavior>(cmd.BehaviorId);
			behavior.DecrementFrequency();
		}
	}
}
