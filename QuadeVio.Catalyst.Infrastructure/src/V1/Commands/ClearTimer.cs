/*
 * Holds the target id of a timer to clear; ShouldSendToServer is turned off and Validate performs
 * no checks.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class ClearTimer : BaseCommand, ICommand
	{
		public Guid TargetId { get; set; }

		public ClearTimer(Guid targetId)
		{
			TargetId = targetId;
			ShouldSendToServer = false;
		}

		public void Validate()
		{

		}
	}
}
