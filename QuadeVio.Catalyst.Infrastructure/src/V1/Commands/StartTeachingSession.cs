/*
 * Opens a teaching session with a new TeachingSessionId, the student case and portal user, and
 * StartDateTimeUTC read from the UTC clock at construction.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class StartTeachingSession : TeachingSessionCommand
	{
		public override void Validate() { }

		public StartTeachingSession(Guid studentCaseId, Guid portalUserId)
		{
			TeachingSessionId = Guid.NewGuid();
			StudentCaseId = studentCaseId;
			PortalUserId = portalUserId;
			StartDateTimeUTC = DateTime.UtcNow;
		}
	}
}
