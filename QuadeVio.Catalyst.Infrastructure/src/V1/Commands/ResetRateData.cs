/*
 * Names a target whose rate data is reset; ShouldSendToServer is set false, yet Validate still
 * checks the target id.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class ResetRateData : BaseCommand, ICommand
	{
		public Guid TargetId { get; private set; }
		
		public ResetRateData(Guid targetId)
		{
			TargetId = targetId;
			ShouldSendToServer = false;
		}

		public void Validate()
		{
			ValidateGuid(TargetId);
		}
	}
}
