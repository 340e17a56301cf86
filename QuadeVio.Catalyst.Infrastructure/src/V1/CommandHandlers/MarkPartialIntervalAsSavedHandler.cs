/*
 * Closes a partial-interval session but keeps its results: the session row is deleted, and every
 * PartialIntervalSessionData row for that SessionId gets WasSaved set to 1.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System.Linq;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class MarkPartialIntervalAsSavedHandler : BaseCommandHandler<MarkPartialIntervalAsSaved>
	{
		public MarkPartialIntervalAsSavedHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(MarkPartialIntervalAsSaved command)
		{
			Session.ExecuteNonQuery("DELETE from PartialIntervalSession where SessionId = ?", command.SessionId);
			// CancelAndClearPartialInterval deletes these rows instead.
			Session.ExecuteNonQuery("UPDATE PartialIntervalSessionData SET WasSaved = 1 where SessionId = ?", command.SessionId);
		}
	}
}
