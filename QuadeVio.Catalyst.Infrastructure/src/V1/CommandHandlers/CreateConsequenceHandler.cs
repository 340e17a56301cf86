/*
 * Creates and saves a new Consequence for a student case, taking its id, case and name straight
 * from the command.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class CreateConsequenceHandler : BaseCommandHandler<CreateConsequence>
    {
        public CreateConsequenceHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(CreateConsequence cmd)
        {
            // The id comes from the command, so the caller chooses it.
            Session.Save(new Consequence { Id = cmd.Id, StudentCaseId = cmd.StudentCaseId, Name = cmd.Name });
        }
    }
}
