/*
 * Deletes the stored form draft whose key is the command's DraftId from TemporaryStorage, binding
 * the id through a SQL parameter; a key with no row deletes nothing.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class ClearFormDraftHandler : BaseCommandHandler<ClearFormDraft>
    {
        public ClearFormDraftHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(ClearFormDraft cmd)
        {
            Session.ExecuteNonQuery("DELETE FROM TemporaryStorage WHERE Key = ?", cmd.DraftId);
        }
    }
}
