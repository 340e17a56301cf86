/*
 * Records that a functional analysis session was cancelled for one condition by saving a new
 * FunctionalAnalysisCanceledSession built from the command.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class CancelFASessionHandler : BaseCommandHandler<CancelFASession>
    {
        public CancelFASessionHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(CancelFASession cmd)
        {
            // The command's CanceledSessionId becomes the record's Id.
            Session.Save(new FunctionalAnalysisCanceledSession
            {
                Id = cmd.CanceledSessionId,
                FunctionalAnalysisId = cmd.FunctionalAnalysisId,
                ConditionId = cmd.ConditionId,
                TimeStamp = cmd.TimeStamp
            });
        }
    }
}
