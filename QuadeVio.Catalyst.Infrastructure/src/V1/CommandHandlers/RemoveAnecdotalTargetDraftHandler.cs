/*
 * Discards an anecdotal target draft by deleting the TemporaryStorage row whose key is the target
 * id.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RemoveAnecdotalTargetDraftHandler : BaseCommandHandler<RemoveAnecdotalTargetDraft>
    {
        public RemoveAnecdotalTargetDraftHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(RemoveAnecdotalTargetDraft cmd)
        {
            // This removes what SaveAnecdotalTargetDraftHandler stored under the same key; if no
            // row exists, nothing is deleted.
            Session.ExecuteNonQuery("DELETE FROM TemporaryStorage WHERE Key = ?", cmd.TargetId);
        }
    }
}
