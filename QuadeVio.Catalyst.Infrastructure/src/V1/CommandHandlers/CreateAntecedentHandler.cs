/*
 * Creates and saves a new Antecedent for a student case, taking its id, case and name straight
 * from the command.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class CreateAntecedentHandler : BaseCommandHandler<CreateAntecedent>
    {
        public CreateAntecedentHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(CreateAntecedent cmd)
        {
            // The id comes from the command, so the caller chooses it.
            Session.Save(new Antecedent { Id = cmd.Id, StudentCaseId = cmd.StudentCaseId, Name = cmd.Name });
        }
    }
}
