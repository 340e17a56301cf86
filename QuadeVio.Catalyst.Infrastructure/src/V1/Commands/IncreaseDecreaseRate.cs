/*
 * Pairs a target id with a direction flag, where Increase is true for up and false otherwise;
 * ShouldSendToServer is cleared and Validate checks only the target id.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class IncreaseDecreaseRate : BaseCommand, ICommand
	{
		public Guid TargetId { get; private set; }
		public bool Increase { get; private set; }

		public IncreaseDecreaseRate(Guid targetId, bool increase)
		{
			TargetId = targetId;
			Increase = increase;
			ShouldSendToServer = false;
		}

		public void Validate()
		{
			ValidateGuid(TargetId);
		}
	}
}
