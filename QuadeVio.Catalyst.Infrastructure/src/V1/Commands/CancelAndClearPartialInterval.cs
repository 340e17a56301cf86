/*
 * Carries only a session id; the constructor sets ShouldSendToServer false and Validate accepts
 * every value, including an empty Guid.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class CancelAndClearPartialInterval : BaseCommand, ICommand
	{
		public Guid SessionId { get; set; }

		public CancelAndClearPartialInterval(Guid sessionId)
		{
			SessionId = sessionId;
			ShouldSendToServer = false;
		}


		public void Validate()
		{

		}
	}
}
