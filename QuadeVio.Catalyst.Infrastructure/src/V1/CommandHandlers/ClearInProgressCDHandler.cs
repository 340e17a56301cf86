/*
 * Removes the in-progress record stored under the command's TargetId from TemporaryStorage with a
 * parameterised delete; if no row has that key, nothing changes.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class ClearInProgressCDHandler : BaseCommandHandler<ClearInProgressCD>
    {
        public ClearInProgressCDHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(ClearInProgressCD cmd)
        {
            Session.ExecuteNonQuery("DELETE FROM TemporaryStorage WHERE Key = ?", cmd.TargetId);
        }
    }
}
