/*
 * Counts one more occurrence of a Behavior by loading it and calling its IncrementFrequency. No
 * data record is created, and no Save call is made here.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class RecordBehaviorFrequencyHandler : BaseCommandHandler<RecordBehaviorFrequency>
	{
		public RecordBehaviorFrequencyHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(RecordBehaviorFrequency cmd)
		{
			var behavior = Session.Load<Behavior>(cmd.BehaviorId);
			behavior.IncrementFrequency();
		}
	}
}
