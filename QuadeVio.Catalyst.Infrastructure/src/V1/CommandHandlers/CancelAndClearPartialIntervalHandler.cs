/*
 * Discards a partial-interval session together with its results: one statement deletes the session
 * row and a second deletes every PartialIntervalSessionData row for the same SessionId. Unlike
 * MarkPartialIntervalAsSaved, no interval data survives.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System.Linq;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class CancelAndClearPartialIntervalHandler : BaseCommandHandler<CancelAndClearPartialInterval>
	{
		public CancelAndClearPartialIntervalHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(CancelAndClearPartialInterval command)
		{
			Session.ExecuteNonQuery("DELETE from PartialIntervalSession where SessionId = ?", command.SessionId);
			Session.ExecuteNonQuery("DELETE from PartialIntervalSessionData where SessionId = ?", command.SessionId);
		}
	}
}
