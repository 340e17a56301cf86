/*
 * Loads the Behavior and lets its RecordDuration build a data record from the elapsed seconds,
 * therapist, data id, location and timestamps. Only that returned record is saved here.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class RecordBehaviorDurationHandler : BaseCommandHandler<RecordBehaviorDuration>
	{
		public RecordBehaviorDurationHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(RecordBehaviorDuration cmd)
		{
			var behavior = Session.Load<Behavior>(cmd.BehaviorId);
			var data = behavior.RecordDuration(cmd.DurationInSeconds, cmd.TherapistId, cmd.DataId, cmd.LocationId, cmd.TimeStampUtc, cmd.TimeStampOffset);
			Session.Save(data);
		}
	}
}
