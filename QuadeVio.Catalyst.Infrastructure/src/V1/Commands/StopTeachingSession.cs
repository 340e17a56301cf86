/*
 * Closes an existing teaching session by id; EndDateTimeUTC is the given end time or, when null,
 * the current UTC time, while PortalUserId and StartDateTimeUTC stay default.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class StopTeachingSession : TeachingSessionCommand
	{
		public DateTime EndDateTimeUTC { get; private set; }
		public override void Validate() { }

		public StopTeachingSession(Guid teachingSessionId, Guid studentCaseId, DateTime? endTime = null)
		{
			TeachingSessionId = teachingSessionId;
			StudentCaseId = studentCaseId;
			EndDateTimeUTC = endTime ?? DateTime.UtcNow;
		}
	}
}
