/*
 * Shared base for the start and stop teaching session commands, holding the common ids and start
 * time, settable only by subclasses, each of which must supply Validate.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public abstract class TeachingSessionCommand : BaseCommand, ICommand
	{
		public Guid TeachingSessionId { get; protected set; }
		public Guid PortalUserId { get; protected set; }
		public Guid StudentCaseId { get; protected set; }
		public DateTime StartDateTimeUTC { get; protected set; }
		public abstract void Validate(); 
	}
}
