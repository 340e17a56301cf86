/*
 * Writes one PartialIntervalData row for a behavior in a given interval of a session, with a
 * freshly generated DataId.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class RecordPartialIntervalHandler : BaseCommandHandler<RecordPartialInterval>
	{
		public RecordPartialIntervalHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(RecordPartialInterval cmd)
		{
			// The command's Interval goes into IntervalNumber and TimeStampUtc into TimeStamp,
			// while LocationId is always set to null here.
			var data = new PartialIntervalData
			{
				BehaviorId = cmd.BehaviorId,
				IntervalNumber = cmd.Interval,
				DataId = Guid.NewGuid(),
				DidExhibitBehavior = cmd.DidExhibitBehavior,
				SessionId = cmd.SessionId,
				TherapistId = cmd.TherapistId,
				TimeStamp = cmd.TimeStampUtc,
				TimeStampOffset = cmd.TimeStampOffset,
				LocationId = null
			};


			Session.Save(data);
		}
	}
}
