/*
 * Holds the behavior id of a duration timer to clear; ShouldSendToServer is set false and Validate
 * checks nothing.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class ClearDurationTimer : BaseCommand, ICommand
	{
		public Guid BehaviorId { get; set; }

		public ClearDurationTimer(Guid behaviorId)
		{
			BehaviorId = behaviorId;
			ShouldSendToServer = false;
		}

		public void Validate()
		{

		}
	}
}
