/*
 * Steps a Target's FrequencyCount up or down by one according to the command's Increase flag, then
 * clamps the result so it never stays below zero.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class IncreaseDecreaseRateHandler : BaseCommandHandler<IncreaseDecreaseRate>
	{
		public IncreaseDecreaseRateHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(IncreaseDecreaseRate cmd)
		{
			var target = Session.Load<Target>(cmd.TargetId);
			if (cmd.Increase)
			{
				target.FrequencyCount++;
			}
			else
			{
				target.FrequencyCount--;
			}

			// Example: at 0 a decrement gives -1, which is reset to 0; at 3 an increment gives 4
			// and is left alone.
			if (target.FrequencyCount < 0)
			{
				target.FrequencyCount = 0;
			}
		}

	}
}
