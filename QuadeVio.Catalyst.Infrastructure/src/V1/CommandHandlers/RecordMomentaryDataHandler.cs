/*
 * Loads the Behavior and has its RecordMomentary build a data record from the data id, therapist,
 * location, timestamps and whether the behavior was being shown at that moment, then saves that
 * record.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class RecordMomentaryDataHandler : BaseCommandHandler<RecordMomentaryData>
	{
		public RecordMomentaryDataHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(RecordMomentaryData cmd)
		{
			var behavior = Session.Load<Behavior>(cmd.BehaviorId);
			var data = behavior.RecordMomentary(cmd.DataId, cmd.TherapistId, cmd.LocationId, cmd.TimeStampUtc, cmd.TimeStampOffset, cmd.IsExibitingBehavior);
			Session.Save(data);
		}
	}
}
