/*
 * Starts a target's timer with an optional EndTime; ShouldSendToServer is set false, and Validate
 * accepts any input.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class StartTimer : BaseCommand, ICommand
	{
		public Guid TargetId { get; set; }
		public DateTime? EndTime { get; set; }

		public StartTimer(Guid targetId, DateTime? endTime)
		{
			TargetId = targetId;
			EndTime = endTime;
			ShouldSendToServer = false;
		}

		public void Validate()
		{

		}
	}
}
