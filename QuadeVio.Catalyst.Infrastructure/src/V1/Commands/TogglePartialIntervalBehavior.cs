/*
 * Toggles a behavior in one numbered interval of a partial interval session and records the
 * therapist; ShouldSendToServer is set false and Validate accepts any values, including negative
 * interval numbers.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class TogglePartialIntervalBehavior : BaseCommand, ICommand
	{
		public Guid SessionId { get; set; }
		public Guid BehaviorId { get; set; }
		public Guid TherapistId { get; set; }
		public int IntervalNumber { get; set; }

		public TogglePartialIntervalBehavior(Guid sessionId, Guid behaviorId, Guid therapistId, int intervalNumber)
		{
			SessionId = sessionId;
			BehaviorId = behaviorId;
			TherapistId = therapistId;
			IntervalNumber = intervalNumber;
			ShouldSendToServer = false;
		}

		public void Validate()
		{

		}
	}
}
