/*
 * Stores one behavior event as a BehaviorEventData row keyed by the command's EventId. Scalar
 * fields are copied as they are, and the four list fields are flattened into comma-joined text.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using System.Linq;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class RecordBehaviorEventHandler : BaseCommandHandler<RecordBehaviorEvent>
	{
		public RecordBehaviorEventHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(RecordBehaviorEvent command)
		{
			// Consequences, Locations, Antecedents and Behaviors are each joined with commas, so a
			// list of "a" and "b" is stored as "a,b"; readers must split on commas to get the
			// items back.
			var data = new BehaviorEventData
			{
				Id = command.EventId,
				StudentCaseId = command.StudentCaseId,
				Notes = command.Notes,
				GroupSize = command.GroupSize,
				DurationInSeconds = command.DurationInSeconds,
				Severity = command.Severity,
				Response = command.Response,
				TimeStampUtc = command.TimeStampUtc,
				TimeStampOffset = command.TimeStampOffset,
				Consequences = String.Join(",", command.Consequences),
				Locations = String.Join(",", command.Locations),
				Antecedents = String.Join(",", command.Antecedents),
				Behaviors = String.Join(",", command.Behaviors),
				PortalUserId = command.PortalUserId
			};

			Session.Save(data);
		}

	}
}
