/*
 * Records that a session finished, using ids and a completion date supplied by the caller.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class CompleteFASession : BaseCommand, ICommand
    {
        public Guid OrderedSessionId { get; private set; }
        public Guid FunctionalAnalysisId { get; private set; }
        public Guid Identifier { get; private set; }
        public DateTime DateCompleted { get; private set; }

        public CompleteFASession(Guid orderedSessionId, Guid functionalAnalysisId, Guid identifier, DateTime dateCompleted)
        {
            OrderedSessionId = orderedSessionId;
            FunctionalAnalysisId = functionalAnalysisId;
            Identifier = identifier;
            DateCompleted = dateCompleted;
        }

        /// <summary>
        /// Each of the three ids must be non-empty; DateCompleted is not checked, so
        /// default(DateTime) passes.
        /// </summary>
        public void Validate()
        {
            ValidateGuid(OrderedSessionId);
            ValidateGuid(FunctionalAnalysisId);
            ValidateGuid(Identifier);
        }
    }
}
