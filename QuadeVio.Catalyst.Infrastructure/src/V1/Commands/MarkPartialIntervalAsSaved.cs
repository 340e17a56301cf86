/*
 * Names a session whose partial interval is to be marked saved; ShouldSendToServer is set false
 * and Validate never rejects.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class MarkPartialIntervalAsSaved : BaseCommand, ICommand
	{
		public Guid SessionId { get; set; }

		public MarkPartialIntervalAsSaved(Guid sessionId)
		{
			SessionId = sessionId;
			ShouldSendToServer = false;
		}

		public void Validate()
		{

		}
	}
}
