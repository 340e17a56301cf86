/*
 * Saves one functional-analysis data point as a FunctionalAnalysisData row linking a functional
 * analysis, a condition and a behavior at a timestamp.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RecordFADataPointHandler : BaseCommandHandler<RecordFADataPoint>
    {
        public RecordFADataPointHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(RecordFADataPoint cmd)
        {
            // The row id comes from the command, and it is the same FunctionalAnalysisDataId that
            // RemoveFADataPointHandler deletes by.
            Session.Save(new FunctionalAnalysisData
            {
                FunctionalAnalysisDataId = cmd.FunctionalAnalysisDataId,
                FunctionalAnalysisId = cmd.FunctionalAnalysisId,
                ConditionId = cmd.ConditionId,
                BehaviorId = cmd.BehaviorId,
                TimeStamp = cmd.TimeStamp
            });
        }
    }
}
