/*
 * Opens a new partial-interval session for a student case, with the command's observe and record
 * intervals, a UTC start time and no stop time.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class StartPartialIntervalHandler : BaseCommandHandler<StartPartialInterval>
	{
		public StartPartialIntervalHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(StartPartialInterval command)
		{
			// The SessionId is generated here and nothing returns it, so callers must read the
			// saved session back to learn it.
			var session = new PartialIntervalSession
			{
				ObserveInterval = command.ObserveInterval,
				RecordInterval = command.RecordInterval,
				SessionId = Guid.NewGuid(),
				StartTime = DateTime.UtcNow,
				StopTime = null,
				StudentCaseId = command.StudentCaseId
			};

			Session.Save(session);

		}
	}
}
