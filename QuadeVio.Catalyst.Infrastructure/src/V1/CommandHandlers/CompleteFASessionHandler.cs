/*
 * Finishes a functional-analysis ordered session by loading it by id and copying the command's
 * identifier and completion date onto it.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.Assessments;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class CompleteFASessionHandler : BaseCommandHandler<CompleteFASession>
    {
        public CompleteFASessionHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(CompleteFASession cmd)
        {
            var orderedSession = Session.Load<FuntionalAnalysisOrderedSession>(cmd.OrderedSessionId);
            // Only these two fields change, and the loaded entity is not passed to Save here.
            orderedSession.Identifier = cmd.Identifier;
            orderedSession.DateCompleted = cmd.DateCompleted;
        }
    }
}
