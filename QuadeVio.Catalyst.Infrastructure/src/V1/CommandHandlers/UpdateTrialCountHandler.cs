/*
 * Overwrites a Target's TrialCount with the exact count sent, whereas
 * IncementTargetThermometerHandler adds one. The Target is not passed to Save here.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class UpdateTrialCountHandler : BaseCommandHandler<UpdateTrialCount>
	{
		public UpdateTrialCountHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(UpdateTrialCount cmd)
		{
			var target = Session.Load<Target>(cmd.TargetId);
			target.TrialCount = cmd.TrialCount;	
		}
	}
}
