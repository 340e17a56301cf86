/*
 * Names a target for IncementTargetThermometer; the constructor turns ShouldSendToServer off and
 * Validate accepts any target id.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class IncementTargetThermometer : BaseCommand, ICommand
	{
		public Guid TargetId { get; set; }

		public IncementTargetThermometer(Guid targetId)
		{
			TargetId = targetId;
			ShouldSendToServer = false;
		}

		public void Validate()
		{

		}
	}
}
