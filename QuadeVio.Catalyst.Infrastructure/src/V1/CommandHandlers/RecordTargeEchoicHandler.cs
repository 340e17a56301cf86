/*
 * Loads the Target and has it build echoic data from volume, articulation, intonation, speed and
 * rhythm, plus session kind, therapist, location, data id and timestamps, then saves the returned
 * record.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class RecordTargeEchoicHandler : BaseCommandHandler<RecordEchoic>
	{
		public RecordTargeEchoicHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(RecordEchoic command)
		{
			var target = Session.Load<Target>(command.TargetId);
			var data = target.RecordEchoicData(command.DataId, command.SessionKind, command.Volume, command.Articulation, command.Intonation, command.Speed, command.Rhythm, command.TherapistId, command.LocationId, command.TimeStampUtc, command.TimeStampOffset);
			Session.Save(data);
		}
	}
}
