/*
 * Loads the Target and has its RecordFluency turn a count over a duration in seconds, with session
 * kind, therapist, data id, location and timestamps, into a data record that is then saved.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class RecordTargetFluencyHandler : BaseCommandHandler<RecordTargetFluency>
	{
		public RecordTargetFluencyHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(RecordTargetFluency cmd)
		{
			var target = Session.Load<Target>(cmd.TargetId);
			var fluencyData = target.RecordFluency(cmd.DurationInSeconds, cmd.Count, cmd.SessionKind, cmd.TherapistId, cmd.DataId, cmd.LocationId, cmd.TimeStampUtc, cmd.TimeStampOffset);
			Session.Save(fluencyData);
		}

	}
}
