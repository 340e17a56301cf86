/*
 * Removes one data point by id; it keeps the default send flag, and Validate rejects an empty id.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RemoveFADataPoint : BaseCommand, ICommand
    {
        public Guid FunctionalAnalysisDataId { get; private set; }

        public RemoveFADataPoint(Guid functionalAnalysisDataId)
        {
            FunctionalAnalysisDataId = functionalAnalysisDataId;
        }

        public void Validate()
        {
            ValidateGuid(FunctionalAnalysisDataId);
        }
    }
}
