/*
 * Deletes one functional-analysis data point by its id with a parameterized SQL statement.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RemoveFADataPointHandler : BaseCommandHandler<RemoveFADataPoint>
    {
        public RemoveFADataPointHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(RemoveFADataPoint cmd)
        {
            // The id matches the FunctionalAnalysisDataId that RecordFADataPointHandler saved; an
            // unknown id deletes nothing.
            Session.ExecuteNonQuery("DELETE FROM FunctionalAnalysisData WHERE FunctionalAnalysisDataId = ?", cmd.FunctionalAnalysisDataId);
        }
    }
}
