/*
 * Flips whether a behavior was seen in one interval of a partial-interval session. Rows are looked
 * up by session, interval number and behavior id. When none exist, a new unsaved row marked as
 * exhibited is created; otherwise the first row found is flipped by its own Toggle method.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class TogglePartialIntervalBehaviorHandler : BaseCommandHandler<TogglePartialIntervalBehavior>
	{
		public TogglePartialIntervalBehaviorHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(TogglePartialIntervalBehavior command)
		{
			// The three ? placeholders bind in order to SessionId, IntervalNumber and BehaviorId.
			var results = Session.Query<PartialIntervalSessionData>("select * from PartialIntervalSessionData where SessionId=? AND IntervalNumber =? AND BehaviorId =?", true, command.SessionId, command.IntervalNumber, command.BehaviorId);

			if (!results.Any())
			{
				var data = new PartialIntervalSessionData
				{
					BehaviorId = command.BehaviorId,
					DataId = Guid.NewGuid(),
					DidExhibitBehavior = true,
					IntervalNumber = command.IntervalNumber,
					SessionId = command.SessionId,
					TherapistId = command.TherapistId,
					WasSaved = false,
					TimeStamp = DateTime.UtcNow
				};

				Session.Save(data);
			}
			else
			{
				results[0].Toggle();
			}
		}
	}
}
