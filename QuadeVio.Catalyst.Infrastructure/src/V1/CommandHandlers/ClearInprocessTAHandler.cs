/*
 * Removes the in-progress record kept in TemporaryStorage under the command's TargetId, using a
 * parameterised delete that changes nothing when no row matches.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class ClearInprocessTAHandler : BaseCommandHandler<ClearInprocessTA>
    {
        public ClearInprocessTAHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(ClearInprocessTA cmd)
        {
            Session.ExecuteNonQuery("DELETE FROM TemporaryStorage WHERE Key = ?", cmd.TargetId);
        }
    }
}
