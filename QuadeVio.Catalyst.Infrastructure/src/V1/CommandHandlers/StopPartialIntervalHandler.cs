/*
 * Ends a partial-interval session by stamping its StopTime with the current UTC time when the load
 * returns a session. The change is not passed to Save here.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class StopPartialIntervalHandler : BaseCommandHandler<StopPartialInterval>
	{
		public StopPartialIntervalHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(StopPartialInterval command)
		{
			var session = Session.Load<PartialIntervalSession>(command.SessionId);
			if (session != null)
			{
				session.StopTime = DateTime.UtcNow;
			}
		}
	}
}
