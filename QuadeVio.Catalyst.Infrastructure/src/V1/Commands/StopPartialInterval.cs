/*
 * Names a session whose partial interval is to stop; ShouldSendToServer is set false and Validate
 * checks nothing.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class StopPartialInterval : BaseCommand, ICommand
	{
		public Guid SessionId { get; set; }

		public StopPartialInterval(Guid sessionId)
		{
			SessionId = sessionId;
			ShouldSendToServer = false;
		}


		public void Validate()
		{

		}
	}
}
